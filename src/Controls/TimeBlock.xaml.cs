/*
 * A control whose DisplayTime dependency property gets the current local time from a
 * render-priority timer every 200 ms, so anything bound to it updates about five times a second.
 * The timer starts in the constructor and keeps ticking until Dispose stops it and removes the
 * handler, and the finalizer also calls Dispose.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MivaLia.Controls
{
    /// <summary>
    /// Interaction logic for TimeBlock.xaml
    /// </summary>
    public partial class TimeBlock
    {
        public static readonly DependencyProperty DisplayTimeProperty = DependencyProperty.Register(
            nameof(DisplayTime), typeof(DateTime), typeof(TimeBlock), new PropertyMetadata(default(DateTime)));

        readonly DispatcherTimer _dispatcherTimer;
        private bool _isDisposed;

        public TimeBlock()
        {
            InitializeComponent();

            _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render) {Interval = TimeSpan.FromMilliseconds(200)};
            _dispatcherTimer.Tick += DispatcherTimer_Tick;

            _dispatcherTimer.Start();
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Each tick sets the property, even when the shown second has not changed.
            DisplayTime = DateTime.Now;
        }

        public DateTime DisplayTime
        {
            get { return (DateTime) GetValue(DisplayTimeProperty); }
            set { SetValue(DisplayTimeProperty, value); }
        }

        ~TimeBlock()
        {
            Dispose();
        }

        public void Dispose()
        {
            // This guard makes repeated calls harmless, including a finalizer run after an
            // explicit call.
            if (_isDisposed)
                return;

            _dispatcherTimer.Stop();
            _dispatcherTimer.Tick -= DispatcherTimer_Tick;
            _isDisposed = true;

            GC.SuppressFinalize(this); //Tell garbageman there is no need to finalize, call me if you need me 
        }
    }
}
