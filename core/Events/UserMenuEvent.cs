using System.Collections.Generic;

namespace MivaLia.Core.Events
{
    /// <summary>
    /// Shows or hides the listed entries of the header's user menu.
    /// </summary>
    public class UserMenuEvent
    {
        public IEnumerable<MenuNameEnum> MenuNameList { get; set; }

        public bool IsShow { get; set; }
    }

    public enum MenuNameEnum
    {
        CanMenuUse,
        CanSet,
        CanAdmin,
        CanSwitchUser,
        CanLogout,
        CanQuit
    }
}
