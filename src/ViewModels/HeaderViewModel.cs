/*
 * Drives the application header bar: it shows title, version and current user, and decides which
 * header buttons are visible from the layout's header items and from role and machine-state
 * events. The constructor reads the injected CommonInfo layout once and caches its header children
 * in headerItems. The IsAdmin setter and the UserMenuEvent handler reuse that cache to recompute
 * Exit visibility. Button methods open dialogs through the window manager, navigate with the
 * injected router to a target named by a header item, or publish events. The logger-viewer button
 * finds or launches an external window through user32 calls, behind a debounce so repeated clicks
 * collapse into one.
 */
using MivaLia.Common;
using MivaLia.Core.Attributes;
using MivaLia.Core.Common;
using MivaLia.Core.Events;
using MivaLia.Core.Interfaces;
using MivaLia.Core.Tools;
using MivaLia.Events;
using MivaLia.Layout;
using ZallaVoGeneralLog.Extension;
using MivaLia.UserManager.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using ZallavoControl.Controls;
using ZallavoControl.Language;
using Stylet;
using StyletIoC;
using System.Linq;
using System.Text.RegularExpressions;
using MessageBox = ZallavoControl.Controls.MessageBox;

namespace MivaLia.ViewModels
{
    /// <summary>
    /// Handles six message types; the constructor subscribes this instance to the event aggregator,
    /// so each Handle method runs when a matching message is published.
    /// </summary>
    [Singleton]
    public class HeaderViewModel : Screen, IHandle<LoginStatusChanged>, IHandle<AdminiMenuStateChangeEvent>, IHandle<UserMenuEvent>, IHandle<StateChangedEvent>, IHandle<LockScreenEvent>, IHandle<DisableSwitchUserEvent>
    {
        private IWindowManager windowManager;
        private IUserManager userManager;
        private IEventAggregator eventAggregator;
        private IRouter router;
        private bool _canMenuUse=true;

        /// <summary>
        /// Enabled only while the admin-menu state event carries no state type, and also settable
        /// from UserMenuEvent. Each setter in this class returns early on an unchanged value, so no
        /// change notification fires for a repeat assignment.
        /// </summary>
        public bool CanMenuUse
        {
            get { return _canMenuUse; }
            set { if (_canMenuUse == value) return;
                 _canMenuUse = value;
                OnPropertyChanged("CanMenuUse"); }
        }

        private bool _isShowSet=true;

        public bool IsShowSet
        {
            get { return _isShowSet; }
            set { if (_isShowSet == value) return;
                 _isShowSet = value;
                NotifyOfPropertyChange(); }
        }

        private bool isAdmin;

        /// <summary>
        /// True when the user's role level is zero or below. On a change, the setter also sets
        /// IsShowExit to "layout does not hide Exit" AND the new value. When headerItems is still
        /// null, as it is when the constructor first sets this, Exit visibility is left alone.
        /// </summary>
        public bool IsAdmin
        {
            get { return isAdmin; }
            set
            {
                if (isAdmin == value) { return; }
                isAdmin = value;
                NotifyOfPropertyChange();
                if(headerItems != null)
                {
                    IsShowExit = !headerItems.Exists(item => item.Id == "HideExit") && value;
                }
            }
        }

        private bool _isShowSwitchUser=true;

        public bool IsShowSwitchUser
        {
            get { return _isShowSwitchUser; }
            set { if (_isShowSwitchUser == value) return;
                 _isShowSwitchUser = value;
                NotifyOfPropertyChange(); }
        }

        private bool _isShowLogout=true;

        public bool IsShowLogout
        {
            get { return _isShowLogout; }
            set { if (_isShowLogout == value) return; 
                _isShowLogout = value; 
                NotifyOfPropertyChange(); }
        }

        /// <summary>
        /// Backing field of IsShowExit; it starts true, so Exit shows until the layout or the role
        /// turns it off.
        /// </summary>
        public bool isShowExit=true;

        public bool IsShowExit
        {
            get { return isShowExit; }
            set { if (isShowExit == value) return; 
                isShowExit = value; 
                NotifyOfPropertyChange(); }
        }
        private string title;

