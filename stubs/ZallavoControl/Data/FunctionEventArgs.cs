// Stand-in for the vendor WPF control library ZallavoControl (not served here): FunctionEventArgs<T>, routed event
// arguments carrying one value (Info), e.g. the item a SideMenu selected.
using System.Windows;

namespace ZallavoControl.Data
{
    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public T Info { get; set; }
    }
}
