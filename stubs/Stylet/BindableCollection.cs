// Stand-in for the Stylet MVVM framework (not served here): observable collection with AddRange.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Stylet
{
    public class BindableCollection<T> : ObservableCollection<T>
    {
        public BindableCollection()
        {
        }

        public BindableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public virtual void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                Add(item);
            }
        }
    }
}
