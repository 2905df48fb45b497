/*
 * Renders a string as LED-style digits into a bitmap shown by the control's image element. Text
 * and DigitsForeground are dependency properties whose change callbacks and CLR setters both call
 * DrawText, so either a binding or a direct set redraws the image. DrawText draws the string with
 * the bitmap font named Digits, in the colour of the foreground brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace NightStandClock.Themes.LedClock
{
    public partial class Led : UserControl
    {
        // Using a DependencyProperty as the backing store for Text.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(Led), new PropertyMetadata(null, TextPropertyChanged));

        public static readonly DependencyProperty DigitsForegroundProperty =
            DependencyProperty.Register("DigitsForeground", typeof(Brush), typeof(Led), new PropertyMetadata(null, DigitsForegroundPropertyChanged));

        public Led()
        {
            InitializeComponent();
        }

        public Brush DigitsForeground
        {
            get { return (Brush)GetValue(DigitsForegroundProperty); }
            set 
            { 
                SetValue(DigitsForegroundProperty, value);
                // Redraws here as well as in the change callback, so a direct set that changes the
                // value draws twice.
                DrawText(Text);
            }            
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set 
            {
                SetValue(TextProperty, value);
                DrawText(value);
            }
        }

        public void DrawText(string text)
        {
            // Any exception, such as a foreground that is null or not a SolidColorBrush, is
            // swallowed, and the previous image stays.
            try
            {
                // The bitmap is 270 pixels high, and its width scales the control width by 270
                // over the font size: Width 135 with FontSize 27 gives 1350 pixels.
                var target = new System.Windows.Media.Imaging.WriteableBitmap((int)(270* Width / this.FontSize), 270);

                NightStandClock.Common.BitmapFont.DrawString(target, text, 1 , 1 , "Digits", 270 ,((SolidColorBrush)DigitsForeground).Color);
                ledImage.Source = target;
            }
            catch
            {
                
            }
        }

        

        private static void TextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null)
            {
                var led = (Led)sender;
                // A null new value is drawn as "0".
                led.DrawText((e.NewValue ?? 0).ToString());
            }
        }

        private static void DigitsForegroundPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null)
            {
                var led = (Led)sender;
                led.DrawText(led.Text);
            }
        }
    }
}
