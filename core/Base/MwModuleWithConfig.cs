using MivaLia.Core.Interfaces;
using System.Collections.Generic;
using System.Reflection;

namespace MivaLia.Core.Base
{
    /// <summary>
    /// A module with a settings page; its stored settings are loaded and applied before the init tasks run.
    /// </summary>
    public abstract class MwModuleWithConfig<T> : MwModule
    {
        public virtual IModuleSetting<T> SettingVM { get; set; }

        public override void PrepareForInit(IProjectManager projectManager, List<Assembly> assemblies)
        {
            SettingVM?.LoadConfig();
            SettingVM?.ApplyConfig();
            base.PrepareForInit(projectManager, assemblies);
        }
    }
}
