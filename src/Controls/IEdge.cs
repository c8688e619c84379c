/*
 * A read-only edge that joins points P and Q and carries an index.
 */
using System;

namespace MivaLia.Controls
{
    public interface IEdge
    {
        IPoint P { get; }
        IPoint Q { get; }
        int Index { get; }
    }
}
