using MivaLia.Core.Data;
using MivaLia.Core.Interfaces;
using StyletIoC;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MivaLia.Core.Base
{
    /// <summary>
    /// A start-up module: registers its bindings in Load and contributes one InitTask that the
    /// splash screen runs.
    /// </summary>
    public abstract class MwModule : StyletIoCModule
    {
        public abstract string Name { get; }

        public abstract Guid ID { get; }

        public virtual void PrepareForInit(IProjectManager projectManager, List<Assembly> assemblies)
        {
            projectManager.GetInitTasks().Add(new InitTask(this));
        }

        /// <summary>
        /// The module's start-up work; false reports a failure to the splash screen.
        /// </summary>
        public virtual bool DoInit()
        {
            return true;
        }

        /// <summary>
        /// Undoes DoInit when the splash screen rolls back.
        /// </summary>
        public virtual void UnDoInit()
        {
        }
    }
}
