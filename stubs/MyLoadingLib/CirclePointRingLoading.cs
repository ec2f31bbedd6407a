// Stand-in for the MyLoadingLib spinner library: the one control LoadingWindow.xaml uses,
// drawn as a plain ring of points that keeps rotating while it is shown.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace MyLoadingLib
{
    public class CirclePointRingLoading : Control
    {
        private const int PointCount = 8;
        private const double Size = 60;

        private readonly Canvas _canvas = new Canvas { Width = Size, Height = Size };

        public CirclePointRingLoading()
        {
            for (int i = 0; i < PointCount; i++)
            {
                double angle = 2 * Math.PI * i / PointCount;
                Ellipse point = new Ellipse
                {
                    Width = 10,
                    Height = 10,
                    Fill = Brushes.White,
                    Opacity = 0.3 + 0.7 * i / PointCount
                };
                Canvas.SetLeft(point, Size / 2 - 5 + Math.Cos(angle) * (Size / 2 - 5));
                Canvas.SetTop(point, Size / 2 - 5 + Math.Sin(angle) * (Size / 2 - 5));
                _canvas.Children.Add(point);
            }
            RotateTransform rotate = new RotateTransform(0, Size / 2, Size / 2);
            _canvas.RenderTransform = rotate;
            AddVisualChild(_canvas);
            Loaded += (s, e) => rotate.BeginAnimation(RotateTransform.AngleProperty,
                new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever });
            Unloaded += (s, e) => rotate.BeginAnimation(RotateTransform.AngleProperty, null);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _canvas;

        protected override Size MeasureOverride(Size constraint)
        {
            _canvas.Measure(constraint);
            return new Size(Size, Size);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _canvas.Arrange(new Rect(0, 0, Size, Size));
            return new Size(Size, Size);
        }
    }
}
