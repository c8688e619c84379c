/*
 * Registers the user-management module, gets its settings view model injected by key, and binds
 * the manager as a singleton when loaded.
 */
using System;
using Stylet;
using StyletIoC;
using System.Windows;
using MivaLia.Core.Interfaces;
using MivaLia.Core.Base;

namespace MivaLia.UserManager
{
    public class UserManagerModule : MwModuleWithConfig<UserManagerConfig>
    {
        public override string Name => "用户管理";
        public override Guid ID => new Guid("E780D195-4685-48AE-AEC1-86FB62AED754");

        [Inject("UserManagerSetting")]
        public override IModuleSetting<UserManagerConfig> SettingVM { get; set; }

        protected override void Load()
        {
            // IUserManager and UserManager share one singleton, so IoC.Get<UserManager>() in the
            // settings code returns the injected manager.
            Bind<IUserManager>().And<UserManager>().To<UserManager>().InSingletonScope();
        }
    }
}
