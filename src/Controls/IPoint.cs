/*
 * A mutable two-dimensional point whose X and Y can both be reassigned.
 */
using System;

namespace MivaLia.Controls
{
    public interface IPoint
    {
        Double X { get; set; }
        Double Y { get; set; }
    }
}
