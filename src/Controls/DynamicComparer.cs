/*
 * Compares values by a key that a supplied selector takes from each one, so equality and hash
 * codes both follow that key.
 */
using System;
using System.Collections.Generic;

namespace MivaLia.Controls
{
    public class DynamicComparer<T, TResult>: IEqualityComparer<T>
    {
        private readonly Func<T, TResult> _selector;

        public DynamicComparer(Func<T, TResult> selector)
        {
            _selector = selector;
        }

        public bool Equals(T x, T y)
        {
            var valueX = _selector(x);
            var valueY = _selector(y);
            return valueX.Equals(valueY);
        }

        /// <summary>
        /// Hashes the same key that Equals compares.
        /// </summary>
        public int GetHashCode(T obj) => _selector(obj).GetHashCode();
    }
}
