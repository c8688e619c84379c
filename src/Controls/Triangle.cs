/*
 * A mutable value type that holds a triangle's index and its corner points, as the triangulation
 * produces them.
 */
using System.Collections.Generic;

namespace MivaLia.Controls
{
    public struct Triangle : ITriangle
    {
        public int Index { get; set; }
        public IEnumerable<IPoint> Points {get;set;}

        public Triangle(int index, IEnumerable<IPoint> points)
        {
            Points = points;
            Index = index;
        }
    }
}
