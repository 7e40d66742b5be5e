/*
 * Custom WPF shape that draws a sector of a circle or ring from six double dependency properties.
 * Each property defaults to 0 and is marked as affecting render and measure, so changing any of
 * them rebuilds the geometry. DefiningGeometry turns angles into points with PointAt, where 0
 * degrees points straight up and angles grow clockwise. It traces the outer arc and, when
 * InnerRadius is positive, an inner arc back to the start.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Braveren.NGStudio.EditorComponents.Export.Controls
{
    /// <summary>
    /// A wedge of a ring: from RotationAngle clockwise over WedgeAngle (degrees, 0 at 12 o'clock)
    /// </summary>
    public class PieChartPiece : Shape
    {
        public static readonly DependencyProperty RadiusProperty = Register("Radius");
        public static readonly DependencyProperty InnerRadiusProperty = Register("InnerRadius");
        public static readonly DependencyProperty CentreXProperty = Register("CentreX");
        public static readonly DependencyProperty CentreYProperty = Register("CentreY");
        public static readonly DependencyProperty WedgeAngleProperty = Register("WedgeAngle");
        public static readonly DependencyProperty RotationAngleProperty = Register("RotationAngle");

        /// <summary>
        /// Shared helper so all six properties get the same type, owner class and metadata.
        /// </summary>
        private static DependencyProperty Register(string name)
        {
            return DependencyProperty.Register(name, typeof(double), typeof(PieChartPiece),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
        }

        /// <summary>
        /// Outer radius
        /// </summary>
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        /// <summary>
        /// Inner radius (the hole)
        /// </summary>
        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }

        /// <summary>
        /// X of the centre
        /// </summary>
        public double CentreX
        {
            get { return (double)GetValue(CentreXProperty); }
            set { SetValue(CentreXProperty, value); }
        }

        /// <summary>
        /// Y of the centre
        /// </summary>
        public double CentreY
        {
            get { return (double)GetValue(CentreYProperty); }
            set { SetValue(CentreYProperty, value); }
        }

        /// <summary>
        /// Angle of the wedge in degrees
        /// </summary>
        public double WedgeAngle
        {
            get { return (double)GetValue(WedgeAngleProperty); }
            set { SetValue(WedgeAngleProperty, value); }
        }

        /// <summary>
        /// Start angle of the wedge in degrees
        /// </summary>
        public double RotationAngle
        {
            get { return (double)GetValue(RotationAngleProperty); }
            set { SetValue(RotationAngleProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // A zero, negative or NaN radius yields an empty geometry, so a new piece draws
                // nothing until Radius is given.
                if (double.IsNaN(Radius) || Radius <= 0)
                {
                    return Geometry.Empty;
                }

                double start = RotationAngle;
                double end = RotationAngle + WedgeAngle;
                // The large-arc flag picks the longer of the two possible arcs between the end
                // points; a 270 degree wedge needs it, a 90 degree one does not.
                bool isLargeArc = WedgeAngle > 180.0;
                bool hasHole = InnerRadius > 0;

                var geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    // Without a hole the figure starts at the centre and becomes a plain pie
                    // slice; with a hole it starts on the inner circle at the start angle.
                    Point innerStart = hasHole ? PointAt(InnerRadius, start) : new Point(CentreX, CentreY);

                    // The figure is filled and closed, so the last segment back to innerStart is
                    // added automatically.
                    context.BeginFigure(innerStart, true, true);
                    context.LineTo(PointAt(Radius, start), true, true);
                    context.ArcTo(PointAt(Radius, end), new Size(Radius, Radius), 0, isLargeArc, SweepDirection.Clockwise, true, true);

                    if (hasHole)
                    {
                        context.LineTo(PointAt(InnerRadius, end), true, true);
                        // The inner arc runs counterclockwise back to the start so the outline
                        // goes once around the ring segment, giving a filled band instead of a
                        // slice.
                        context.ArcTo(innerStart, new Size(InnerRadius, InnerRadius), 0, isLargeArc, SweepDirection.Counterclockwise, true, true);
                    }
                }

                // Freezing makes the geometry read-only, so WPF can render it without change
                // tracking.
                geometry.Freeze();
                return geometry;
            }
        }

        /// <summary>
        /// Point at the given radius and angle (degrees, 0 at 12 o'clock, clockwise)
        /// </summary>
        private Point PointAt(double radius, double angle)
        {
            double radians = angle * Math.PI / 180.0;
            // Sin gives the horizontal and minus Cos the vertical offset because screen Y grows
            // downward: with centre (50,50), radius 40 and angle 90 the point is (90,50); angle 0
            // gives (50,10), straight above the centre.
            return new Point(CentreX + radius * Math.Sin(radians), CentreY - radius * Math.Cos(radians));
        }
    }
}
