using MivaLia.Core.Interfaces;

using Stylet;
using Stylet.Logging;

using System;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

namespace MivaLia.UserManager
{
    /// <summary>
    /// Single instance that polls the time since the last keyboard or mouse input once per second
    /// and, after AutoLogoutCount minutes, signs in the guest user.
    /// </summary>
    internal class IdleTimeHelper
    {
        DispatcherTimer mIdleTimer;
        /// <summary>
        /// 自动退出等待时间
        /// </summary>
        public int AutoLogoutCount = 5;
        LASTINPUTINFO mLastInputInfo;
        /// <summary>
        /// GetLastInputInfo：获取上一次键盘和鼠标活动时系统经过的毫秒数
        /// </summary>
        /// <param name="plii"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);
        /// <summary>
        /// 单例模式
        /// </summary>
        public static Lazy<IdleTimeHelper> Instance = new Lazy<IdleTimeHelper>(()=>new IdleTimeHelper());

        private ILogger logger;
        private bool isStarted = false;

        private IdleTimeHelper()
        {
            Init();
        }
        void Init()
        {
            logger = LogManager.GetLogger(this.GetType());
            mLastInputInfo = new LASTINPUTINFO();
            // The Win32 call needs cbSize set to the struct size before it is used.
            mLastInputInfo.cbSize = Marshal.SizeOf(mLastInputInfo);
        }

        private Timer timer;

        public void Start()
        {
            if (timer == null)
            {
                timer = new Timer(1000);
            }
            // Detaching first keeps repeated Start calls from adding the handler twice.
            timer.Elapsed -= CheckIdleTime;
            timer.Elapsed += CheckIdleTime;
            timer.AutoReset = true;
            timer.Enabled = true;
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Enabled = false;
            }
        }

        private void CheckIdleTime(object sender, EventArgs e)
        {
            if (!GetLastInputInfo(ref mLastInputInfo))
            {
                logger.Error(null, "GetLastInputInfo执行失败！");
                return;
            }
            // Both counts are milliseconds since boot, kept in 32 bits; the unsigned difference
            // stays right when they wrap. For example 300000 ms idle gives 5.0 minutes, which
            // meets the default limit of 5.
            double idleMinutes = unchecked((uint)Environment.TickCount - mLastInputInfo.dwTime) / 1000.00 / 60.00;
            if (idleMinutes >= AutoLogoutCount)
            {
                IUserManager userManager = IoC.Get<IUserManager>();
                // Does nothing when switching user is disabled, so the check repeats every second
                // while the idle limit is exceeded.
                if (userManager.IsEnableSwitchUser)
                {
                    // The timer raises this on a thread-pool thread; the sign-in's handlers and the
                    // windows belong to the UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        userManager.VisitorLogin();
                        foreach (Window window in Application.Current.Windows)
                        {
                            // Every window except the root shell is closed so no extra view stays
                            // open for the guest user.
                            if (window.GetType() != typeof(MivaLia.Views.RootView))
                            {
                                window.Close();
                            }
                        }
                    });
                    logger.Info("超过{0}分钟未操作，进入操作员模式。", AutoLogoutCount);
                }
            }
        }
    }
}
