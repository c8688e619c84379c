/*
 * Record linking one control id to one role id, with optional enabled and visible flags. Each
 * property only wraps its backing field.
 */
namespace MivaLia.UserManager.Datas
{
    internal class ControlRoleRight
    {
        // 属性name：控件id，type：string
        private string _controlID;
        public string ControlID
        {
            get { return _controlID; }
            set { _controlID = value; }
        }
        // 属性name：角色id，type：int
        private int _roleID;
        public int RoleID
        {
            get { return _roleID; }
            set { _roleID = value; }
        }
        // 属性name：是否可用，type：bool
        private bool? _isEnable;
        /// <summary>
        /// Nullable, so the flag can hold no value as well as true or false.
        /// </summary>
        public bool? IsEnable
        {
            get { return _isEnable; }
            set { _isEnable = value; }
        }

        private bool? _isVisible;
        public bool? IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }
    }
}
