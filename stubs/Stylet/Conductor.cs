// Stand-in for the Stylet MVVM framework (not served here): conductors of one or many child items.
// Items need not be screens; those that are get activated and deactivated.
namespace Stylet
{
    public class Conductor<T> : Screen where T : class
    {
        private T activeItem;

        public T ActiveItem
        {
            get { return activeItem; }
            set { ActivateItem(value); }
        }

        // Replaces the one active item (the previous one is deactivated).
        public void ActivateItem(T item)
        {
            if (item != null)
            {
                Include(item);
            }
            if (!ReferenceEquals(item, activeItem))
            {
                DeactivateChild(activeItem);
                activeItem = item;
                NotifyOfPropertyChange(nameof(ActiveItem));
            }
            ActivateChild(item);
        }

        internal virtual void Include(T item)
        {
        }

        internal static void ActivateChild(T item)
        {
            (item as Screen)?.Activate();
        }

        internal static void DeactivateChild(T item)
        {
            (item as Screen)?.Deactivate();
        }

        public static class Collection
        {
            public class OneActive : Conductor<T>
            {
                public BindableCollection<T> Items { get; } = new BindableCollection<T>();

                internal override void Include(T item)
                {
                    if (!Items.Contains(item))
                    {
                        Items.Add(item);
                    }
                }
            }

            public class AllActive : Screen
            {
                public BindableCollection<T> Items { get; } = new BindableCollection<T>();

                // Adds the item if missing and activates it; the others stay active.
                public void ActivateItem(T item)
                {
                    if (item == null)
                    {
                        return;
                    }
                    if (!Items.Contains(item))
                    {
                        Items.Add(item);
                    }
                    ActivateChild(item);
                }

                // Deactivates the item and keeps it in Items.
                public void DeactivateItem(T item)
                {
                    DeactivateChild(item);
                }
            }
        }
    }
}
