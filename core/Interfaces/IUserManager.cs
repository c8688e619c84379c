using System;
using System.Collections.Generic;
using System.Data;

namespace MivaLia.Core.Interfaces
{
    /// <summary>
    /// Users, roles and control rights; implemented by MivaLia.UserManager.UserManager.
    /// </summary>
    public interface IUserManager
    {
        string CurrentUserName { get; }
        int? CurrentRoleId { get; }
        int? CurrentRoleLevel { get; }
        int? LastRoleLevel { get; }
        bool IsEnableSwitchUser { get; set; }

        List<string> GetAllUsers(bool isContainsAdmin = true);
        DataTable GetAllUserInfos(bool needAdmin = true);
        DataTable GetRoleUserInfos();
        Dictionary<int, string> GetAllRoleInfos();
        int GetLeveByRoleID(int roleID);
        bool GetIsEnabledKeypad();
        bool GetIsEnabledMessageBox();
        bool GetIsLoginKeypadEnabled();
        bool GetIsVisitorEnabled();
        bool Login(string name, string password);
        bool Login(string name);
        bool VisitorLogin();
        bool Logout(bool isMaintain = false);
        bool CheckPassword(string name, string password);
        bool ChangePassword(string name, string oldpw, string newpw);
        bool SetUserInfo(string oldname, string newname, string password, int roleid, string cardNo);
        bool AddUser(string name, string password, int roleid, string cardNo);
        bool DeleteUser(string name);
        Dictionary<string, Tuple<bool?, bool?>> GetCurrentRights();
        bool GetControlIsEnabled(string id, int roleid);
    }
}
