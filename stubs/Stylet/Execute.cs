// Stand-in for the Stylet MVVM framework (not served here): running work on the UI thread.
using System;
using System.Windows;
using System.Windows.Threading;

namespace Stylet
{
    public static class Execute
    {
        // Captured by the bootstrapper at start.
        internal static Dispatcher UIDispatcher { get; set; }

        // Runs at once on the UI thread; from any other thread it is dispatched there and waited for.
        public static void OnUIThread(Action action)
        {
            Dispatcher dispatcher = UIDispatcher ?? Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
