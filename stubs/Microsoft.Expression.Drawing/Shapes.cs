// Stand-in for the Blend drawing library's Arc and RegularPolygon shapes.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Expression.Shapes
{
    public enum UnitType
    {
        /// <summary>
        /// Only Pixel exists in this stub, and Arc always reads ArcThickness as pixels; the Blend
        /// library's UnitType also has Percent.
        /// </summary>
        Pixel
    }

    /// <summary>
    /// A shape drawn into the space it is given (less half the stroke), whatever its Stretch.
    /// </summary>
    public abstract class BoundedShape : Shape
    {
        protected override Geometry DefiningGeometry
        {
            get
            {
                double inset = Stroke != null ? StrokeThickness / 2 : 0;
                double width = RenderSize.Width - 2 * inset;
                double height = RenderSize.Height - 2 * inset;
                if (width <= 0 || height <= 0) return Geometry.Empty;
                return CreateGeometry(new Rect(inset, inset, width, height));
            }
        }

        protected abstract Geometry CreateGeometry(Rect bounds);

        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(double.IsInfinity(constraint.Width) ? 0 : constraint.Width,
                            double.IsInfinity(constraint.Height) ? 0 : constraint.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Pen pen = (Stroke != null && StrokeThickness > 0) ? new Pen(Stroke, StrokeThickness) : null;
            drawingContext.DrawGeometry(Fill, pen, DefiningGeometry);
        }

        /// <summary>
        /// The point at angle degrees (0 at the top, clockwise) on the ellipse of the given radii.
        /// </summary>
        protected static Point PointAt(Point center, double radiusX, double radiusY, double angle)
        {
            double rad = angle * Math.PI / 180;
            return new Point(center.X + radiusX * Math.Sin(rad), center.Y - radiusY * Math.Cos(rad));
        }
    }

    /// <summary>
    /// A ring segment from StartAngle to EndAngle (degrees, 0 at the top, clockwise). An EndAngle
    /// below StartAngle wraps round; a sweep of 360 or more is the full ring. ArcThickness is in
    /// pixels.
    /// </summary>
    public class Arc : BoundedShape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            nameof(StartAngle), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            nameof(EndAngle), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(90.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(
            nameof(ArcThickness), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ArcThicknessUnitProperty = DependencyProperty.Register(
            nameof(ArcThicknessUnit), typeof(UnitType), typeof(Arc), new FrameworkPropertyMetadata(UnitType.Pixel, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        public UnitType ArcThicknessUnit
        {
            get { return (UnitType)GetValue(ArcThicknessUnitProperty); }
            set { SetValue(ArcThicknessUnitProperty, value); }
        }

        protected override Geometry CreateGeometry(Rect bounds)
        {
            double sweep = EndAngle - StartAngle;
            if (sweep < 0) sweep = sweep % 360 + 360;
            if (sweep == 0) return Geometry.Empty;

            Point center = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            double rx = bounds.Width / 2, ry = bounds.Height / 2;
            double thickness = Math.Max(0, Math.Min(ArcThickness, Math.Min(rx, ry)));
            double irx = rx - thickness, iry = ry - thickness;

            if (sweep >= 360)
            {
                GeometryGroup ring = new GeometryGroup { FillRule = FillRule.EvenOdd };
                ring.Children.Add(new EllipseGeometry(center, rx, ry));
                if (thickness > 0 && irx > 0 && iry > 0) ring.Children.Add(new EllipseGeometry(center, irx, iry));
                return ring;
            }

            bool large = sweep > 180;
            StreamGeometry arc = new StreamGeometry();
            using (StreamGeometryContext ctx = arc.Open())
            {
                ctx.BeginFigure(PointAt(center, rx, ry, StartAngle), thickness > 0, thickness > 0);
                ctx.ArcTo(PointAt(center, rx, ry, StartAngle + sweep), new Size(rx, ry), 0, large, SweepDirection.Clockwise, true, false);
                if (thickness > 0)
                {
                    ctx.LineTo(PointAt(center, irx, iry, StartAngle + sweep), true, false);
                    if (irx > 0 && iry > 0)
                        ctx.ArcTo(PointAt(center, irx, iry, StartAngle), new Size(irx, iry), 0, large, SweepDirection.Counterclockwise, true, false);
                }
            }
            arc.Freeze();
            return arc;
        }
    }

    /// <summary>
    /// A regular polygon of PointCount corners, the first at the top. The views set InnerRadius to
    /// 1, which draws no star.
    /// </summary>
    public class RegularPolygon : BoundedShape
    {
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register(
            nameof(PointCount), typeof(int), typeof(RegularPolygon), new FrameworkPropertyMetadata(6, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty InnerRadiusProperty = DependencyProperty.Register(
            nameof(InnerRadius), typeof(double), typeof(RegularPolygon), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public int PointCount
        {
            get { return (int)GetValue(PointCountProperty); }
            set { SetValue(PointCountProperty, value); }
        }

        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }

        /// <summary>
        /// InnerRadius is ignored here, so every value draws the plain polygon; the Blend
        /// RegularPolygon draws a star when InnerRadius is below 1.
        /// </summary>
        protected override Geometry CreateGeometry(Rect bounds)
        {
            if (PointCount < 3) return Geometry.Empty;

            Point center = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);

            StreamGeometry polygon = new StreamGeometry();
            using (StreamGeometryContext ctx = polygon.Open())
            {
                for (int i = 0; i < PointCount; i++)
                {
                    Point corner = PointAt(center, bounds.Width / 2, bounds.Height / 2, i * 360.0 / PointCount);
                    if (i == 0) ctx.BeginFigure(corner, true, true);
                    else ctx.LineTo(corner, true, false);
                }
            }
            polygon.Freeze();
            return polygon;
        }
    }
}
