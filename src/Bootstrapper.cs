using ZallavoControl.Controls;
using ZallavoControl.Tools;
using MivaLia.Common;
using MivaLia.ConfigModel;
using MivaLia.Core.Attributes;
using MivaLia.Core.Base;
using MivaLia.Core.Common;
using MivaLia.Core.Interfaces;
using MivaLia.Core.Tools;
using MivaLia.Database;
using MivaLia.Fake;
using MivaLia.Interfaces;
using MivaLia.Models;
using MivaLia.ViewModels;
using MivaLia.Views;
using ZallaVoGeneralLog.Extension;
using Microsoft.Win32;
using Stylet;
using StyletIoC;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using LangGet = ZallavoControl.Language.LangGet;
using MessageBox = ZallavoControl.Controls.MessageBox;

namespace MivaLia
{
    /// <summary>
    /// Stylet框架启动Shell和IOC容器注册类
    /// </summary>
    public partial class Bootstrapper : Bootstrapper<RootViewModel>
    {
     
        List<Assembly> assemblies;

        /// <summary>
        /// 布局配置
        /// </summary>
        Layout.Layout layout;

        /// <summary>
        /// 机器信息
        /// </summary>
        private MachineInfo machineInfo;

        public Bootstrapper()
        {

        }

        CompositionContainer compositionContainer = null;
        private string oldText = "";
        public DataGridRow SelectDataGridRow { get; set; } = new DataGridRow();
        public ListBoxItem SelectListBoxItem { get; set; } = new ListBoxItem();
        public bool IsDataGridCellsPanelSelected { get; set; } = false;

        /// <summary>
        /// 布局配置路径
        /// </summary>
        readonly static string layoutPath = System.IO.Path.Combine(ProjectManager.baseConfigPath, "Configuration\\Layout.xml");

        /// <summary>
        /// 机器信息配置路径
        /// </summary>
        readonly static string machineInfoPath = System.IO.Path.Combine(ProjectManager.baseConfigPath, "Configuration\\MachineInfo.xml");

        /// <summary>
        /// 第三方插件加载xml文件路径
        /// </summary>
        readonly static string pluginXmlPath = System.IO.Path.Combine(ProjectManager.baseConfigPath, "Plugins", "plugin.xml");

        /// <summary>
        /// 第三方插件路径
        /// </summary>
        readonly static string pluginPath = System.IO.Path.Combine(ProjectManager.baseConfigPath, "Plugins");

        /// <summary>
        /// 升级更新时的压缩包路径
        /// </summary>
        readonly static string updaterPackagePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater");

        /// <summary>
        /// 升级程序进程名
        /// </summary>
        readonly static string updaterProcessName = "Zallavo.Updater";

        /// <summary>
        /// 升级程序进程路径及程序名
        /// </summary>
        readonly static string updaterProcessPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Zallavo.Updater.exe");

        /// <summary>
        /// LOGO图标路径
        /// </summary>
        readonly static string logoPath = "/MivaLia;component/Resources/logo.png";

        /// <summary>
        /// 公司链接
        /// </summary>
        readonly static string CompanyUrl = "http://www.vendor.example";

        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        static Mutex AppMutex;

        /// <summary>
        /// 获取或设置根模板视图（插件）
        /// </summary>
        [ImportMany]
        public Lazy<IPlugin, IPluginAttribute>[] Plugins { get; set; }

        protected override void OnStart()
        {
            Stylet.Logging.LogManager.LoggerFactory = name => new MWLogger(name);
            Stylet.Logging.LogManager.Enabled = true;
            Application.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Runs before any layout is read. The admin check may end the process, and the updater
            // may replace the layout version, so this order must stay.
            StartWithAdmin();
            if (File.Exists(machineInfoPath))
            {
                this.machineInfo = SerializerHelper.XmlDeserialize<MachineInfo>(machineInfoPath);
            }
            if (File.Exists(layoutPath))
            {
                this.layout = SerializerHelper.XmlDeserialize<Layout.Layout>(layoutPath);
                if(this.layout != null)
                {
                    string title = this.layout.Header?.Title;
                    if (this.machineInfo != null)
                    {
                        this.layout.MachineId = this.machineInfo.MachineId;
                    }
                    if (String.IsNullOrEmpty(title))
                    {
                        title = "MivaLia";
                    }
                    bool createdNew;
                    // The mutex name is the layout header title, or "MivaLia" when the title is
                    // empty, so two copies with different titles can run side by side.
                    // initiallyOwned is true, and the handle is kept in a static field so the
                    // mutex lives as long as the process.
                    AppMutex = new Mutex(true, title, out createdNew);
                    // A second copy brings the first copy's window to the front and then ends
                    // itself. Environment.Exit follows Shutdown because Shutdown only queues the
                    // exit, and the rest of OnStart would otherwise keep running.
                    if (!createdNew)
                    {
                        //程序已运行时再次打开，将已有窗口置前，不再启动新的程序
                        Process current = Process.GetCurrentProcess();
                        // The match is by process name, so any other process with the same
                        // executable name is chosen, whether or not it holds the mutex. Only the
                        // first match is brought to the front.
                        foreach (Process process in Process.GetProcessesByName(current.ProcessName))
                        {
                            if (process.Id != current.Id)
                            {
                                SetForegroundWindow(process.MainWindowHandle);
                                break;
                            }
                        }
                        System.Windows.Application.Current.Shutdown();
                        Environment.Exit(0);
                    }
                }
            }
            else
            {
                MessageBox.Show(LangGet.GetMessage("BootstrapperDontFindLayout"));
                System.Windows.Application.Current.Shutdown();
                Environment.Exit(0);
            }

            #region 记录用户操作步骤
            // Class handlers apply to every instance of each control type for the whole process.
            // Each handler writes one "Interactive" log entry with the control, location and
            // current user.
            EventManager.RegisterClassHandler(typeof(Button), Button.ClickEvent, new RoutedEventHandler(LogButtonClick));
            EventManager.RegisterClassHandler(typeof(TextBox), TextBox.GotFocusEvent, new RoutedEventHandler(LogTextChangedBefore));
            EventManager.RegisterClassHandler(typeof(TextBox), TextBox.LostFocusEvent, new RoutedEventHandler(LogTextLostFocus));
            EventManager.RegisterClassHandler(typeof(NumberBox), NumberBox.LostFocusEvent, new RoutedEventHandler(LogNumberChanged));
            EventManager.RegisterClassHandler(typeof(IntNumberBox), IntNumberBox.LostFocusEvent, new RoutedEventHandler(LogIntNumberChanged));
            EventManager.RegisterClassHandler(typeof(RadioButton), RadioButton.CheckedEvent, new RoutedEventHandler(LogRadioButtonChecked));
            EventManager.RegisterClassHandler(typeof(CheckBox), CheckBox.ClickEvent, new RoutedEventHandler(LogCheckBoxButtonChecked));
            EventManager.RegisterClassHandler(typeof(TabControl), TabControl.SelectionChangedEvent, new RoutedEventHandler(TabControlChecked));
            EventManager.RegisterClassHandler(typeof(ToggleButton), Button.ClickEvent, new RoutedEventHandler(ToggleButtonChecked));
            EventManager.RegisterClassHandler(typeof(ComboBox), ComboBox.SelectionChangedEvent, new RoutedEventHandler(ComboBoxSelectionChanged));
            EventManager.RegisterClassHandler(typeof(DataGridRow), DataGridRow.MouseDownEvent, new RoutedEventHandler(DataGridRowMouseDown));
            // Selection by keyboard or code raises no MouseDown, so Selected also updates the
            // stored row.
            EventManager.RegisterClassHandler(typeof(DataGridRow), DataGridRow.SelectedEvent, new RoutedEventHandler(DataGridRowMouseDown));//数据点击没有触发鼠标事件
            EventManager.RegisterClassHandler(typeof(DataGrid), DataGrid.PreviewMouseUpEvent, new RoutedEventHandler(DataGridMouseUp));
            EventManager.RegisterClassHandler(typeof(ListBoxItem), ListBoxItem.PreviewMouseUpEvent, new RoutedEventHandler(ListBoxItemMouseUp));
            #endregion
        }

