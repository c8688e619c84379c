using ZallavoControl.Language;
using MivaLia.Core.Base;
using MivaLia.Core.Interfaces;
using MivaLia.ViewModels;
using Stylet;
using StyletIoC;
using StyletIoC.Internal;
using System.Linq;
using System.Collections.Generic;

namespace MivaLia.ViewModels
{
    /// <summary>
    /// Settings dialog hosting one page per configurable module, plus the system page for role
    /// levels of 0 or below.
    /// </summary>
    public class ConfigManagerViewModel : Conductor<Screen>.Collection.OneActive
    {

        public ConfigManagerViewModel(SystemConfigSettingViewModel systemConfigSetting, IUserManager userManager, IEnumerable<MwModule> modules)
        {

            DisplayName = LangGet.GetMessage("SystemConfigSettingSystemSetting");

            // The system settings page is added and activated only for role levels of 0 or below.
            if (userManager.CurrentRoleLevel <= 0)
            {
                Items.Add(systemConfigSetting);
            }


            // Only modules implementing the generic MwModuleWithConfig contribute a settings page.
            var moduleWithConfigs = modules.Where(m => m.GetType().Implements(typeof(MwModuleWithConfig<>)));


            foreach (var moduleWithConfig in moduleWithConfigs)
            {
                // dynamic is used because SettingVM lives on the generic type, whose type argument
                // differs per module.
                dynamic module = moduleWithConfig;
                var settingVM = module.SettingVM as Screen;
                // Every module page gets the same user-manager display name.
                settingVM.DisplayName = LangGet.GetMessage("SystemConfigSettingUserManagerSetting");
                Items.Add(settingVM);
            }
            if (userManager.CurrentRoleLevel <= 0)
            {
                ActivateItem(systemConfigSetting);
            }
            else
            {
                if(Items.Count > 0)
                {
                    ActivateItem(Items.First());
                }
            }
        }

        public void ApplyConfig()
        {

            // Apply and Cancel act only on the active page, which must expose SaveAndApplyConfig
            // and LoadConfig; they are called at run time, and an active page lacking them throws.
            // With no page at all (no system page and no module settings), nothing is called.
            //mw kernel setting
            dynamic settingVM = ActiveItem;
            settingVM?.SaveAndApplyConfig();

            this.RequestClose();
        }

        public void Cancel()
        {

            //mw kernel setting
            dynamic settingVM = ActiveItem;
            // Cancel reloads the active page from the stored config so unsaved edits are discarded
            // before closing.
            settingVM?.LoadConfig();

            this.RequestClose();
        }



    }
}
