/*
 * Stand-in for Silverlight's media types (System.Windows.Media, .Imaging, .Animation): colours,
 * brushes, transforms, image sources and storyboards. Nothing is drawn; a storyboard sets each
 * animated property to its To value at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public enum Stretch
    {
        None, Uniform
    }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public class GradientStopCollection : Collection<GradientStop>
    {
    }

    [ContentProperty("GradientStops")]
    public class LinearGradientBrush : Brush
    {
        public LinearGradientBrush()
        {
            GradientStops = new GradientStopCollection();
        }

        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        public GradientStopCollection GradientStops { get; set; }
    }

    public class Transform : DependencyObject
    {
    }

    public class RotateTransform : Transform
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(RotateTransform), null);

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
    }

    /// <summary>
    /// X and Y are plain properties with no registered dependency property, so a storyboard cannot
    /// find or set them here, unlike Silverlight, where XProperty and YProperty make them
    /// animatable.
    /// </summary>
    public class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class ScaleTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));

        public double ScaleX
        {
            get { return (double)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }

        public double ScaleY
        {
            get { return (double)GetValue(ScaleYProperty); }
            set { SetValue(ScaleYProperty, value); }
        }
    }

    [ContentProperty("Children")]
    public class TransformGroup : Transform
    {
        public TransformGroup()
        {
            Children = new TransformCollection();
        }

        public TransformCollection Children { get; private set; }

        internal override IEnumerable<DependencyObject> InheritanceChildren
        {
            get
            {
                foreach (var child in Children)
                {
                    child.InheritanceParent = this;
                    yield return child;
                }
            }
        }
    }

    public class TransformCollection : Collection<Transform>
    {
    }

    public class Geometry : DependencyObject
    {
    }

    public abstract class ImageSource : DependencyObject
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
    }

    /// <summary>An image named by its URI; it is not decoded.</summary>
    public class BitmapImage : BitmapSource
    {
        public BitmapImage() { }

        /// <summary>
        /// PixelWidth and PixelHeight stay 0 here; Silverlight sets them to the decoded size once
        /// the image loads.
        /// </summary>
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }

        public override string ToString()
        {
            return UriSource != null ? UriSource.OriginalString : string.Empty;
        }
    }

    /// <summary>A bitmap whose pixels (premultiplied ARGB) the app writes itself.</summary>
    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
        }

        public int[] Pixels { get; private set; }

        public void Invalidate()
        {
        }

        public override string ToString()
        {
            return string.Format("bitmap {0}x{1}", PixelWidth, PixelHeight);
        }
    }
}

namespace System.Windows.Media.Animation
{
    public struct Duration
    {
        /// <summary>
        /// The time span is dropped; Silverlight's Duration keeps it and exposes HasTimeSpan and
        /// TimeSpan.
        /// </summary>
        public Duration(TimeSpan timeSpan)
        {
        }
    }

    public abstract class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }

        internal DependencyObject Target { get; set; }
        internal PropertyPath TargetProperty { get; set; }

        internal virtual void Apply()
        {
        }
    }

    public class DoubleAnimation : Timeline
    {
        public double? To { get; set; }

        internal override void Apply()
        {
            if (Target == null || TargetProperty == null || !To.HasValue) return;
            var dp = DependencyProperty.Find(Target.GetType(), TargetProperty.Path);
            if (dp != null) Target.SetValue(dp, To.Value);
        }
    }

    [ContentProperty("Children")]
    public class Storyboard : Timeline
    {
        public Storyboard()
        {
            Children = new TimelineCollection();
        }

        public TimelineCollection Children { get; private set; }

        public static void SetTarget(Timeline timeline, DependencyObject target)
        {
            timeline.Target = target;
        }

        public static void SetTargetProperty(Timeline element, PropertyPath path)
        {
            element.TargetProperty = path;
        }

        public void Begin()
        {
            foreach (var child in Children) child.Apply();
        }
    }

    public class TimelineCollection : Collection<Timeline>
    {
    }
}