        public string Title
        {
            get { return title; }
            set 
            {
                if (string.Equals(title, value, StringComparison.Ordinal)) { return; }
                title = value;
                NotifyOfPropertyChange();
            }
        }

        private string softVersion;

        /// <summary>
        /// Filled by the constructor with the first three numbers of the layout version; it stays
        /// null when the version holds no four-part number.
        /// </summary>
        public string SoftVersion
        {
            get { return softVersion; }
            set 
            {
                if (string.Equals(softVersion, value, StringComparison.Ordinal)) { return; }
                softVersion = value;
                NotifyOfPropertyChange();
            }
        }

        private System.Windows.Media.ImageSource logo;

        public System.Windows.Media.ImageSource Logo
        {
            get { return logo; }
            set
            {
                if (Equals(logo, value)) { return; }
                logo = value;
                NotifyOfPropertyChange();
            }
        }

        private string currentUser;

        public string CurrentUser
        {
            get { return currentUser; }
            set 
            {
                if (string.Equals(currentUser, value, StringComparison.Ordinal)) { return; }
                currentUser = value;
                NotifyOfPropertyChange();
            }
        }

        private CommonInfo infos;

        public CommonInfo Infos
        {
            get { return infos; }
            set 
            {
                if (Equals(infos, value)) { return; }
                infos = value;
                NotifyOfPropertyChange();
            }
        }

        private string recipeName;

        public string RecipeName
        {
            get { return recipeName; }
            set 
            {
                if (string.Equals(recipeName, value, StringComparison.Ordinal)) { return; }
                recipeName = value;
                NotifyOfPropertyChange();
            }
        }

        private bool isShowVersion;

        /// <summary>
        /// Starts false and turns on only when the layout has header items and none has Id
        /// "HideVersion".
        /// </summary>
        public bool IsShowVersion
        {
            get { return isShowVersion; }
            set 
            {
                if (isShowVersion == value) { return; }
                isShowVersion = value;
                NotifyOfPropertyChange();
            }
        }

        private bool isShowEmergencyStop;

        /// <summary>
        /// Opt-in, unlike the Hide* flags: the button appears only when a header item with Id "EMO"
        /// exists.
        /// </summary>
        public bool IsShowEmergencyStop
        {
            get { return isShowEmergencyStop; }
            set 
            {
                if (isShowEmergencyStop == value) { return; }
                isShowEmergencyStop = value;
                NotifyOfPropertyChange();
            }
        }

        private bool isShowCIMStatus=true;
        public bool IsShowCIMStatus
        {
            get => isShowCIMStatus;
            set
            {
                if (isShowCIMStatus == value) return;
                isShowCIMStatus = value;
                NotifyOfPropertyChange();
            }
        }

        private bool isShowAlarm=true;
        public bool IsShowAlarm
        {
            get => isShowAlarm;
            set
            {
                if (isShowAlarm == value) return;
                isShowAlarm = value;
                NotifyOfPropertyChange();
            }
        }

        private bool isShowLogger=true;
        public bool IsShowLogger
        {
            get => isShowLogger;
            set
            {
                if (isShowLogger == value) return;
                isShowLogger = value;
                NotifyOfPropertyChange();
            }
        }

        private bool isShowPPID = true;
        public bool IsShowPPID
        {
            get => isShowPPID;
            set
            {
                if (isShowPPID == value) return;
                isShowPPID = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// View resolved by key from the Target of the "Statistics" header item; it stays null when
        /// that item is absent.
        /// </summary>
        private IView statisticsViewModel;

        public IView StatisticsViewModel
        {
            get => statisticsViewModel;
            set { if (Equals(statisticsViewModel, value)) return; statisticsViewModel = value; NotifyOfPropertyChange(); }
        }
        /// <summary>
        /// Property-injected, so it is set after construction and is not yet available inside the
        /// constructor. The navigation methods below rely on it.
        /// </summary>
        [Inject]
        public IRouter Router
        {
            get { return router; }
            set { if (Equals(router, value)) return; router = value; NotifyOfPropertyChange(); }
        }

        /// <summary>
        /// Win32 show-window command values used with the user32 calls below.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;
        public const int SW_SHOW = 5;

        /// <summary>
        /// These user32 imports let ShowLoggerViewer find the viewer's top-level window by its
        /// exact title and bring it forward.
        /// </summary>
        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.DLL")]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SetWindowPos(IntPtr hWnd, int hWndInsertAfter,
                  int x, int y, int Width, int Height, int flags);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);

