/*
 * Settings page that mirrors a SystemConfig. LoadConfig reads the config through ProjectManager,
 * keeps it as originConfig and copies its fields into bindable properties. SaveAndApplyConfig
 * builds a new SystemConfig from those properties and passes both the old and the new config to
 * ProjectManager.ApplySystemConfig. Six Disable* key-combination flags feed a three-state
 * DisableAll summary computed by UpdateDisableAll. That computation is skipped while isFromUI is
 * false, so batch assignments do not recompute the summary at every step. ChangeSecurityPassword
 * shows the nested ChangeSecurityPasswordViewModel modally and copies its new password back when
 * the dialog is confirmed.
 */
using ZallavoControl.Language;
using MivaLia.Common;
using MivaLia.Models;
using Stylet;
using StyletIoC;
using System;
using System.Windows;

namespace MivaLia.ViewModels
{
    public class SystemConfigSettingViewModel : Screen
    {
        #region Properties

        bool isTopMost;
        public bool IsTopMost
        {
            get => isTopMost;
            set
            {
                if (isTopMost == value)
                    return;
                isTopMost = value;
                OnPropertyChanged(nameof(IsTopMost));
            }
        }

        /// <summary>
        /// Each Disable* setter stores the value and then asks UpdateDisableAll to refresh the
        /// summary, unless isFromUI has switched that off.
        /// </summary>
        private bool _disableWin = false;
        public bool DisableWin
        {
            get { return _disableWin; }
            set
            {
                if (_disableWin == value)
                    return;
                // Stylet's SetAndNotify assigns the field and raises PropertyChanged; the equality
                // check above already filters out unchanged values.
                SetAndNotify(ref _disableWin, value);
                UpdateDisableAll();
                OnPropertyChanged(nameof(DisableWin));
            }

        }

        private bool _disableAltWithTab = false;
        public bool DisableAltWithTab
        {
            get { return _disableAltWithTab; }
            set
            {
                if (_disableAltWithTab == value)
                    return;
                SetAndNotify(ref _disableAltWithTab, value);
                UpdateDisableAll();
                OnPropertyChanged(nameof(DisableAltWithTab));
            }
        }

        private bool _disableAltWithF4 = false;
        public bool DisableAltWithF4
        {
            get { return _disableAltWithF4; }
            set
            {
                if (_disableAltWithF4 == value)
                    return;
                SetAndNotify(ref _disableAltWithF4, value);
                UpdateDisableAll();
                OnPropertyChanged(nameof(DisableAltWithF4));
            }
        }

        private bool _disableCtrlWithAltDel = false;
        public bool DisableCtrlWithAltDel
        {
            get { return _disableCtrlWithAltDel; }
            set
            {
                if (_disableCtrlWithAltDel == value)
                    return;
                SetAndNotify(ref _disableCtrlWithAltDel, value);
                UpdateDisableAll();
                OnPropertyChanged(nameof(DisableCtrlWithAltDel));
            }
        }

        private bool _disableCtrlWithShiftEsc = false;
        public bool DisableCtrlWithShiftEsc
        {
            get { return _disableCtrlWithShiftEsc; }
            set
            {
                if (_disableCtrlWithShiftEsc == value)
                    return;
                SetAndNotify(ref _disableCtrlWithShiftEsc, value);
                UpdateDisableAll();
                OnPropertyChanged(nameof(DisableCtrlWithShiftEsc));
            }
        }

        private bool _disableCtrlWithCtrlZ;
        public bool DisableCtrlWithCtrlZ
        {
            get { return _disableCtrlWithCtrlZ; }
            set
            {
                if (_disableCtrlWithCtrlZ == value)
                    return;
                SetAndNotify(ref _disableCtrlWithCtrlZ, value);
                UpdateDisableAll();
                OnPropertyChanged(nameof(DisableCtrlWithCtrlZ));
            }
        }


        /// <summary>
        /// Three states: true when all six flags are set, false when none are, and null when they
        /// are mixed. Assigning DisableAll does not change the flags; CheckAll and UncheckAll do
        /// that.
        /// </summary>
        bool? disableAll;
        public bool? DisableAll
        {
            get => disableAll;
            set
            {
                if (disableAll == value)
                    return;
                disableAll = value;
                OnPropertyChanged(nameof(DisableAll));
            }
        }

        /// <summary>
        /// Filled from the loaded config and replaced by ChangeSecurityPassword after a confirmed
        /// dialog.
        /// </summary>
        private string _securityPassword;
        public string SecurityPassword
        {
            get => _securityPassword;
            set
            {
                if (string.Equals(_securityPassword, value, StringComparison.Ordinal))
                    return;
                SetAndNotify(ref _securityPassword, value);
                OnPropertyChanged(nameof(SecurityPassword));
            }
        }

        ChangeSecurityPasswordViewModel changeSecurityPasswordVM;
        public ChangeSecurityPasswordViewModel ChangeSecurityPasswordVM
        {
            get => changeSecurityPasswordVM; 
            set
            {
                if (object.Equals(changeSecurityPasswordVM, value))
                    return;
                changeSecurityPasswordVM = value;
                OnPropertyChanged(nameof(ChangeSecurityPasswordVM));
            }
        }

