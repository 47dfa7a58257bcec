// Stand-in for MahApps.Metro's Tile, MetroProgressBar and ProgressRing.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A button that shows any content as a tile.
    /// </summary>
    public class Tile : Button
    {
    }

    public class MetroProgressBar : ProgressBar
    {
    }

    /// <summary>
    /// A spinning ring segment drawn in the foreground brush while IsActive is set; nothing while it is not.
    /// </summary>
    public class ProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(ProgressRing),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender, (d, e) => ((ProgressRing)d).UpdateSpin()));

        private readonly RotateTransform spin = new RotateTransform();

        public ProgressRing()
        {
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = spin;
            Loaded += (s, e) => UpdateSpin();
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private void UpdateSpin()
        {
            spin.BeginAnimation(RotateTransform.AngleProperty, IsActive
                ? new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever }
                : null);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(Math.Min(constraint.Width, 60), Math.Min(constraint.Height, 60));
        }

        protected override void OnRender(DrawingContext dc)
        {
            double r = Math.Min(ActualWidth, ActualHeight) / 2 - 3;
            if (!IsActive || r <= 0) return;

            Point c = new Point(ActualWidth / 2, ActualHeight / 2);
            StreamGeometry ring = new StreamGeometry();
            using (StreamGeometryContext ctx = ring.Open())
            {
                // Draws a three-quarter arc, clockwise from the top round to the left, with a
                // 5-wide pen on a radius inset by 3 so the stroke stays inside the bounds;
                // MahApps' own ring is instead a template of animated dots.
                ctx.BeginFigure(new Point(c.X, c.Y - r), false, false);
                ctx.ArcTo(new Point(c.X - r, c.Y), new Size(r, r), 0, true, SweepDirection.Clockwise, true, false);
            }
            dc.DrawGeometry(null, new Pen(Foreground, 5), ring);
        }
    }
}
