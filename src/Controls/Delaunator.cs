using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaLia.Controls
{
    /// <summary>
    /// Delaunay triangulation of a point set (Bowyer-Watson): points are inserted one by one into a
    /// super-triangle; the triangles whose circumcircle holds the new point are replaced by a fan
    /// from the point to the border of the hole they leave.
    /// </summary>
    public class Delaunator
    {
        private readonly IPoint[] points;
        private readonly List<int[]> triangles = new List<int[]>();

        public Delaunator(IPoint[] points)
        {
            this.points = points;
            Triangulate();
        }

        public IEnumerable<ITriangle> GetTriangles()
        {
            return triangles.Select((t, i) => (ITriangle)new Triangle(i, t.Select(v => points[v]).ToArray()));
        }

        private void Triangulate()
        {
            int n = points.Length;
            if (n < 3)
                return;

            // Coordinates of the points, then of the super-triangle's three corners (indices n..n+2),
            // placed far out so that no hull triangle is lost to them.
            double[] xs = new double[n + 3];
            double[] ys = new double[n + 3];
            for (int i = 0; i < n; i++)
            {
                xs[i] = points[i].X;
                ys[i] = points[i].Y;
            }
            double minX = xs.Take(n).Min(), maxX = xs.Take(n).Max();
            double minY = ys.Take(n).Min(), maxY = ys.Take(n).Max();
            double size = Math.Max(maxX - minX, maxY - minY) + 1;
            double midX = (minX + maxX) / 2, midY = (minY + maxY) / 2;
            xs[n] = midX - 100000 * size; ys[n] = midY - size;
            xs[n + 1] = midX; ys[n + 1] = midY + 100000 * size;
            xs[n + 2] = midX + 100000 * size; ys[n + 2] = midY - size;

            List<WorkTriangle> work = new List<WorkTriangle> { new WorkTriangle(n, n + 1, n + 2, xs, ys) };
            for (int p = 0; p < n; p++)
            {
                List<WorkTriangle> bad = work.Where(t => t.Contains(xs[p], ys[p])).ToList();
                // The hole's border: edges of exactly one bad triangle.
                Dictionary<(int, int), int> edges = new Dictionary<(int, int), int>();
                foreach (WorkTriangle t in bad)
                {
                    foreach ((int, int) e in new[] { (t.A, t.B), (t.B, t.C), (t.C, t.A) })
                    {
                        (int, int) key = e.Item1 < e.Item2 ? e : (e.Item2, e.Item1);
                        edges[key] = edges.TryGetValue(key, out int count) ? count + 1 : 1;
                    }
                }
                work.RemoveAll(bad.Contains);
                foreach (KeyValuePair<(int, int), int> e in edges.Where(e => e.Value == 1))
                {
                    work.Add(new WorkTriangle(e.Key.Item1, e.Key.Item2, p, xs, ys));
                }
            }
            triangles.AddRange(work.Where(t => t.A < n && t.B < n && t.C < n).Select(t => new[] { t.A, t.B, t.C }));
        }

        /// <summary>
        /// A working triangle (vertex indices); Contains tells whether a point lies strictly inside
        /// its circumcircle (in-circle determinant, signed by the corners' orientation, so a
        /// collinear triangle contains nothing).
        /// </summary>
        private class WorkTriangle
        {
            public readonly int A, B, C;
            private readonly double[] xs, ys;

            public WorkTriangle(int a, int b, int c, double[] xs, double[] ys)
            {
                A = a; B = b; C = c;
                this.xs = xs;
                this.ys = ys;
            }

            public bool Contains(double px, double py)
            {
                double ax = xs[A] - px, ay = ys[A] - py, bx = xs[B] - px, by = ys[B] - py, cx = xs[C] - px, cy = ys[C] - py;
                double det = (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay) + (cx * cx + cy * cy) * (ax * by - bx * ay);
                double orient = (xs[B] - xs[A]) * (ys[C] - ys[A]) - (xs[C] - xs[A]) * (ys[B] - ys[A]);
                return det * Math.Sign(orient) > 0;
            }
        }
    }
}
