using MivaLia.Core.Interfaces;
using System;
using System.Collections.Generic;

namespace MivaLia.Core.Common
{
    /// <summary>
    /// The signed-in role's control rights (Item1 enabled, Item2 visible), keyed by control id.
    /// </summary>
    public static class UserRightHelper
    {
        public static Dictionary<string, Tuple<bool?, bool?>> ControlRightList { get; private set; } = new Dictionary<string, Tuple<bool?, bool?>>();

        /// <summary>
        /// Re-reads the rights after a login or logout; empty when nobody is signed in. The
        /// dictionary is replaced, never changed in place, so readers on other threads see a whole list.
        /// </summary>
        public static void UpdateRightList()
        {
            ControlRightList = IoC.Get<IUserManager>().GetCurrentRights() ?? new Dictionary<string, Tuple<bool?, bool?>>();
        }
    }
}
