using MivaLia.Core.Interfaces;
using MivaLia.Core.Tools;
using Stylet;
using System;
using System.IO;

namespace MivaLia.Core.Base
{
    /// <summary>
    /// Settings page of a module; the config lives in Configuration/&lt;ConfigFileName&gt;.bin under the exe folder.
    /// </summary>
    public abstract class ModuleSettingBase<T> : Screen, IModuleSetting<T> where T : class, new()
    {
        public abstract string ConfigFileName { get; }

        public T Config { get; private set; } = new T();

        public string ConfigPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration", ConfigFileName + ".bin"); }
        }

        /// <summary>
        /// Reads the stored config; a missing or unreadable file gives the defaults.
        /// </summary>
        public virtual void LoadConfig()
        {
            Config = SerializerHelper.BinaryDeserialize<T>(ConfigPath) ?? new T();
        }

        public abstract void ApplyConfig();
    }
}
