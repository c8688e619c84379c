namespace MivaLia.Core.Models
{
    /// <summary>
    /// Role levels; a level of 0 or below is an administrator.
    /// </summary>
    public enum UserRoleLevel
    {
        Administrator = 0
    }
}
