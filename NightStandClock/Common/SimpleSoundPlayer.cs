/*
 * Plays one sound file at a time through XNA and keeps the playing instance in a static field, so
 * any page can stop it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace NightStandClock.Common
{
    public class SimpleSoundPlayer
    {
        /// <summary>
        /// Shared by all callers, so starting a new sound replaces whatever instance was there
        /// before.
        /// </summary>
        private static SoundEffectInstance _soundEffectInstance;
        public static void PlaySound(string fileName)
        {
            PlaySound(fileName,false);
        }

        public static void PlaySound(string fileName,bool isLooped)
        {
            // The current sound is stopped first, so that two rings never overlap.
            Stop();
            // The file name is a path inside the app package, opened through TitleContainer.
            SoundEffect effect;
            using (var stream = TitleContainer.OpenStream(fileName))
            {
                effect = SoundEffect.FromStream(stream);
            }
            _soundEffectInstance = effect.CreateInstance();
            _soundEffectInstance.IsLooped = isLooped;
            _soundEffectInstance.Volume = 1.0f;
            _soundEffectInstance.Play();
        }

        /// <summary>
        /// Does nothing if no sound has ever played. The stopped instance stays referenced until
        /// the next PlaySound call.
        /// </summary>
        public static void Stop()
        {
            if (_soundEffectInstance != null)
            {
              _soundEffectInstance.Stop();
            }
        }
    }
}
