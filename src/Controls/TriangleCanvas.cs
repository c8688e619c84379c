/*
 * Draws a mosaic of triangles that covers the control. On the first render, a jittered grid of
 * points slightly larger than the control is triangulated by Delaunator, and later renders reuse
 * those triangles even if the size changes. Each render clips to the control's size and fills
 * every triangle with a random shade of blue, so the colours change on every redraw while the
 * shapes stay fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MivaLia.Controls
{
    public class TriangleCanvas : Control
    {
        private Delaunator delaunay;
        private IEnumerable<ITriangle> triangulation;

        /// <summary>
        /// Truncated to whole pixels.
        /// </summary>
        public double DiagramWidth => (int)ActualWidth;
        public double DiagramHeight => (int)ActualHeight;
        public int PointCount { get; set; } = 50;

        public IEnumerable<IPoint> GeneratePoints(double width, double height, double cellsize, double variance)
        {
            // Two extra cells on each side let jittered points spill past the edges, so the
            // triangles cover the whole area; for example, width 1000 and cellsize 200 give 9
            // columns and offsetX (1800-1000)/2 = 400.
            var xCells = Math.Floor(width / cellsize) + 4;
            var yCells = Math.Floor(height / cellsize) + 4;
            var offsetX = (xCells * cellsize - width) / 2;
            var offsetY = (yCells * cellsize - height) / 2;

            // Jitter spans ±cellsize*variance/2 on each axis, which is ±75 for 200 and 0.75.
            var cellJitter = cellsize * variance;
            var jitterSource = new Random();
            Func<double> randomJitter = () => (jitterSource.NextDouble() - 0.5) * cellJitter; //add uniform range jitter

            var count = xCells * yCells;
            var halfCellCorrection = cellsize / 2;

            var points = new List<IPoint>();
            for (var i = 0; i < count; i++)
            {
                // Points are laid out row by row, with the column as i modulo xCells and the row
                // as the floor of i/xCells.
                var x = i % xCells;
                var y = Math.Floor(i / xCells);

                var px = -offsetX + x * cellsize + halfCellCorrection + randomJitter();
                var py = -offsetY + y * cellsize + halfCellCorrection + randomJitter();

                points.Add(new Point(px,py));
            }

            return points;
        }

        protected override void OnRender(DrawingContext dc)
        {

            if (this.triangulation == null)
            {
                //create initial point distribution
                var points = GeneratePoints(DiagramWidth, DiagramHeight, 200, 0.75);

                //create triangulation from points
                delaunay = new Delaunator(points.ToArray());
                triangulation = delaunay.GetTriangles();
            }

            dc.PushClip(new RectangleGeometry { Rect = new Rect(new Size(DiagramWidth, DiagramHeight)) });

            var rnd = new Random();
            foreach (var t in triangulation)
            {
                var geometry = new StreamGeometry();
                using (StreamGeometryContext sgc = geometry.Open())
                {
                    // The first corner starts a closed, filled figure, and the remaining corners
                    // follow as a polyline.
                    var p = t.Points.First();
                    sgc.BeginFigure(new System.Windows.Point(p.X, p.Y), true, true);
                    var pc = new PointCollection(t.Points.Skip(1).Select(pt => new System.Windows.Point(pt.X, pt.Y)));
                    sgc.PolyLineTo(pc, true, true);
                }

                geometry.Freeze();

                // The channels fall in 37–46, 83–92 and 155–164, because Next excludes its upper
                // bound.
                var brush = new SolidColorBrush(new System.Windows.Media.Color { R = (byte)rnd.Next(37, 47), G = (byte)rnd.Next(83, 93), B = (byte)rnd.Next(155, 165), A = 255 });
                dc.DrawGeometry(brush, new Pen(brush, 1d), geometry);
            }
        }
    }
}