        /// <summary>
        /// 以管理员权限启动程序
        /// </summary>
        private void StartWithAdmin()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);

            // A process that is not running as administrator shows a message and exits at once.
            // Nothing after this point runs without elevation.
            if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                MessageBox.Show(LangGet.GetMessage("BootstrapperPleaseRunProgramByAdministrator"));
                System.Windows.Application.Current.Shutdown();
                Environment.Exit(0);
            }
            // The install folder and exe name are written under HKLM on every start. Writing there
            // needs administrator rights, which is why this runs after the admin check.
            CreateRegedit(AppDomain.CurrentDomain.BaseDirectory);
            UpdateDB();
            Updater();
        }

        /// <summary>
        /// 数据库升级
        /// </summary>
        private void UpdateDB()
        {
            var sqlFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update.sql");
            if (!File.Exists(sqlFile))
                return;
            using StreamReader sr = new StreamReader(sqlFile, System.Text.Encoding.Default);
            string sql = "";
            // Update.sql is read one line at a time. Each non-empty line is sent as its own
            // statement, so a statement must not span lines. Lines that are exactly "GO" or "go"
            // are skipped as batch separators. The file is read with the system default encoding.
            while (sr.Peek() > -1)
            {
                sql = sr.ReadLine();
                if (sql == "")
                { continue; }
                if (sql != "GO" && sql != "go")
                {
                    SqliteHelper.ExecuteNonQuery(sql);
                }
            }
            sr.Close();
            // The script is deleted after it runs, so it is applied only once. If a statement
            // throws, the file is closed and the method exits before this delete, and the whole
            // script runs again on the next start.
            File.Delete(sqlFile);
        }

        /// <summary>
        /// 程序内部自动升级
        /// </summary>
        private void Updater()
        {
            if (!Directory.Exists(updaterPackagePath))
                return;
            // The layout is read here, before OnStart reads it, because the version check runs
            // inside StartWithAdmin. OnStart later reads the file again and overwrites this field.
            this.layout = SerializerHelper.XmlDeserialize<Layout.Layout>(layoutPath);
            if (this.layout != null)
            {
                string version = this.layout.Version;
                if (string.IsNullOrEmpty(version))
                    return;
                // The current version comes from the layout's Version text. If that text has no
                // four-part number, no package is offered.
                bool success = GetVersion(version, out Version currentVersion);
                if (!success)
                    return;
                string targetExtension = ".zip";
                var files = Directory.GetFiles(updaterPackagePath);
                if (files.Count() == 0)
                    return;
                IEnumerable<string> fileNames = files.Where(filePath => System.IO.Path.GetExtension(filePath).Equals(targetExtension, StringComparison.OrdinalIgnoreCase))
                                                   .Select(filePath => System.IO.Path.GetFileName(filePath));        
                if (fileNames.Count() == 0)
                    return;
                // Packages are offered in the order Directory.GetFiles returns them, not by
                // version. If the user declines one, the next newer package is offered. Accepting
                // any package hands off to the updater.
                foreach (var fileName in fileNames)
                {
                    // Each package's version is taken from its file name. For example,
                    // "pkg_2.1.0.5.zip" gives 2.1.0.5. File names without a four-part number are
                    // skipped.
                    success = GetVersion(fileName, out Version packageVersion);
                    if (!success)
                        continue;
                    int result = packageVersion.CompareTo(currentVersion);
                    if (result > 0)
                    {
                        var msgResult = MessageBox.Show($"检测到新版本 {packageVersion},点击【确认】进行升级", "", "");
                        if (msgResult == System.Windows.MessageBoxResult.OK)
                        {
                            // StartUpdater ends this process when the updater starts. The return
                            // only takes effect when the updater is already running or its exe is
                            // missing.
                            StartUpdater();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 注册启动程序
        /// </summary>
        /// <param name="value"></param>
        public static void CreateRegedit(string value)
        {
            string registeredPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Zallavo\ZallavoApp";
            Registry.SetValue(registeredPath, "Path", value);
            Registry.SetValue(registeredPath, "AppName", AppDomain.CurrentDomain.FriendlyName);
        }

        /// <summary>
        /// 递归查找父容器
        /// </summary>
        public static List<T> FindVisualParent<T>(DependencyObject obj) where T : DependencyObject
        {
            try
            {
                List<T> foundObjects = new List<T>();
                var parent = VisualTreeHelper.GetParent(obj);
                if (parent != null && parent is T)
                {
                    foundObjects.Add((T)parent);
                    List<T> foundList = FindVisualParent<T>(parent);
                    if (foundList != null)
                    {
                        foundObjects.AddRange(foundList);
                    }
                }
                else if (parent != null)
                {
                    List<T> foundList = FindVisualParent<T>(parent);
                    if (foundList != null)
                    {
                        foundObjects.AddRange(foundList);
                    }
                }

                return foundObjects;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 开始升级
        /// </summary>
        public static void StartUpdater()
        {
            try
            {
                // If an updater is already running, its window is brought to the front instead of
                // starting a second one. This process keeps running in that case.
                var process = GetRunningProcess(updaterProcessName);
                if (process != null)
                {
                    SetForegroundWindow(process.MainWindowHandle);
                    return;
                }
                if (!File.Exists(updaterProcessPath))
                    return;
                Process p = new Process();
                //设置要启动的应用程序
                ProcessStartInfo processStartInfo = new ProcessStartInfo
                {
                    FileName = updaterProcessPath, //此处为运行程序需要被管理员身份提权，不设置此属性会直接退出，不再执行，暂不清楚原因

                    UseShellExecute = true, //需要被提升权限为管理员身份运行，此处为true
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    CreateNoWindow = false
                };
                p.StartInfo = processStartInfo;
                // The process exits right after starting the updater. This lets the updater
                // replace this program's files while it is not running.
                p.Start();
                System.Windows.Application.Current.Shutdown();
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                MessageBox.Show("启动进程时发生错误：" + ex.Message);
            }
        }

        public static Process GetRunningProcess(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);

            if (processes.Length > 0)
            {
                return processes[0];
            }
            return null;
        }

        /// <summary>
        /// 递归查找父容器的路径
        /// </summary>
        public static string FindPath(DependencyObject obj)
        {

            try
            {
                string path = "";
                if (FindVisualParent<MainView>(obj).FirstOrDefault() != null)
                {
                    MainView mainWindow = FindVisualParent<MainView>(obj).FirstOrDefault();
                    Layout.Page selectPage = (mainWindow.DataContext as MainViewModel).SelectedPage;
                    if (selectPage != null)
                    {
                        path = selectPage.Name == "" ? selectPage.Target : selectPage.Name;
                    }
                }
                else if (FindVisualParent<Window>(obj).FirstOrDefault() != null)
                {
                    Window window = FindVisualParent<Window>(obj).FirstOrDefault();
                    path = window.ToString();
                }
                else if (FindVisualParent<ContentControl>(obj).FirstOrDefault() != null)
                {
                    ContentControl contentControl = FindVisualParent<ContentControl>(obj).FirstOrDefault();
                    path = contentControl.ToString();
                }

                string aliasName = "";
                var contentViewParents = FindVisualParent<ContentView>(obj);
                var contentView = contentViewParents.FirstOrDefault();
                bool isFinished = false;
                if (contentView != null)
                {
                    ContentViewModel contentViewModel = contentView.DataContext as ContentViewModel;
                    if (contentViewModel.SideMenu != null)
                    {
                        aliasName = contentViewModel.SideMenu.SelectedMenuItem.Path;
                        isFinished = true;
                    }
                }
                // With no side menu in a ContentView, the page or window location found above
                // becomes the logged path.
                if (!isFinished)
                {
                    aliasName = path;//如果下次要改为上一个父容器就在此处把aliasName变成path，aliasName作为数据库中的存储的路径字段

                }
                return aliasName;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }


        /// <summary>
        /// 获取版图版本号
        /// </summary>
        /// <param name="inputString"></param>
        /// <param name="outVersion"></param>
        /// <returns></returns>
        public static bool GetVersion(string inputString, out Version outVersion)
        {
            outVersion = new Version(1, 0, 0, 0); // 初始化默认版本号

            // 使用正则表达式匹配版本号
            string pattern = @"(\d+)\.(\d+)\.(\d+)\.(\d+)";

            Match match = Regex.Match(inputString, pattern);
            if (match.Success)
            {
                // int.Parse throws OverflowException when a part is longer than Int32 allows, for
                // example "99999999999.0.0.0". A file name like that ends the update check with an
                // exception.
                int major = int.Parse(match.Groups[1].Value);
                int minor = int.Parse(match.Groups[2].Value);
                int build = int.Parse(match.Groups[3].Value);
                int revision = int.Parse(match.Groups[4].Value);

                outVersion = new Version(major, minor, build, revision);
                return true;
            }
            return false; // 如果没有匹配到版本号，返回false
        }

        /// <summary>
        /// 递归查找表格的路径和值
        /// </summary>
        public string FindDataGridRowPath(DependencyObject con)
        {
            try
            {
                // SelectDataGridRow starts as a new, unattached row, which is never visible. So
                // nothing is appended until a real row has been pressed.
                if (SelectDataGridRow.IsVisible)
                {
                    Window window = FindVisualParent<System.Windows.Window>(con)?.FirstOrDefault();
                    Window rowWindow = FindVisualParent<System.Windows.Window>(SelectDataGridRow)?.FirstOrDefault();
                    if (window == null || rowWindow == null) { return ""; }
                    DataGrid dataGrid = FindVisualParent<DataGrid>(con).FirstOrDefault();//引用表格容器:父级容器，只有选中父级容器的表格才显示日志
                    DataGrid rowDataGrid = FindVisualParent<DataGrid>(SelectDataGridRow).FirstOrDefault();//表格是选中行的表格容器
                    if (window != null && rowWindow != null && rowWindow.Equals(window)//接近选中表格的对象与选中行所在表格是同一个容器
                        && dataGrid != null && rowDataGrid != null && dataGrid.Equals(rowDataGrid))//如果表格对象是统一引用的一个对象,是单独构造的也无法验证
                    {
                        //验证选中行这个选中对象是否还存活，而且是否选中
                        if (SelectDataGridRow.IsSelected && SelectDataGridRow.IsVisible)
                        {
                            return " > " + SelectedName;
                        }

                        // The row's grid is the same, but the row is no longer selected. A fixed
                        // "unselected" text is logged instead of a stale name.
                        return " > " + LangGet.GetMessage("BootstrapperUnSelect");
                    }
                }
                if (SelectListBoxItem.IsVisible)
                {
                    System.Windows.Window window = FindVisualParent<System.Windows.Window>(con).FirstOrDefault();//引用表格容器:父级容器，只有选中父级容器的表格才显示日志
                    System.Windows.Window itemWindow = FindVisualParent<System.Windows.Window>(SelectListBoxItem).FirstOrDefault();
                    System.Windows.Controls.ListBox listBox = FindVisualParent<System.Windows.Controls.ListBox>(con).FirstOrDefault();//引用表格容器:父级容器，只有选中父级容器的表格才显示日志
                    System.Windows.Controls.ListBox itemListBox = FindVisualParent<System.Windows.Controls.ListBox>(SelectListBoxItem).FirstOrDefault();//表格是选中行的表格容器
                    if (window != null && itemWindow != null && itemWindow.Equals(window)//接近选中表格的对象与选中行所在表格是同一个容器
                        && listBox != null && itemListBox != null && listBox.Equals(itemListBox))//如果表格对象是统一引用的一个对象,是单独构造的也无法验证
                    {
                        return " > " + SelectedName;
                    }
                }

                if (con is System.Windows.Controls.Button)
                {
                    System.Windows.Controls.Button button = (System.Windows.Controls.Button)con;
                    if (button.Name == "ioClick")
                    {
                        if (button.DataContext == null)
                        {
                            return "";
                        }
                        Type type = button.DataContext.GetType();
                        if (type == null)
                        {
                            return "";
                        }
                        PropertyInfo prop = type.GetProperty("IOParam");
                        if (prop == null)
                        {
                            return "";
                        }
                        object val = prop.GetValue(button.DataContext);
                        if (val == null)
                        {
                            return "";
                        }
                        Type valueType = val.GetType();
                        // Reflection is used because IOParam's type is only known at run time. A
                        // missing IOName property throws here and ends up in the catch below.
                        var tipName = valueType.GetProperty("IOName").GetValue(val);
                        if (!string.IsNullOrEmpty(tipName?.ToString()))
                        {
                            return " > " + tipName?.ToString();
                        }
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 打印用户操作日志--RadioButton
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogRadioButtonChecked(object sender, RoutedEventArgs e)
        {

            System.Windows.Controls.RadioButton button = sender as System.Windows.Controls.RadioButton;
            // Checked also fires when a binding or code sets IsChecked. Requiring focus limits the
            // log to changes the user made. Container is null until Stylet has built the IoC
            // container, and no user name can be read before that.
            if (!button.IsFocused || Container == null) { return; }

            string path = FindPath(button) + FindDataGridRowPath(button);

            string userName = "";
            if (this.Container != null)
            {
                userName = Container.Get<IUserManager>().CurrentUserName;
            }
            string tagName = button.GetValue(TextBoxAttach.TagNameProperty).ToString();
            string str = "";
            if (!string.IsNullOrEmpty(tagName))
                str = string.Format("RadioButton Checked  TagName: {0}Group Name: {1} Content: {2}\nPath: {5}\nUser: {3}\nTime: {4}", tagName.PadRight(40, ' '), button.GroupName, button.Content, userName, DateTime.Now, path);
            else
                str = string.Format("RadioButton Checked  Name: {0}Group Name: {1} Content: {2}\nPath: {5}\nUser: {3}\nTime: {4}", button.Name.PadRight(40, ' '), button.GroupName, button.Content, userName, DateTime.Now, path);

            str.LogInfoWrite("Interactive");

        }

        /// <summary>
        /// 打印用户操作日志--CheckBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogCheckBoxButtonChecked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox checkBox = sender as System.Windows.Controls.CheckBox;
            // Click can be raised from code, so only focused CheckBoxes are logged.
            if(!checkBox.IsFocused || Container == null) { return; }

            string path = FindPath(checkBox) + FindDataGridRowPath(checkBox);

            string userName = "";
            if (Container != null)
            {
                userName = Container.Get<IUserManager>().CurrentUserName;
            }
            string tagName = checkBox.GetValue(TextBoxAttach.TagNameProperty).ToString();
            string str = "";
            if (!string.IsNullOrEmpty(tagName))
                str = string.Format("CheckBox Checked  TagName: {0} Content: {1}\nIsCkecked: {5}\nPath: {4}\nUser: {2}\nTime: {3}", tagName.PadRight(40, ' '), checkBox.Content, userName, DateTime.Now, path, checkBox.IsChecked);
            else
                str = string.Format("CheckBox Checked  Name: {0} Content: {1}\nIsCkecked: {5}\nPath: {4}\nUser: {2}\nTime: {3}", checkBox.Name.PadRight(40, ' '), checkBox.Content, userName, DateTime.Now, path, checkBox.IsChecked);

            str.LogInfoWrite("Interactive");

        }

        /// <summary>
        /// 打印用户操作日志--IntNumberBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogIntNumberChanged(object sender, RoutedEventArgs e)
        {
            ZallavoControl.Controls.IntNumberBox intNumberBox = sender as ZallavoControl.Controls.IntNumberBox;
            // LostFocus fires on every exit from the box. It is logged only when OldValue differs
            // from Value, so tabbing through a box writes nothing.
            if (Container == null || intNumberBox.OldValue == intNumberBox.Value) { return; }

            string name = intNumberBox.Name;
            string userName = "";
            if (Container != null)
            {
                userName = Container.Get<IUserManager>().CurrentUserName;
            }
            string path = FindPath(intNumberBox) + FindDataGridRowPath(intNumberBox);

            string str = "";
            var tagName = intNumberBox.GetValue(TextBoxAttach.TagNameProperty).ToString();
            if (!string.IsNullOrEmpty(tagName))
            {
                str = string.Format("IntNumber Changed  TagName: {0} OldValue: {1} NewValue: {2}\nPath: {5}\nUser: {3}\nTime: {4}",
                 tagName.PadRight(40, ' '), intNumberBox.OldValue, intNumberBox.Value, userName, DateTime.Now, path);
            }
            else
            {
                str = string.Format("IntNumber Changed  Name: {0} OldValue: {1} NewValue: {2}\nPath: {5}\nUser: {3}\nTime: {4}",
                name.PadRight(40, ' '), intNumberBox.OldValue, intNumberBox.Value, userName, DateTime.Now, path);
            }
            // After a logged edit, the grid-cell state is cleared so a later input is not taken as
            // a cell edit. IsDataGridCellsPanelSelected marks input that comes right after a cell
            // was selected.
            DataGridColumnTagName = "";
            IsDataGridCellsPanelSelected = false; //表格选中一次后再输入判断是否为编辑输入的唯一标识
            str.LogInfoWrite("Interactive");

        }


        /// <summary>
        /// 把用户操作的日志打印到txt中--TextBox单机即触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogTextChangedBefore(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // TextBoxes inside NumericKeypad, NumberBox and IntNumberBox templates are skipped.
            // Those controls are logged through their own LostFocus handlers with old and new
            // values.
            if (textBox.TemplatedParent is ZallavoControl.Controls.NumericKeypad
                || textBox.TemplatedParent is ZallavoControl.Controls.NumberBox
                || textBox.TemplatedParent is ZallavoControl.Controls.IntNumberBox)
            {
                return;
            }
            if (Container == null) { return; }
            // The text on focus is stored as the old value for the next LostFocus log. There is
            // one shared field, so the value always belongs to the most recently focused TextBox.
            oldText = textBox.Text;
        }

        /// <summary>
        /// 把用户操作的日志打印到txt中--TextBox失去焦点时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogTextLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox.TemplatedParent is ZallavoControl.Controls.NumericKeypad
                || textBox.TemplatedParent is ZallavoControl.Controls.NumberBox
                || textBox.TemplatedParent is ZallavoControl.Controls.IntNumberBox)
            {
                return;
            }
            if (Container == null) { return; }
            string name = textBox.Name;
            string text = textBox.Text;
            string userName = "";
            if (Container != null)
            {
                userName = Container.Get<IUserManager>().CurrentUserName;
            }
            string path = FindPath(textBox) + FindDataGridRowPath(textBox);

            string str = "";
            var tagName = textBox.GetValue(TextBoxAttach.TagNameProperty).ToString();
            if (!string.IsNullOrEmpty(tagName))
            {
                // Every TextBox focus loss is logged, even when the text did not change.
                str = string.Format("Text Changed  TagName: {0} OldValue: {5} NewValue: {1}\nPath: {4}\nUser: {2}\nTime: {3}", tagName.PadRight(40, ' '), text, userName, DateTime.Now, path, oldText);
            }
            else
            {
                str = string.Format("Text Changed  Name: {0} OldValue: {5} NewValue: {1}\nPath: {4}\nUser: {2}\nTime: {3}", name.PadRight(40, ' '), text, userName, DateTime.Now, path, oldText);
            }
            DataGridColumnTagName = "";
            IsDataGridCellsPanelSelected = false; //表格选中一次后再输入判断是否为编辑输入的唯一标识
            str.LogInfoWrite("Interactive");
        }

        /// <summary>
        /// 把用户操作的日志打印到txt中--Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as System.Windows.Controls.Button;
            // Buttons inside the keypad and number-box templates are skipped, so each keypad press
            // does not write its own entry.
            if (button.TemplatedParent is ZallavoControl.Controls.NumericKeypad
                || button.TemplatedParent is ZallavoControl.Controls.NumberBox
                || button.TemplatedParent is ZallavoControl.Controls.IntNumberBox)
            {
                return;
            }

            if (Container == null) { return; }

            string path = FindPath(button) + FindDataGridRowPath(button);

            string userName = "";
            if (Container != null)
            {
                userName = Container.Get<IUserManager>().CurrentUserName;
            }
            string tagName = button.GetValue(TextBoxAttach.TagNameProperty).ToString();
            string str = "";
            if (!string.IsNullOrEmpty(tagName))
                str = string.Format("Button Click  TagName: {0}Content: {1}\nPath: {4}\nUser: {2}\nTime: {3}", tagName.PadRight(40, ' '), button.Content, userName, DateTime.Now, path);
            else
                str = string.Format("Button Click  Name: {0}Content: {1}\nPath: {4}\nUser: {2}\nTime: {3}", button.Name.PadRight(40, ' '), button.Content, userName, DateTime.Now, path);
            str.LogInfoWrite("Interactive");

        }

        /// <summary>
        /// 把用户操作的日志打印到txt中--ToggleButton
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleButtonChecked(object sender, RoutedEventArgs e)
        {
            // The handler is registered for ToggleButton, and the check also covers its
            // subclasses. RadioButton and CheckBox have their own handlers, and ComboBox toggles
            // are not logged here, so each click is logged once.
            if (sender is System.Windows.Controls.ComboBox || sender is System.Windows.Controls.RadioButton || sender is System.Windows.Controls.CheckBox)
            {
                return;
            }
            if (Container == null) { return; }

            System.Windows.Controls.Primitives.ToggleButton button = sender as System.Windows.Controls.Primitives.ToggleButton;
            string path = FindPath(button) + FindDataGridRowPath(button);

            string userName = "";
            if (Container != null)
            {
                userName = Container.Get<IUserManager>().CurrentUserName;
            }
            string tagName = button.GetValue(TextBoxAttach.TagNameProperty).ToString();
            string str = "";
            if (!string.IsNullOrEmpty(tagName))
                str = string.Format("ToggleButton Click  TagName: {0}Content: {1}\nIsChecked: {2}\nPath: {5}\nUser: {3}\nTime: {4}", tagName.PadRight(40, ' '), button.Content, button.IsChecked, userName, DateTime.Now, path);
            else
                str = string.Format("ToggleButton Click  Name: {0}Content: {1}\nIsChecked: {2}\nPath: {5}\nUser: {3}\nTime: {4}", button.Name.PadRight(40, ' '), button.Content, button.IsChecked, userName, DateTime.Now, path);

            str.LogInfoWrite("Interactive");

        }

        /// <summary>
        /// 把用户操作的日志打印到txt中--TabControl
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControlChecked(object sender, RoutedEventArgs e)
        {
            TabControl tabControl = sender as TabControl;
            var s = e as SelectionChangedEventArgs;
            if (s.AddedItems == null || s.AddedItems.Count == 0) return;
            // The first selection when a TabControl loads has nothing removed and is not logged.
            // Changes made while the mouse is outside the control are also not logged, because
            // they were not caused by the user's click.
            if (s.RemovedItems.Count == 0 || !tabControl.IsMouseOver || s.AddedItems[0] is ComboBox)//初始化选中时将index赋0会被捕获，所以如果前一个选中为null不写入日志
            {
                return;
            }
            if (Container == null) { return; }

            string path = FindPath(tabControl);

            string userName = "";
            if (Container != null)
            {
                userName = Container.Get<IUserManager>().CurrentUserName;
            }

            string removedType = "";
            string addType = "";
            if (e != null)
            {
                Type t = s.RemovedItems[0].GetType();
                // The tab header text is read through reflection from the removed item's type.
                // Items without a Header property are not logged.
                PropertyInfo nameProperty = t.GetProperty("Header");
                if (nameProperty != null)
                {
                    removedType = t.GetProperty("Header").GetValue(s.RemovedItems[0])?.ToString();
                    addType = t.GetProperty("Header").GetValue(s.AddedItems[0])?.ToString();
                }
                else
                {
                    return;
                }
            }
            var tagName = tabControl.GetValue(TextBoxAttach.TagNameProperty).ToString();
            string str = "";
            if (!string.IsNullOrEmpty(tagName))
            {
                str = string.Format("TabControl Selected Changed  TagName: {0}\nPath: {3}\nUser: {1}\nTime: {2}",
                         tagName.PadRight(40, ' '), userName, DateTime.Now, path);
            }
            else
            {
                // With no TagName, the name shown is the newly selected tab's header, not the
                // control's Name.
                str = string.Format("TabControl Selected Changed  Name: {0}\nPath: {3}\nUser: {1}\nTime: {2}",
                     addType.PadRight(40, ' '), userName, DateTime.Now, path);
            }
            str.LogInfoWrite("Interactive");

        }

        /// <summary>
        /// 把用户操作的日志打印到txt中--ComboBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxSelectionChanged(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.ComboBox comboBox = sender as System.Windows.Controls.ComboBox;
            var s = e as SelectionChangedEventArgs;
            // Selection changes while the mouse is not over the ComboBox are treated as changes
            // from code or bindings, and are not logged.
            if (comboBox.TemplatedParent is ZallavoControl.Controls.NumericKeypad
                || comboBox.TemplatedParent is ZallavoControl.Controls.NumberBox
                || comboBox.TemplatedParent is ZallavoControl.Controls.IntNumberBox
                || !comboBox.IsMouseOver)
            {
                return;
            }

            if (Container == null) { return; }
            string removedType = "";
            string addType = "";
            if (s != null)
            {
                if (s.RemovedItems.Count > 0)
                {
                    //如果是添加的数据
                    ComboBoxItem comboBoxItem = s.RemovedItems[0] as ComboBoxItem;
                    if (comboBoxItem != null)
                    {
                        removedType = comboBoxItem.Content.ToString();
                    }
                    else
                    {
                        // For a KeyValuePair<int, string> item the logged text is the Value. Any
                        // other item falls back to ToString.
                        switch (s.RemovedItems[0])
                        {
                            case KeyValuePair<int, string> itemData:
                                removedType = itemData.Value;
                                break;
                            default:
                                removedType = s.RemovedItems[0].ToString();
                                break;
                        }

                    }
                }
                if (s.AddedItems.Count > 0)
                {
                    //如果是添加的数据
                    ComboBoxItem comboBoxItem = s.AddedItems[0] as ComboBoxItem;
                    if (comboBoxItem != null)
                    {
                        addType = comboBoxItem.Content.ToString();
                    }
                    else
                    {
                        switch (s.AddedItems[0])
                        {
                            case KeyValuePair<int, string> itemData:
                                addType = itemData.Value;
                                break;
                            default:
                                addType = s.AddedItems[0].ToString();
                                break;
                        }

                    }
                }
            }
            string path = FindPath(comboBox) + FindDataGridRowPath(comboBox);

            string userName = "";
            if (Container != null)
            {
                userName = Container.Get<IUserManager>().CurrentUserName;
            }
            string tagName = comboBox.GetValue(TextBoxAttach.TagNameProperty).ToString();
            string str = "";
            if (!string.IsNullOrEmpty(tagName))
            {
                str = string.Format("ComboBox Selected Changed  TagName: {0} OldValue: {1} NewValue: {2}\nPath: {5}\nUser: {3}\nTime: {4}",
                                    tagName.PadRight(40, ' '), removedType, addType, userName, DateTime.Now, path);
            }
            else
            {
                str = string.Format("ComboBox Selected Changed  Name: {0} OldValue: {1} NewValue: {2}\nPath: {5}\nUser: {3}\nTime: {4}",
                                    comboBox.Name.PadRight(40, ' '), removedType, addType, userName, DateTime.Now, path);
            }
            DataGridColumnTagName = "";
            IsDataGridCellsPanelSelected = false; //表格选中一次后再输入判断是否为编辑输入的唯一标识
            str.LogInfoWrite("Interactive");

        }

        public DataGridCellsPanel SelectedDataGridCellsPanel { get; set; }
        public string SelectedName { get; set; }
        public string DataGridColumnTagName { get; set; }
        /// <summary>
        /// Stores the first cell of a row panel as the selected name and marks that a cell was
        /// selected. No registration of this handler is made in OnStart.
        /// </summary>
        private void DataGridCellsPanelChecked(object sender, RoutedEventArgs e)
        {
            SelectedDataGridCellsPanel = sender as DataGridCellsPanel;
            if (SelectedDataGridCellsPanel?.Children?[0] == null) return;
            UIElement firstCell = SelectedDataGridCellsPanel.Children[0];
            if (firstCell == null) return;
            DataGridColumnTagName = (firstCell as DataGridCell).Column.GetValue(TextBoxAttach.TagNameProperty).ToString();
            SelectedName = firstCell.ToString();
            IsDataGridCellsPanelSelected = true;
        }
        /// <summary>
        /// After a mouse-up in a grid, SelectedName records the current row index and column. It
        /// uses the column header when the column has no TagName, for example "DataGrid RowIndex：3/
        /// ColumnHeader: Speed". Otherwise it uses the TagName and row. A click outside any cell
        /// leaves CurrentCell.Column null and changes nothing.
        /// </summary>
        private void DataGridMouseUp(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.DataGrid dataGrid = sender as System.Windows.Controls.DataGrid;
            System.Windows.Controls.DataGridCellInfo cellInfo = dataGrid.CurrentCell;
            if (cellInfo.Column == null) { return; }
            DataGridColumnTagName = cellInfo.Column.GetValue(TextBoxAttach.TagNameProperty).ToString();
            IsDataGridCellsPanelSelected = true;

            if (SelectDataGridRow != null)
            {
                if (string.IsNullOrEmpty(DataGridColumnTagName) && dataGrid.CurrentCell.Column.Header != null)
                    SelectedName = "DataGrid RowIndex：" + SelectDataGridRow.GetIndex().ToString() + "/ ColumnHeader: " + dataGrid.CurrentCell.Column.Header.ToString();
                else
                    SelectedName = "\nDataGridColumnTagName：" + DataGridColumnTagName + "\nRowIndex：" + SelectDataGridRow.GetIndex().ToString();
            }
            DataGridColumnTagName = "";
        }
        /// <summary>
        /// Remembers the clicked list item and its index, for example "ListBox RowIndex：2". An item
        /// not produced by the ListBox's generator returns -1 and is ignored.
        /// </summary>
        private void ListBoxItemMouseUp(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.ListBoxItem listBoxItem = sender as System.Windows.Controls.ListBoxItem;
            System.Windows.Controls.ListBox listBox = FindVisualParent<System.Windows.Controls.ListBox>(listBoxItem).FirstOrDefault();
            if (listBox == null || listBoxItem == null) { return; }
            int index = listBox.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (index == -1) return;
            SelectListBoxItem = listBoxItem;
            DataGridColumnTagName = listBox.GetValue(TextBoxAttach.TagNameProperty).ToString();
            if (string.IsNullOrEmpty(DataGridColumnTagName))
                SelectedName = "ListBox RowIndex：" + index.ToString();
            else
                SelectedName = "\nListBoxTagName：" + DataGridColumnTagName + "\nListBox RowIndex：" + index.ToString();

            DataGridColumnTagName = "";
        }
        /// <summary>
        /// Stores the last row pressed or selected. Selected is registered too because keyboard or
        /// code selection raises no mouse event.
        /// </summary>
        private void DataGridRowMouseDown(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            SelectDataGridRow = sender as DataGridRow;
        }


        /// <summary>
        /// 配置IOC容器
        /// </summary>
        /// <param name="builder"></param>
        protected override void ConfigureIoC(IStyletIoCBuilder builder)
        {
            builder.Assemblies.Add(Assembly.GetExecutingAssembly());
            builder.Assemblies.Add(Assembly.GetEntryAssembly());
            #region 加载用户第三方DLL
            // DefaultConfig is resolved against the current directory, not the exe folder. Each
            // line is a path to an extra assembly. Lines that are not existing .dll files are
            // skipped, and a load failure only shows a message.
            if (File.Exists("DefaultConfig"))
            {
                using (FileStream fs = new FileStream("DefaultConfig", FileMode.Open))
                {
                    using (TextReader tr = new StreamReader(fs, Encoding.UTF8))
                    {
                        while (true)
                        {
                            string assemblyPath = tr.ReadLine();

                            if (assemblyPath == null)
                            {
                                break;
                            }
                            if (File.Exists(assemblyPath) && System.IO.Path.GetExtension(assemblyPath).Equals(".dll", StringComparison.OrdinalIgnoreCase))
                            {
                                try
                                {
                                    Assembly assembly = Assembly.LoadFrom(assemblyPath);
                                    builder.Assemblies.Add(assembly);
                                }
                                catch (Exception e)
                                {
                                    MessageBox.Show(e.Message);
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            #region 加载插件

            if (Directory.Exists(pluginPath))
            {
                List<PluginModel> plugins = null;
                if (File.Exists(pluginXmlPath))
                {
                    // Each entry's Name is used as the dll path. Its IsEnable and IsVisibility
                    // override the defaults of true for the plugin with the same Key.
                    plugins = XmlHelper.Deserialize<List<PluginModel>>(pluginXmlPath, false);
                }
                if (plugins != null)
                {
                    foreach (PluginModel item in plugins)
                    {
                        if (File.Exists(item.Name) && System.IO.Path.GetExtension(item.Name).Equals(".dll", StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                Assembly assembly = Assembly.LoadFrom(item.Name);
                                builder.Assemblies.Add(assembly);

                                Type[] types = assembly.GetTypes();
                                foreach (Type type in types)
                                {
                                    MivaLia.Interfaces.Plugin attribute = type.GetCustomAttribute<MivaLia.Interfaces.Plugin>();
                                    if (attribute != null)
                                    {
                                        PluginModel pluginModel = new PluginModel();
                                        // A plugin type needs a public parameterless constructor
                                        // and must implement IPlugin. Otherwise the rest of that
                                        // dll's types are skipped through the catch.
                                        pluginModel.Plugin = (IPlugin)Activator.CreateInstance(type);
                                        pluginModel.Key = attribute.Key;
                                        pluginModel.Name = attribute.Name;
                                        pluginModel.Version = attribute.Version;
                                        pluginModel.Author = attribute.Author;
                                        pluginModel.IsVisibility = true;
                                        pluginModel.IsEnable = true;

                                        if (plugins != null)
                                        {
                                            PluginModel result = plugins.FirstOrDefault(p => p.Key == pluginModel.Key);
                                            if (result != null)
                                            {
                                                pluginModel.Plugin.IsEnable = pluginModel.IsEnable = result.IsEnable;
                                                pluginModel.Plugin.IsVisibility = pluginModel.IsVisibility = result.IsVisibility;
                                            }
                                        }

                                        Global.Plugins.Add(pluginModel);
                                    }

                                }
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show(e.Message);
                                continue;
                            }
                        }
                    }
                }

            }
            #endregion

            //如果用户的DLL中有重复的定义，还是需要应用程序将其过滤
            builder.Assemblies = builder.Assemblies.Distinct().ToList();

            // Every type in every loaded assembly is scanned. StyletIoCModule subclasses are added
            // as modules. Types with ExportAttribute and a ContractType are bound to that
            // contract. Types with only SingletonAttribute are bound to themselves. A type that
            // fails to load stops that assembly's scan with a message and a log entry.
            foreach (Assembly assembly in builder.Assemblies)
            {
                try
                {
                    Type[] types = assembly.GetTypes();
                    foreach (Type type in types)
                    {
                        if (type.IsSubclassOf(typeof(StyletIoCModule)))
                        {
                            StyletIoCModule module = Activator.CreateInstance(type) as StyletIoCModule;
                            builder.AddModule(module);
                            continue;
                        }

                        bool isSingleton = type.GetCustomAttribute<SingletonAttribute>() != null;
                        ExportAttribute exportAttribute = type.GetCustomAttribute<ExportAttribute>();

                        if (exportAttribute != null)
                        {
                            Type interfaceType = exportAttribute.ContractType;
                            if (interfaceType != null)
                            {
                                var bindingResult = builder.Bind(interfaceType).To(type);
                                if (isSingleton)
                                {
                                    bindingResult.InSingletonScope();
                                }
                            }
                        }
                        else if (isSingleton)
                        {
                            builder.Bind(type).ToSelf().InSingletonScope();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(String.Format(LangGet.GetMessage("BootStrapperLoading") + "{0}" + LangGet.GetMessage("BootStrapperError"), assembly.FullName));
                    string.Format(LangGet.GetMessage("BootStrapperLoading") + "{0}" + LangGet.GetMessage("BootStrapperError") + "\r\n{1}", assembly.FullName, ex.Message).LogErrorWrite("MivaLia");
                    ex.LogErrorWrite("MivaLia", ex.Source, "", ex.Message);
                }
            }
            builder.Bind<IRouter>().And<Common.Router>().To<Common.Router>().InSingletonScope();
            //为了防止意外没有绑定的类型使用了添加上该类型都可以使用的一个视图模型
            builder.Bind<IPage>().And<IView>().And<FakeViewModel>().To<FakeViewModel>().AsWeakBinding();
            builder.Bind<IPage>().ToAllImplementations().InSingletonScope();
            builder.Bind<IButton>().ToAllImplementations().InSingletonScope();
            builder.Bind<IView>().ToAllImplementations();

            builder.Bind<IProjectManager>().And<Common.ProjectManager>().To<Common.ProjectManager>().InSingletonScope();
            builder.Bind<CommonInfo>().ToSelf().InSingletonScope();
            builder.Bind<MwModule>().ToAllImplementations().InSingletonScope();
            builder.Bind<ITask>().To<Common.TaskService>().InSingletonScope();

            builder.Bind(typeof(IModuleSetting<>)).ToAllImplementations().InSingletonScope();
            // Kept so the modules can scan the same assemblies in PrepareForInit.
            assemblies = builder.Assemblies;
            

        }

        /// <summary>
        /// 程序初始化时完成
        /// </summary>
        protected override void OnLaunch()
        {
            try
            {

                // A missing or unreadable SystemConfig.bin falls back to defaults, so startup
                // continues.
                SystemConfig systemConfig = SerializerHelper.BinaryDeserialize<SystemConfig>(System.IO.Path.Combine(ProjectManager.baseConfigPath, "Configuration\\SystemConfig.bin"));
                
                if (systemConfig == null)
                {
                    systemConfig = new SystemConfig();
                }
                var commonInfo = Container.Get<CommonInfo>();
                commonInfo.SystemConfig = systemConfig;


                ProjectManager projectManager = IoC.Get<ProjectManager>();
                projectManager.ApplySystemConfig(null, systemConfig);
                //使用框架时请尽量在这里做初始化的事情，但该类中尽量减少对用户模块的引用，否则当用户模块发生错误时，启动窗口也无法正常显示
                IEnumerable<MwModule> moduleList = Container.GetAll<MwModule>();
                IProjectManager _projectManager = Container.Get<IProjectManager>();
                // Every module is prepared before the subclass hook runs. An exception here is
                // logged and skips the rest of the preparation, but the app keeps running.
                foreach (MwModule module in moduleList)
                {
                    module.PrepareForInit(_projectManager, assemblies);
                }

                PrepareForInit(_projectManager);
            }
            catch (Exception e)
            {
                e.LogErrorWrite("MivaLia", e.Source, "", e.Message);
            }
            CheckLicense();
        }

        /// <summary>
        /// 模块装载完成会立即被调用
        /// </summary>
        /// <param name="projectManager"></param>
        protected virtual void PrepareForInit(IProjectManager projectManager)
        {

        }


        /// <summary>
        /// 在程序退出后调用
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {

                compositionContainer?.Dispose();//释放模块资源
                // Always runs on exit, after any MEF container is disposed, so other users can log
                // on again. Only registration errors are caught here.
                Container.Get<ProjectManager>().ResumeWinLogon();//恢复其他用户登录	


            }
            catch (StyletIoCRegistrationException ex)
            {
                ex.LogErrorWrite("MivaLia", ex.Source, "", ex.Message);
            }
        }

        /// <summary>
        /// 未处理的异常
        /// </summary>
        /// <param name="e"></param>
        protected override void OnUnhandledException(System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (e != null && e.Exception != null)
            {
                e.Exception.LogErrorWrite("MivaLia", e.Exception.Source, "", e.Exception.Message);
            }
            // The exception is marked handled so the default crash dialog does not show. The app
            // is then shut down on purpose, so no error is ever recovered from.
            e.Handled = true;
            Application.Shutdown();
        }
    }
}
