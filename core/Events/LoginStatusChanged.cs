namespace MivaLia.Core.Events
{
    /// <summary>
    /// Published on every login and logout.
    /// </summary>
    public class LoginStatusChanged
    {
        public string UserName { get; set; }

        public int? RoleId { get; set; }

        public string RoleType { get; set; }

        public bool IsLogin { get; set; }

        public bool IsMaintain { get; set; }
    }
}
