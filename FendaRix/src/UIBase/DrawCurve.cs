/*
 * Turns a sequence of points into a smooth curve through all of them and adds it to a Canvas as a
 * Path. Draw calls MakeCurve, which has MakeCurvePoints expand the input into Bezier control
 * points, and MakeBezierPath then wraps those points in a single PolyBezierSegment figure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using Path = System.Windows.Shapes.Path;

namespace ACME.UIBase
{
    public class DrawCurve
    {        
        /// <summary>
        /// Returns null and leaves the canvas unchanged when fewer than two points are given;
        /// otherwise the stroke defaults to red, and the Tag and DataContext identify the path.
        /// </summary>
        public static Path Draw(Canvas canvas, Point[] points, double tension, Brush brush = null, ACME.Interface.IOutputChannelData ch = null, DoubleCollection dash = null)
        {            
           Path path = MakeCurve(points, tension);
            if (path == null) return null;
            path.DataContext = ch;
            path.Tag = "Curve";
            path.Stroke = brush ?? Brushes.Red;
            if (dash != null)
                path.StrokeDashArray = dash;
            path.StrokeThickness = 2;
            path.SnapsToDevicePixels = true;
            canvas.Children.Add(path);
            return path;
        }

        /// <summary>
        /// Expects the start point followed by groups of three (control, control, end), as
        /// MakeCurvePoints produces.
        /// </summary>
        private static Path MakeBezierPath(Point[] points)
        {
            //points:: start,c1,c2,end,c1,c2,end,c1,c2,end,...
            Path path = new Path();
            PathGeometry geometry = new PathGeometry();
            path.Data = geometry;
            PathFigure figure = new PathFigure();
            geometry.Figures.Add(figure);

            figure.StartPoint = points[0];
            PathSegmentCollection segments = new PathSegmentCollection();
            figure.Segments = segments;
            PointCollection polyBezierPoints = new PointCollection(points.Length - 1);
            for (int i = 1; i < points.Length; i++)
                polyBezierPoints.Add(points[i]);

            PolyBezierSegment bezier = new PolyBezierSegment();
            bezier.Points = polyBezierPoints;
            segments.Add(bezier);
            return path;
        }

        /// <summary>
        /// For n points it returns 1 + 3(n-1) points: each segment gets two control points along
        /// the chord between its neighbours, scaled by tension.
        /// </summary>
        private static Point[] MakeCurvePoints(Point[] points, double tension)
        {
            if (points.Length < 2)
                return null;
            // Tension 0.5 gives 0.175, and tension 1 gives 0.35.
            double tangentScale = (tension / 0.5) * 0.175;
            List<Point> ps = new List<Point>();
            ps.Add(points[0]);
            for (int i = 0; i < points.Length - 1; i++)
            {
                // Clamping the indices at the ends makes the first and last tangents use the
                // segment itself. For (0,0),(10,0),(20,10) at scale 0.175, the first segment gets
                // controls (1.75,0) and (6.5,-1.75).
                Point p0 = points[Math.Max(i - 1, 0)];
                Point p1 = points[i];
                Point p2 = points[i + 1];
                Point p3 = points[Math.Min(i + 2, points.Length - 1)];
                double dl = p2.X - p0.X;
                double dh = p2.Y - p0.Y;
                Point pc1 = new Point(p1.X + tangentScale * dl, p1.Y + tangentScale * dh);
                dl = p3.X - p1.X;
                dh = p3.Y - p1.Y;
                Point pc2 = new Point(p2.X - tangentScale * dl, p2.Y - tangentScale * dh);
                ps.Add(pc1);
                ps.Add(pc2);
                ps.Add(p2);
            }
            return ps.ToArray();
        }

        private static Path MakeCurve(Point[] points, double tension)
        {
            // With fewer than two points there is no segment. Null is returned, and Draw then
            // draws nothing.
            if (points.Length < 2)
                return null;
            Point[] pnts = MakeCurvePoints(points, tension);
            return MakeBezierPath(pnts);
        }
    }
}
