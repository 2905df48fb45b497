/*
 * Base class for view models; it gives subclasses one helper to notify bindings that a property
 * changed.
 */
using System.ComponentModel;

namespace NightStandClock.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Bindings refresh only when propertyName matches the property's exact name. When nothing
        /// has subscribed, the call does nothing.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
