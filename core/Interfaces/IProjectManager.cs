using MivaLia.Core.Data;
using System;
using System.Collections.Generic;

namespace MivaLia.Core.Interfaces
{
    public interface IProjectManager
    {
        Action EmergencyStop { get; }

        /// <summary>
        /// The same list object on every call; modules add their InitTask to it.
        /// </summary>
        List<InitTask> GetInitTasks();
    }
}
