/*
 * Plain message classes for state changes: a state type and name pair, an online flag with
 * optional content, and single-string state types for menu and user-switch changes.
 */
namespace MivaLia.Events
{
    public class StateChangedEvent
    {
        public string StateType { get; set; }

        public string StateName { get; set; }
    }

    public class CIMStatusChanged
    {
        public bool IsOnline { get; set; }

        public string CIMContent { get; set; }

        /// <summary>
        /// This overload leaves CIMContent null.
        /// </summary>
        public CIMStatusChanged(bool isOnline)
        {
            this.IsOnline = isOnline;
        }
        public CIMStatusChanged(bool isOnline, string cimContent)
        {
            this.IsOnline = isOnline;
            this.CIMContent = cimContent;
        }
    }

    public class AdminiMenuStateChangeEvent
    {
        public string StateType { get; set; }
    }

    public class DisableSwitchUserEvent
    {
        public string StateType { get; set; }
    }
}