        /// <summary>
        /// The order matters here. IsAdmin is set before headerItems is assigned, so its setter
        /// skips the Exit recomputation, and Exit is therefore computed explicitly further down.
        /// </summary>
        public HeaderViewModel(IWindowManager windowManager, IUserManager userManager, IEventAggregator eventAggregator, CommonInfo infos)
        {
            this.windowManager = windowManager;
            this.userManager = userManager;
            this.eventAggregator = eventAggregator;
            eventAggregator.Subscribe(this);
            IsAdmin = userManager.CurrentRoleLevel <= 0;
            CurrentUser = userManager.CurrentUserName;
            Infos = infos;
            if (Infos != null && Infos.Layout != null)
            {
                Title = Infos.Layout.Header?.Title;
                headerItems = Infos.Layout.Header?.Children;
                string pattern = @"(\d+)\.(\d+)\.(\d+)\.(\d+)";
                Match match = Regex.Match(Infos.Layout.Version, pattern);
                if(match.Success)
                {
                    int major= int.Parse(match.Groups[1].Value);
                    int minor = int.Parse(match.Groups[2].Value);
                    int build = int.Parse(match.Groups[3].Value);
                    SoftVersion = $"{major}.{minor}.{build}";
                }
                if (headerItems != null)
                {
                    // The Hide* ids hide a button by being present, while a missing id leaves it
                    // shown.
                    IsShowEmergencyStop = headerItems.Exists(item => item.Id == "EMO");
                    IsShowVersion = !headerItems.Exists(item => item.Id == "HideVersion");
                    IsShowCIMStatus = !headerItems.Exists(item => item.Id == "HideCIMStatus");
                    IsShowAlarm = !headerItems.Exists(item => item.Id == "HideAlarm");
                    IsShowLogger = !headerItems.Exists(item => item.Id == "HideLogger");
                    IsShowExit = !headerItems.Exists(item => item.Id == "HideExit");
                    // Exit also needs admin rights: a non-admin never sees it, whatever the layout
                    // says.
                    IsShowExit &= IsAdmin;
                    IsShowPPID = !headerItems.Exists(item => item.Id == "HidePPID");
                    // A non-empty Target is resolved as an IView by key from the container. An
                    // empty Target clears the view, and a missing item leaves it unset.
                    var statistics = headerItems.FirstOrDefault(item => item.Id == "Statistics");
                    if (statistics!=null)
                    {
                        if (!string.IsNullOrEmpty(statistics.Target))
                        {
                            StatisticsViewModel = IoC.Get<IView>(statistics.Target);
                        }
                        else
                        {
                            StatisticsViewModel = null;
                        }
                    }
                }
               
            }

        }
        /// <summary>
        /// Has an event-handler signature so it can be bound to a window event. It shuts down the
        /// application only when the user answers Yes.
        /// </summary>
        public void CloseWindow(object o, EventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(string.Empty, LangGet.GetMessage("HeaderViewModelWhetherToExit"), LangGet.GetMessage("HeaderViewModelTips"), MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                Application.Current.Shutdown();
            }
        }

