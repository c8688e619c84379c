/*
 * Plain record of a user account: name, password, card number, nullable role id, nullable creation
 * and last-login times, and two extra strings, ItemOne and ItemTwo. Each property only wraps its
 * backing field. It has a public parameterless constructor and writable properties, so it fits
 * CommonHelper.TableToListModel. That method fills properties whose names equal column names, as
 * the view model's Name, Password, CardNo, Role and LastLoginTime columns do.
 */
using System;

namespace MivaLia.UserManager.Datas
{
    internal class User
    {
        // 属性name：用户名，type：string
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _password;
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        private string _cardNo;
        public string CardNo
        {
            get { return _cardNo; }
            set { _cardNo = value; }
        }
        private int? _role;
        public int? Role
        {
            get { return _role; }
            set { _role = value; }
        }
        // 属性name：创建时间，type：DateTime
        private DateTime? _createTime;
        public DateTime? CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }
        // 属性name：最后登录时间，type：DateTime
        private DateTime? _lastLoginTime;
        public DateTime? LastLoginTime
        {
            get { return _lastLoginTime; }
            set { _lastLoginTime = value; }
        }
        private string _itemOne;
        public string ItemOne
        {
            get { return _itemOne; }
            set { _itemOne = value; }
        }
        private string _itemTwo;
        public string ItemTwo
        {
            get { return _itemTwo; }
            set { _itemTwo = value; }
        }
    }
}
