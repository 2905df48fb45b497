/*
 * A Button that carries two bindable image sources, one for the normal state and one for the
 * pressed state. Its constructor sets DefaultStyleKey to its own type, so the template comes from
 * a style keyed to ImageButton rather than the Button style.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace NightStandClock.Controls
{
    public class ImageButton : Button
    {
        public ImageButton()
        {
            this.DefaultStyleKey = typeof(ImageButton);
        }

        /// <summary>
        /// Null metadata means the default is null and no callback runs on change.
        /// </summary>
        public static readonly DependencyProperty NormalImageSourceProperty =
            DependencyProperty.Register("NormalImageSource", typeof(ImageSource), typeof(ImageButton), null);

        public ImageSource NormalImageSource
        {
            set { SetValue(NormalImageSourceProperty, value); }
            get { return (ImageSource)GetValue(NormalImageSourceProperty); }
        }

        public static readonly DependencyProperty PressedImageSourceProperty =
            DependencyProperty.Register("PressedImageSource", typeof(ImageSource), typeof(ImageButton), null);

        public ImageSource PressedImageSource
        {
            set { SetValue(PressedImageSourceProperty, value); }
            get { return (ImageSource)GetValue(PressedImageSourceProperty); }
        }
    }
}