        public void OpenUserManager()
        {
            var vm = IoC.Get<UserManagerViewModel>();
            windowManager.ShowDialog(vm);
        }
        /// <summary>
        /// Reacts only to the left button. It publishes the lock event before opening the modal
        /// lock dialog. ShowDialog blocks until that dialog closes, and only then is the click
        /// marked handled so it does not bubble further.
        /// </summary>
        public void LockScreen(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                eventAggregator.PublishOnUIThread(new LockScreenEvent { IsLock = true });
                "锁屏操作".LogInfoWrite("MivaLia");
                var vm = IoC.Get<LockScreenViewModel>();
                vm.IsLock = true;
                windowManager.ShowDialog(vm);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Looks up the "ShowCIM" header item. A Target of "CIMClickEvent" publishes an event
        /// instead of navigating, and any other non-empty Target is pushed as a route. Unlike
        /// ShowAlarms, nothing happens when the item or its target is missing.
        /// </summary>
        public void ShowCIM()
        {
            if (Infos != null && Infos.Layout != null)
            {
                var items = Infos.Layout.Header?.Children;
                if (Infos.Layout.Header.Children != null)
                {
                    var item = items.FirstOrDefault(x => x.Id == "ShowCIM");
                    if (item != null)
                    {
                        if (item.Target=="CIMClickEvent")
                        {
                            eventAggregator.Publish(new CIMClickEvent());
                            return;
                        }
                        if (!string.IsNullOrEmpty(item.Target))
                        {
                            Router.Push(item.Target);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as ShowCIM, but with the special target "AlarmClickEvent". The early returns
        /// stop the fallback from running after a target has been handled.
        /// </summary>
        public void ShowAlarms()
        {
            if (Infos != null && Infos.Layout != null)
            {
                var items = Infos.Layout.Header?.Children;
                if (Infos.Layout.Header.Children != null)
                {
                    var item = items.FirstOrDefault(x => x.Id == "ShowAlarms");
                    if (item != null)
                    {
                        if (item.Target == "AlarmClickEvent")
                        {
                            eventAggregator.Publish(new AlarmClickEvent());
                            return;
                        }
                        if (!string.IsNullOrEmpty(item.Target))
                        {
                            Router.Push(item.Target);
                            return;
                        }
                    }
                }
            }
            // Fallback route when there is no layout, no "ShowAlarms" item, or an empty target.
            Router.Push("Alarm");

        }

        /// <summary>
        /// Navigation only: it pushes the Target of the "ShowSmartUtility" item and does nothing
        /// without one.
        /// </summary>
        public void ShowSmartUtility()
        {
            if (Infos != null && Infos.Layout != null)
            {
                var items = Infos.Layout.Header?.Children;
                if (Infos.Layout.Header.Children != null)
                {
                    var item = items.FirstOrDefault(x => x.Id == "ShowSmartUtility");
                    if (item != null)
                    {
                        if (!string.IsNullOrEmpty(item.Target))
                        {
                            Router.Push(item.Target);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Navigation only, like ShowSmartUtility, keyed by the "ShowVacuum" item.
        /// </summary>
        public void ShowVacuum()
        {
            if (Infos != null && Infos.Layout != null)
            {
                var items = Infos.Layout.Header?.Children;
                if (Infos.Layout.Header.Children != null)
                {
                    var item = items.FirstOrDefault(x => x.Id == "ShowVacuum");
                    if (item != null)
                    {
                        if (!string.IsNullOrEmpty(item.Target))
                        {
                            Router.Push(item.Target);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs through the lazily created debouncer, so a burst of clicks triggers one attempt. If
        /// the viewer window already exists, it is brought forward and nothing is started. Any
        /// exception inside ends in a generic load-failure message.
        /// </summary>
        public void ShowLoggerViewer()
        {
            debounce.Value.Debounce(() =>
            {
                try
                {
                    var handle = FindWindow(null, "ZallaVo.Logger.LogManager.ViewModels.ShellViewModel");
                    if (handle != IntPtr.Zero)
                    {
                        ShowWindowAsync(handle, SW_SHOWNORMAL);
                        SetForegroundWindow(handle);
                        // Passing -1 as the insert-after handle (HWND_TOPMOST) puts the viewer
                        // above non-topmost windows.
                        SetWindowPos(handle, -1, 0, 0, 0, 0, SW_SHOWMAXIMIZED);
                        return;
                    }
                    // The path is read from the registry only once; a found path stays cached in
                    // loggerViewerPath for later clicks.
                    if (string.IsNullOrEmpty(loggerViewerPath))
                    {
                        var result = GetLoggerViewerPath();
                        if (!result)
                        {
                            MessageBox.Show(LangGet.GetMessage("LogViewNotInstall"), LangGet.GetMessage("LogLoadFail"), LangGet.GetMessage("TipTitle"), MessageBoxButton.OK, MessageBoxImage.None);
                            return;
                        }
                    }
                    if (File.Exists(loggerViewerPath))
                    {
                        // Polls up to 100 times at 100 ms, so about ten seconds, for the new
                        // window to appear, blocking whichever thread runs the debounced action.
                        // If the window never appears, nothing more is shown.
                        StartProcess();
                        int times = 100;
                        for (var i = 0; i < times; i++)
                        {
                            handle = FindWindow(null, "ZallaVo.Logger.LogManager.ViewModels.ShellViewModel");
                            if (handle != IntPtr.Zero)
                            {
                                break;
                            }
                            Thread.Sleep(100);
                        }
                        if (handle != IntPtr.Zero)
                        {
                            SetForegroundWindow(handle);
                            SetWindowPos(handle, -1, 0, 0, 0, 0, SW_SHOWMAXIMIZED);
                        }
                    }
                    else
                    {
                        // The message shows the registered path, so a stale registry value can be
                        // seen from the error itself.
                        MessageBox.Show($"{LangGet.GetMessage("CantFind")}{loggerViewerPath}", LangGet.GetMessage("LogLoadFail"));
                    }
                }
                catch
                {
                    MessageBox.Show(LangGet.GetMessage("LogLoadFail"));
                }
            });

        }
        /// <summary>
        /// Reads the "Path" value under a local-machine key into loggerViewerPath. A missing key
        /// makes OpenSubKey return null, and the exception that follows is caught and reported as
        /// false, as is an empty value.
        /// </summary>
        private bool GetLoggerViewerPath()
        {
            try
            {
                using var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Zallavo\\LoggerViewer");
                loggerViewerPath = key.GetValue("Path")?.ToString();
                return !string.IsNullOrEmpty(loggerViewerPath);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Stops a second launch from this instance while the viewer it started is still running;
        /// it is reset only by the process Exited handler.
        /// </summary>
        private bool isStarting = false;
        private Lazy<DebounceDispatcher> debounce = new Lazy<DebounceDispatcher>(() => new DebounceDispatcher(500));
        string loggerViewerPath = null;
        /// <summary>
        /// Passes the current user name as the viewer's command-line argument. EnableRaisingEvents
        /// must be set, or Exited never fires and isStarting would stay true. While isStarting is
        /// true, a call does nothing, and the caller's window poll still runs.
        /// </summary>
        private void StartProcess()
        {
            if (!isStarting)
            {
                isStarting = true;
                Process process = Process.Start(loggerViewerPath, userManager.CurrentUserName);
                process.EnableRaisingEvents = true;
                process.Exited += (o, e) =>
                {
                    isStarting = false;
                };
            }
        }

        /// <summary>
        /// Opens the dialog only when the container returns an instance.
        /// </summary>
        public void SwitchUser()
        {
            var vm = IoC.Get<SwitchUserViewModel>();
            if (vm != null)
            {
                windowManager.ShowDialog(vm);
            }
        }

        /// <summary>
        /// Header fields are not changed here; name and role are refreshed by the
        /// LoginStatusChanged handler.
        /// </summary>
        public void Logout()
        {
            userManager.Logout(false);
        }

        /// <summary>
        /// Rereads the name and role. The IsAdmin setter then updates Exit visibility if the role
        /// crossed the admin threshold.
        /// </summary>
        public void Handle(LoginStatusChanged message)
        {
            CurrentUser = userManager.CurrentUserName;
            IsAdmin = userManager.CurrentRoleLevel <= 0;
        }

        /// <summary>
        /// Invokes the project manager's emergency-stop delegate; it does nothing when no delegate
        /// is set.
        /// </summary>
        public void EmergencyStop()
        {

            IoC.Get<IProjectManager>().EmergencyStop?.Invoke();

        }

        /// <summary>
        /// 打开配置管理窗口
        /// </summary>
        public void OpenConfigManager()
        {
            var vm = IoC.Get<ConfigManagerViewModel>();
            windowManager.ShowDialog(vm);
        }

        /// <summary>
        /// Null or empty StateType enables the menu, and any other value disables it. For example,
        /// "Running" gives false.
        /// </summary>
        public void Handle(AdminiMenuStateChangeEvent message)
        {
            if (message.StateType==null || message.StateType == "")
            {
                CanMenuUse = true;
            }
            else
            {
                CanMenuUse = false;
            }
        }
        /// <summary>
        /// Case-insensitive substring test. "Running" or "AutoRun" disables switching, while null,
        /// empty or "Idle" enables it. The user manager flag and the header flag are always set
        /// together.
        /// </summary>
        public void CheckSwitchUserItemState(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                userManager.IsEnableSwitchUser = true;
                IsShowSwitchUser = true;
            }
            else if(message.ToLower().Contains("run"))
            {
                userManager.IsEnableSwitchUser = false;
                IsShowSwitchUser = false;
            }
            else
            {
                userManager.IsEnableSwitchUser = true;
                IsShowSwitchUser = true;
            }
        }


        /// <summary>
        /// State changes and DisableSwitchUserEvent both feed the same check, so whichever message
        /// arrives last decides.
        /// </summary>
        public void Handle(StateChangedEvent message)
        {
            CheckSwitchUserItemState(message.StateName);
        }
        /// <summary>
        /// Receives lock messages, including the one LockScreen publishes, without changing header
        /// state.
        /// </summary>
        public void Handle(LockScreenEvent message)
        {

        }

        public void Handle(DisableSwitchUserEvent message)
        {
            CheckSwitchUserItemState(message.StateType);
        }
        /// <summary>
        /// Header children cached by the constructor; null when the layout has no header or no
        /// children.
        /// </summary>
        private List<HeaderItem> headerItems;

        /// <summary>
        /// First recomputes the admin flag and Exit from the role and layout. The per-menu switches
        /// below can then only narrow Exit through &amp;=. For example, for an admin with no
        /// HideExit item, [CanQuit] with IsShow false hides Exit, and IsShow true leaves it shown.
        /// Names not listed in the switch are ignored.
        /// </summary>
        public void Handle(UserMenuEvent message)
        {
            if (message!=null)
            {
                IsAdmin = userManager.CurrentRoleLevel <= 0;
                if (headerItems != null)
                {
                    // Setting IsAdmin above already recomputes IsShowExit, admin mask included, when
                    // the value changes. This line repeats the layout part so the reset happens even
                    // when the admin flag is unchanged; the next line applies the mask.
                    IsShowExit = !headerItems.Exists(item => item.Id == "HideExit");
                }
                IsShowExit &= IsAdmin;
                foreach (var menuName in message.MenuNameList)
                {
                    switch (menuName)
                    {
                        // Overrides CanMenuUse directly, whatever the last admin-menu state event
                        // set.
                        case MenuNameEnum.CanMenuUse:
                            CanMenuUse = message.IsShow;
                            break;
                        case MenuNameEnum.CanSet:
                            IsShowSet = message.IsShow;
                            break;
                        // The &= means this entry can revoke admin display rights but never grant
                        // them to a non-admin role.
                        case MenuNameEnum.CanAdmin:
                            // Setting IsAdmin false here also turns IsShowExit off through its
                            // setter, since Exit is offered only to admins.
                            IsAdmin &= message.IsShow;
                            break;
                        case MenuNameEnum.CanSwitchUser:
                            IsShowSwitchUser = message.IsShow;
                            break;
                        case MenuNameEnum.CanLogout:
                            IsShowLogout = message.IsShow;
                            break;
                        case MenuNameEnum.CanQuit:
                            IsShowExit &= message.IsShow;
                            break;
                    }
                }

            }
        }
    }
}
