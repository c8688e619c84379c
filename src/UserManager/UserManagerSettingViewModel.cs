/*
 * Backs the user-manager settings screen with one bindable property per editable setting, kept
 * separate from Config until applied. LoadConfig and the view's Loaded handler copy Config into
 * these properties. ApplyConfig and SaveAndApplyConfig copy them back, hand Config to the
 * singleton UserManager and reload it, then start or stop the idle-time helper. Only
 * SaveAndApplyConfig also writes Config to ConfigPath, so an apply alone leaves the file
 * unchanged.
 */
using MivaLia.Core.Base;
using MivaLia.Core.Interfaces;
using MivaLia.Core.Tools;
using ZallavoControl.Language;
using Stylet;
using StyletIoC;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MivaLia.UserManager
{
    /// <summary>
    /// This key matches the one on the module's SettingVM property, which is how that property
    /// receives this view model.
    /// </summary>
    [Inject("UserManagerSetting")]
    public class UserManagerSettingViewModel : ModuleSettingBase<UserManagerConfig>
    {
        private IUserManager userManager;
        public override string ConfigFileName => "UserManagerSetting";

        private BindableCollection<KeyValuePair<int, string>> rolesCollection;
        public BindableCollection<KeyValuePair<int, string>> RolesCollection
        {
            get { return rolesCollection; }
            set
            {
                if (Equals(rolesCollection, value)) return;
                rolesCollection = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts true and is recomputed from the current user's role level each time the view
        /// loads.
        /// </summary>
        private bool isAdmin = true;
        public bool IsAdmin
        {
            get
            {
                return isAdmin;
            }
            set
            {
                if (isAdmin == value) return;
                isAdmin = value;
                OnPropertyChanged();
            }
        }
        #region 公开变量
        private bool isVisitorEnabled = false;
        /// <summary>
        /// 游客account开启
        /// </summary>
        public bool IsVisitorEnabled
        {
            get
            {
                return isVisitorEnabled;
            }
            set
            {
                if (isVisitorEnabled == value) return;
                isVisitorEnabled = value;
                OnPropertyChanged();
            }
        }

        //游客EXIT time
        private int autoLogoutCount = 10;
        /// <summary>
        /// Copied into both Config and IdleTimeHelper on apply; no range check is made here, so any
        /// int the view supplies is passed on.
        /// </summary>
        public int AutoLogoutCount
        {
            get
            {
                return autoLogoutCount;
            }
            set
            {
                if (autoLogoutCount == value) return;
                autoLogoutCount = value;
                OnPropertyChanged();
            }
        }

        private bool isAdminEnabled = true;
        public bool IsAdminEnabled
        {
            get
            {
                return isAdminEnabled;
            }
            set
            {
                if (isAdminEnabled == value) return;
                isAdminEnabled = value;
                OnPropertyChanged();
            }
        }

        private bool isLoginKeypadEnabled = false;
        /// <summary>
        /// 启用键盘
        /// </summary>
        public bool IsLoginKeypadEnabled
        {
            get
            {
                return isLoginKeypadEnabled;
            }
            set
            {
                if (isLoginKeypadEnabled == value) return;
                isLoginKeypadEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The false start value is replaced by Config's value as soon as InitializeParameter runs.
        /// </summary>
        private bool isEnabledKeypad = false;
        /// <summary>
        /// 启用平台键盘
        /// </summary>
        public bool IsEnabledKeypad
        {
            get
            {
                return isEnabledKeypad;
            }
            set
            {
                if (isEnabledKeypad == value) return;
                isEnabledKeypad = value;
                OnPropertyChanged();
            }
        }

        private bool isEnabledMessageBox = true;
        /// <summary>
        /// 启用输入提示框
        /// </summary>
        public bool IsEnabledMessageBox
        {
            get
            {
                return isEnabledMessageBox;
            }
            set
            {
                if (isEnabledMessageBox == value) return;
                isEnabledMessageBox = value;
                OnPropertyChanged();
            }
        }
        #endregion

        //构造函数
        public UserManagerSettingViewModel(IUserManager userManager)
        {
            DisplayName = LangGet.GetMessage("UserManagerSetting");
            this.userManager = userManager;
            // The role list is read once at construction; roles added later do not appear until a
            // new view model is built.
            RolesCollection = new BindableCollection<KeyValuePair<int, string>>(userManager.GetAllRoleInfos().ToList());

        }

        /// <summary>
        /// Same steps as ApplyConfig, plus persisting Config to disk. AdminRoleId is not copied
        /// from any property, so it is saved with whatever value Config already held.
        /// </summary>
        public void SaveAndApplyConfig()
        {
            var manager = IoC.Get<UserManager>();
            Config.IsVisitorEnabled = IsVisitorEnabled;
            Config.IsAdminEnabled = IsAdminEnabled;
            Config.AutoLogoutCount = AutoLogoutCount;
            Config.IsLoginKeypadEnabled = IsLoginKeypadEnabled;
            Config.IsEnabledKeypad = IsEnabledKeypad;
            Config.IsEnabledMessageBox = IsEnabledMessageBox;

            // The manager gets this same Config object and reloads from it, so the new settings
            // take effect before the file is written.
            manager.config = Config;
            manager.Load();

            // The count is set before Start or Stop, so a restarted helper uses the new value.
            IdleTimeHelper.Instance.Value.AutoLogoutCount = Config.AutoLogoutCount;

            SerializerHelper.BinarySerialize(Config, ConfigPath);
            if (Config.IsVisitorEnabled)
            {
                IdleTimeHelper.Instance.Value.Start();
            }
            else
            {
                IdleTimeHelper.Instance.Value.Stop();
            }
        }
        public void LoadedCommend(object sender, RoutedEventArgs e)
        {
            // CurrentRoleLevel is nullable. The result is true only for a non-null level at or
            // below zero: 0 gives true, 1 gives false, and null gives false.
            IsAdmin = userManager.CurrentRoleLevel <= 0 && userManager.CurrentRoleLevel != null;
            // Reloads the properties from Config, discarding edits that were never applied.
            InitializeParameter();
        }

        public override void LoadConfig()
        {
            // Runs after base.LoadConfig so the properties copy the Config that call leaves
            // behind.
            base.LoadConfig();
            InitializeParameter();
        }

        public override void ApplyConfig()
        {
            var manager = IoC.Get<UserManager>();
            Config.IsVisitorEnabled = IsVisitorEnabled;
            Config.AutoLogoutCount = AutoLogoutCount;
            Config.IsAdminEnabled = IsAdminEnabled;
            Config.IsLoginKeypadEnabled = IsLoginKeypadEnabled;
            Config.IsEnabledKeypad = IsEnabledKeypad;
            Config.IsEnabledMessageBox = IsEnabledMessageBox;

            manager.config = Config;
            manager.Load();

            IdleTimeHelper.Instance.Value.AutoLogoutCount = Config.AutoLogoutCount;
            if (Config.IsVisitorEnabled)
            {
                IdleTimeHelper.Instance.Value.Start();
            }
            else
            {
                IdleTimeHelper.Instance.Value.Stop();
            }
        }
        /// <summary>
        /// Each assignment raises PropertyChanged only when the value differs, so reloading
        /// unchanged settings does not refresh the view.
        /// </summary>
        private void InitializeParameter()
        {
            IsVisitorEnabled = Config.IsVisitorEnabled;
            AutoLogoutCount = Config.AutoLogoutCount;
            IsAdminEnabled = Config.IsAdminEnabled;
            IsLoginKeypadEnabled = Config.IsLoginKeypadEnabled;
            IsEnabledKeypad = Config.IsEnabledKeypad;
            IsEnabledMessageBox = Config.IsEnabledMessageBox;


        }
    }
}
