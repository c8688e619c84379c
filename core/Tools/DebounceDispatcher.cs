using System;
using System.Windows;
using System.Windows.Threading;

namespace MivaLia.Core.Tools
{
    /// <summary>
    /// Runs an action once, intervalMs after the last Debounce call, on the UI thread.
    /// </summary>
    public class DebounceDispatcher
    {
        private readonly int intervalMs;
        private DispatcherTimer timer;

        public DebounceDispatcher(int intervalMs)
        {
            this.intervalMs = intervalMs;
        }

        public void Debounce(Action action)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            dispatcher.Invoke(() =>
            {
                // A new call drops the pending one; the timer starts on construction.
                timer?.Stop();
                timer = new DispatcherTimer(TimeSpan.FromMilliseconds(intervalMs), DispatcherPriority.Normal, (s, e) =>
                {
                    ((DispatcherTimer)s).Stop();
                    action();
                }, dispatcher);
            });
        }
    }
}
