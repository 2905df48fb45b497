/*
 * One lamp of the binary clock: a 20-by-20 control. On and Off repaint the inner shape with a
 * fixed vertical gradient and fade the control's opacity over half a second, to 1 when lit or 0.5
 * when dimmed. Each call builds new brushes and a new storyboard, and the constructor leaves the
 * dot in the off state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace NightStandClock.Themes.BinaryClock
{
    public partial class Dot : UserControl
    {
        public Dot()
        {
            InitializeComponent();
            Height = Width = 20;
            Off();
        }

        public void On()
        {
            // Stops at .49 and .51 put an almost hard color change at mid-height instead of a
            // smooth blend.
            GradientStop onTopColor = new GradientStop() { Color = Color.FromArgb(255, 210, 238, 239), Offset = 0 };
            GradientStop onMidColor1 = new GradientStop() { Color = Color.FromArgb(255, 92, 182, 193), Offset = .49 };
            GradientStop onMidColor2 = new GradientStop() { Color = Color.FromArgb(255, 48, 160, 174), Offset = .51 };
            GradientStop onBottomColor = new GradientStop() { Color = Color.FromArgb(255, 80, 173, 181), Offset = 1 };

            // A start of (.5, 0) and an end of (.5, 1) run the gradient straight down in relative
            // coordinates.
            LinearGradientBrush onData = new LinearGradientBrush() { StartPoint = new Point(.5, 0), EndPoint = new Point(.5, 1) };
            onData.GradientStops.Add(onTopColor);
            onData.GradientStops.Add(onMidColor1);
            onData.GradientStops.Add(onMidColor2);
            onData.GradientStops.Add(onBottomColor);
            Duration animationDuration = new Duration(new TimeSpan(0, 0, 0, 0, 500));

            Storyboard sb = new Storyboard();
            DoubleAnimation opacityAnimation = new DoubleAnimation();
            sb.Duration = animationDuration;
            opacityAnimation.Duration = animationDuration;
            // Only To is set, so the fade starts from whatever Opacity the control has now.
            opacityAnimation.To = 1;
            // The animation targets the whole control, while the shape's own Opacity is set at
            // once below; rendered opacities multiply, so Off ends at 0.5 × 0.5 = 0.25.
            Storyboard.SetTarget(opacityAnimation, this);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));

            sb.Children.Add(opacityAnimation);

            sb.Begin();

            dotshape.Fill = onData;
            dotshape.Opacity = 1;
        }

        public void Off()
        {
            LayoutRoot.Background = new SolidColorBrush(Colors.Transparent);
            GradientStop offTopColor = new GradientStop() { Color = Color.FromArgb(255, 90, 90, 92), Offset = 0 };
            GradientStop offMidColor1 = new GradientStop() { Color = Color.FromArgb(255, 35, 36, 38), Offset = .49 };
            GradientStop offMidColor2 = new GradientStop() { Color = Color.FromArgb(255, 16, 17, 19), Offset = .51 };
            GradientStop offBottomColor = new GradientStop() { Color = Color.FromArgb(255, 17, 18, 20), Offset = 1 };
            LinearGradientBrush offData = new LinearGradientBrush() { StartPoint = new Point(.5, 0), EndPoint = new Point(.5, 1) };
            offData.GradientStops.Add(offTopColor);
            offData.GradientStops.Add(offMidColor1);
            offData.GradientStops.Add(offMidColor2);
            offData.GradientStops.Add(offBottomColor);

            Duration animationDuration = new Duration(new TimeSpan(0, 0, 0, 0, 500));
            Storyboard sb = new Storyboard();
            DoubleAnimation opacityAnimation = new DoubleAnimation();
            sb.Duration = animationDuration;
            opacityAnimation.Duration = animationDuration;
            // The dimmed state fades to half opacity over the same 500 ms as On.
            opacityAnimation.To = .5;
            Storyboard.SetTarget(opacityAnimation, this);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));

            sb.Children.Add(opacityAnimation);
            sb.Begin();

            // The shape changes color at once; only the opacity change is animated.
            dotshape.Fill = offData;
            dotshape.Opacity = .5;
        }
    }
}
