/*
 * Wraps one static AppResources instance in an instance property, so every LocalizedStrings object
 * returns that same shared object.
 */
namespace NightStandClock.Common
{
    public class LocalizedStrings
    {
        public AppResources AppResources
        {
            get
            {
                return LocalizedResources;
            }
        }

        private static readonly AppResources LocalizedResources = new AppResources();
    }
}
