/*
 * A read-only cell given as an array of points, with an index.
 */
using System;

namespace MivaLia.Controls
{
    public interface IVoronoiCell
    {
        IPoint[] Points { get; }
        int Index { get; }
    }
}
