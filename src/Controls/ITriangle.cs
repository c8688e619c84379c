/*
 * A read-only triangle that exposes its points as a sequence, plus an index.
 */
using System;
using System.Collections.Generic;

namespace MivaLia.Controls
{
    public interface ITriangle
    {
        IEnumerable<IPoint> Points { get; }
        int Index { get; }
    }
}