        ProjectManager projectManager;

        /// <summary>
        /// The config as last loaded, passed to ApplySystemConfig as the previous state;
        /// SaveAndApplyConfig does not replace it.
        /// </summary>
        SystemConfig originConfig;

        /// <summary>
        /// While false, UpdateDisableAll returns at once, so several flags can be assigned without
        /// recomputing DisableAll after each one.
        /// </summary>
        bool isFromUI = true;

        #endregion

        #region Methods

        public SystemConfigSettingViewModel(ProjectManager projectManager,IWindowManager windowManager)
        {
            DisplayName = LangGet.GetMessage("SystemConfigSettingSystemSetting");

            this.projectManager = projectManager;
            this.windowManager = windowManager;
            // Runs before ChangeSecurityPasswordVM is fetched, so the properties already hold the
            // stored values by then.
            LoadConfig();
            // Fetched once and kept, so every call to ChangeSecurityPassword reuses this same
            // instance and its previous entries.
            ChangeSecurityPasswordVM = IoC.Get<ChangeSecurityPasswordViewModel>();
        }

        public void SaveAndApplyConfig()
        {
            var config = GenerateConfig();
            // Receives the load-time config and the freshly generated one together.
            projectManager.ApplySystemConfig(originConfig, config);
        }

        public void LoadConfig()
        {
            var config = projectManager.LoadSystemConfig();
            originConfig = config;

            // Suppresses the per-setter summary updates while the fields are copied; the single
            // call at the end computes DisableAll from the final values.
            isFromUI = false;
            IsTopMost = config.IsTopMost;

            DisableWin = config.DisableWin;

            DisableCtrlWithShiftEsc = config.DisableCtrlWithShiftEsc;

            DisableCtrlWithAltDel = config.DisableCtrlWithAltDel;

            DisableAltWithF4 = config.DisableAltWithF4;

            DisableAltWithTab = config.DisableAltWithTab;


            SecurityPassword = config.SecurityPassword;
            DisableCtrlWithCtrlZ = config.DisableCtrlWithCtrlZ;

            isFromUI = true;
            // For example, a config with only DisableWin set gives DisableAll = null, and one with
            // all six flags set gives true.
            UpdateDisableAll();

        }


        void UpdateDisableAll()
        {
            if (!isFromUI)
                return;

            // Each flag is compared explicitly with true and with false; any mix of the two falls
            // through to null.
            if (DisableWin == true && DisableAltWithTab == true && DisableAltWithF4 == true && DisableCtrlWithAltDel == true && DisableCtrlWithShiftEsc == true && DisableCtrlWithCtrlZ == true)
            {
                DisableAll = true;
            }
            else if (DisableWin == false && DisableAltWithTab == false && DisableAltWithF4 == false && DisableCtrlWithAltDel == false && DisableCtrlWithShiftEsc == false && DisableCtrlWithCtrlZ == false)
            {
                DisableAll = false;
            }
            else
                DisableAll = null;
        }


        SystemConfig GenerateConfig()
        {
            // Built fresh from the current property values, so later edits to the page do not
            // change a config that was already generated.
            var config = new SystemConfig()
            {
                IsTopMost = IsTopMost,
                DisableWin = DisableWin,
                DisableAltWithTab = DisableAltWithTab,
                DisableAltWithF4 = DisableAltWithF4,
                DisableCtrlWithAltDel = DisableCtrlWithAltDel,
                DisableCtrlWithShiftEsc = DisableCtrlWithShiftEsc,
                DisableCtrlWithCtrlZ = DisableCtrlWithCtrlZ,

            };
            return config;
        }

        public void CheckAll()
        {

            // While the six flags are set, each setter's UpdateDisableAll call returns early
            // because isFromUI is false.
            isFromUI = false;
            DisableWin = true;
            DisableAltWithTab = true;
            DisableAltWithF4 = true;
            DisableCtrlWithAltDel = true;
            DisableCtrlWithShiftEsc = true;
            DisableCtrlWithCtrlZ = true;
            isFromUI = true;



        }
        public void UncheckAll()
        {
            // Same pattern as CheckAll, with every flag set to false.
            isFromUI = false;
            DisableWin = false;
            DisableAltWithTab = false;
            DisableAltWithF4 = false;
            DisableCtrlWithAltDel = false;
            DisableCtrlWithShiftEsc = false;
            DisableCtrlWithCtrlZ = false;
            isFromUI = true;

        }

        /// <summary>
        /// Used only by ChangeSecurityPassword to show the password dialog.
        /// </summary>
        IWindowManager windowManager;



        /// <summary>
        /// Passes this view model as the owner, so the password dialog opens over this page.
        /// </summary>
        public void ChangeSecurityPassword()
        {
            // Modal: NewPassword is read once the dialog has closed, and only when it was confirmed.
            if (windowManager.ShowDialog(ChangeSecurityPasswordVM, this) == true)
                SecurityPassword = ChangeSecurityPasswordVM.NewPassword;
        }

        #endregion
    }
}
