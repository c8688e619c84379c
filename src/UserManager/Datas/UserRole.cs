/*
 * Plain record of a role: id, type name, level and description, each property only wrapping its
 * field. The user view model reads a Level per user and treats 0 as the admin level and 1 as the
 * engineer level.
 */
namespace MivaLia.UserManager.Datas
{
    internal class UserRole
    {
        // 属性name：角色ID，type：int
        private int _roleID;
        public int RoleID
        {
            get { return _roleID; }
            set { _roleID = value; }
        }
        // 属性name：角色类型，type：string
        private string _roleType;
        public string RoleType
        {
            get { return _roleType; }
            set { _roleType = value; }
        }
        // 属性name：角色级别，type：int
        private int _level;
        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }
        // 属性name：角色描述，type：string
        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
}
