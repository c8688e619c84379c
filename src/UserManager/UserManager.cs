/*
 * Manages login sessions, user accounts and per-control role rights kept in the SQLite tables
 * User, UserRole and Control__Role_Right. Login, the no-password Login and VisitorLogin fill the
 * Current* properties and the private isAdmin and isVisitor flags, then publish LoginStatusChanged
 * through the event aggregator; Logout clears them again. The rights getters and setters read
 * those flags to decide what a caller may see or change. Load fills the role-name and user-name
 * caches, and several lookups read only those caches, so Load must run before them. Passwords are
 * stored as Base64 DES ciphertext, and checks compare ciphertexts rather than decrypting.
 */
using MivaLia.Core.Events;
using MivaLia.Core.Interfaces;
using MivaLia.Database;
using MivaLia.UserManager.Datas;
using Stylet;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SQLite = System.Data.SQLite;

namespace MivaLia.UserManager
{
    /// <summary>
    /// Exported to MEF under IUserManager, so consumers import it by interface; the constructor
    /// receives the aggregator that gets LoginStatusChanged on each login and logout.
    /// </summary>
    [Export(typeof(IUserManager))]
    public class UserManager : IUserManager
    {
        #region 字段
        /// <summary>
        /// 当前用户名称
        /// </summary>
        public string CurrentUserName { get; private set; }

        /// <summary>
        /// 当前用户密码
        /// </summary>
        public string CurrentUserPassword { get; private set; }

        /// <summary>
        /// 当前角色名称
        /// </summary>
        public string CurrentRoleName { get; private set; }


        /// <summary>
        /// 当前用户等级ID
        /// </summary>
        public int? CurrentRoleId { get; private set; }

        /// <summary>
        /// 当前用户等级
        /// </summary>
        public int? CurrentRoleLevel { get; private set; }

        /// <summary>
        /// 上一次用户等级
        /// </summary>
        public int? LastRoleLevel { get; private set; } = 0;

        /// <summary>
        /// 是否可以切换用户
        /// </summary>
        public bool IsEnableSwitchUser { get; set; } = true;


        /// <summary>
        /// 所有用户名集合
        /// </summary>
        List<string> allUserNames;

        /// <summary>
        /// 所有用户角色集合
        /// </summary>
        Dictionary<int, string> allUserRoles;

        /// <summary>
        /// 事件聚合器
        /// </summary>
        private IEventAggregator eventAggregator;

        /// <summary>
        /// 管理员权限
        /// </summary>
        private bool isAdmin;

        /// <summary>
        /// 访客权限
        /// </summary>
        private bool isVisitor;

        /// <summary>
        /// 角色配置文件
        /// </summary>
        public UserManagerConfig config;
        #endregion
        #region 构造/初始化
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="eventAggregator"></param>
        public UserManager(IEventAggregator eventAggregator)
        {
            // Runs the schema check first so that later queries and updates that touch User.CardNo
            // find the column; it needs the database reachable through SqliteHelper at
            // construction time, and any failure inside it is swallowed.
            InitCheckTable();
            // Nothing publishes during construction, so assigning the aggregator after
            // InitCheckTable is enough.
            this.eventAggregator = eventAggregator;
        }
        #endregion
        #region 接口方法
        /// <summary>
        /// Returns the names of roles whose ID is greater than the current role ID. It reads
        /// allUserRoles, so Load must have run. With nobody logged in CurrentRoleId is null, the
        /// lifted comparison is false for every key, and the list is empty. Example: roles {0, 1,
        /// 2} with current ID 1 gives only the name of role 2.
        /// </summary>
        public List<string> GetAllRoles()
        {
            return allUserRoles.Where(s => s.Key > CurrentRoleId).Select(s => s.Value).ToList();
        }
        /// <summary>
        /// Hands out the cached dictionary itself, so a caller that modifies it changes what the
        /// lookups in this class see until the next Load replaces it.
        /// </summary>
        public Dictionary<int, string> GetAllRoleInfos()
        {
            return allUserRoles;
        }

        /// <summary>
        /// 是否显示登录键盘
        /// </summary>
        /// <returns></returns>
        public bool GetIsLoginKeypadEnabled()
        {
            // config is read without a null check here and in the other config getters, so it must
            // be set before they are called.
            return config.IsLoginKeypadEnabled;
        }

        /// <summary>
        /// 是否启用键盘
        /// </summary>
        /// <returns></returns>
        public bool GetIsEnabledKeypad()
        {
            return config.IsEnabledKeypad;
        }

        /// <summary>
        /// 是否启用消息框
        /// </summary>
        /// <returns></returns>
        public bool GetIsEnabledMessageBox()
        {
            return config.IsEnabledMessageBox;
        }

        /// <summary>
        /// 得到所有用户名
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllUsers(bool isContainsAdmin = true)
        {
            // Refreshes both caches on every call, so the result reflects the database now and
            // allUserNames is non-null afterwards.
            Load();
            // The filtered branch runs when the caller excludes admins or the configuration
            // disables them; a null config counts as admins enabled.
            if (!isContainsAdmin || (config != null && !config.IsAdminEnabled))
            {
                // The WHERE on role.Level filters after the left join: users at level 0 or below,
                // and users whose role row is missing (Level is NULL), are dropped.
                DataTable userInfoTable = SqliteHelper.GetDataTable("SELECT user.Name,user.Password,user.LastLoginTime,user.Role,user.CardNo,role.RoleType,role.Level " +
                                                                    " FROM User user Left Join UserRole role On user.Role==role.RoleID WHERE role.Level > 0");
                // Only names are projected, in the order the query returns them, unlike the cached
                // list, which Load orders by CreatTime.
                return CommonHelper.TableToListModel<User>(userInfoTable).Select(item => item.Name).ToList();
            }
            else
            {
                // Cached list from Load: users with Role >= 0, ordered by creation time, admins
                // included.
                return allUserNames;
            }
        }

        /// <summary>
        /// 得到所有的用户信息表格
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllUserInfos(bool needAdmin = true)
        {
            // Every user row is returned; users whose role ID has no UserRole row get NULL in
            // RoleType and Level.
            DataTable userInfoTable = SqliteHelper.GetDataTable("SELECT user.Name,user.Password,user.LastLoginTime,user.Role,user.CardNo,role.RoleType,role.Level " +
                                                                " FROM User user Left Join UserRole role On user.Role==role.RoleID");
            // Passwords are decrypted in place, so the returned table holds plain text. Empty or
            // NULL passwords are left alone, since DBNull.ToString gives an empty string.
            // Decryption throws if a stored value is not valid ciphertext for this key.
            foreach (DataRow item in userInfoTable.Rows)
            {
                if (!string.IsNullOrEmpty(item["Password"].ToString()))
                {
                    item["Password"] = DecryptString(item["Password"].ToString(), "CHANGEME");
                }
            }
            return userInfoTable;
        }

        /// <summary>
        /// 得到当前用户能管理的用户
        /// </summary>
        /// <returns></returns>
        public DataTable GetRoleUserInfos()
        {
            // Selects users whose role ID is greater than the current one, plus the current user
            // by name. Example: with current role ID 1 this returns users in roles 2, 3 and
            // higher, plus the logged-in user whatever their role.
            DataTable userInfoTable = SqliteHelper.GetDataTable($"SELECT user.Name,user.Password,user.LastLoginTime,user.Role,user.CardNo,role.RoleType,role.Level " +
                                                                $" FROM User user Left Join UserRole role On user.Role==role.RoleID Where role.RoleID > {this.CurrentRoleId} or user.Name==" + SqliteHelper.GetSingleQuotesString(this.CurrentUserName));
            // Same in-place decryption as GetAllUserInfos.
            foreach (DataRow item in userInfoTable.Rows)
            {
                if (!string.IsNullOrEmpty(item["Password"].ToString()))
                {
                    item["Password"] = DecryptString(item["Password"].ToString(), "CHANGEME");
                }
            }
            return userInfoTable;
        }

        /// <summary>
        /// 根据角色ID得到角色等级
        /// </summary>
        /// <param name="roleID"></param>
        /// <returns></returns>
        public int GetLeveByRoleID(int roleID)
        {
            // int.Parse on the scalar's text means a value that is not an integer throws instead
            // of giving a default.
            object level = SqliteHelper.ExecuteScalar($"SELECT Level FROM UserRole WHERE RoleID  = '{roleID.ToString()}'");
            return int.Parse(level.ToString());
        }

        /// <summary>
        /// 游客模式是否启用
        /// </summary>
        /// <returns></returns>
        public bool GetIsVisitorEnabled()
        {
            return config.IsVisitorEnabled;
        }

        /// <summary>
        /// 得到控件状态
        /// </summary>
        /// <param name="id">控件ID</param>
        /// <returns></returns>
        public bool GetControlIsEnabled(string id, int roleid)
        {
            // With no user logged in and no visitor session, every control reports disabled; the
            // check comes before the lookup, so logged-out screens never query the table.
            if (string.IsNullOrEmpty(CurrentUserName) && !isVisitor)
            {
                return false;
            }
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            // The role tested is the roleid argument, which need not be the current role.
            DataTable table = SqliteHelper.GetDataTable("SELECT IsEnable FROM Control__Role_Right WHERE ControlID = " + SqliteHelper.GetSingleQuotesString(id) + " AND RoleId = " + roleid);
            if (table.Rows.Count > 0)
            {
                // A missing row and a NULL IsEnable both mean enabled, so only an explicit false
                // disables a control. Example: a row for ControlID "btn" and RoleId 3 with
                // IsEnable NULL gives true.
                return CommonHelper.TableToListModel<ControlRoleRight>(table).Select(item => item.IsEnable).FirstOrDefault() ?? true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 得到控件是否可见
        /// </summary>
        /// <param name="id">控件ID</param>
        /// <returns></returns>
        public bool GetControlIsVisible(string id, int roleid)
        {
            if (string.IsNullOrEmpty(CurrentUserName) && !isVisitor)
            {
                return false;
            }
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            DataTable table = SqliteHelper.GetDataTable("SELECT IsVisible FROM Control__Role_Right WHERE ControlID = " + SqliteHelper.GetSingleQuotesString(id) + " AND RoleId = " + roleid);
            // No row-count guard is needed here: FirstOrDefault over an empty list yields null for
            // bool?, which ?? turns into visible, the same default GetControlIsEnabled uses.
            return CommonHelper.TableToListModel<ControlRoleRight>(table).Select(item => item.IsVisible).FirstOrDefault() ?? true;
        }

        /// <summary>
        /// 得到当前角色权限
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Tuple<bool?, bool?>> GetCurrentRights()
        {
            // Returns null rather than an empty dictionary when nobody is logged in, so callers
            // can tell no session apart from no configured rights.
            if (string.IsNullOrEmpty(CurrentUserName) && !isVisitor)
            {
                return null;
            }
            // A visitor session uses the role that VisitorLogin chose.
            return GetRightsFunc(CurrentRoleId);
        }

        public Dictionary<string, Tuple<bool?, bool?>> GetRightsByRoleId(int id)
        {
            // Only an admin may read another role's rights; anyone else gets null unless asking
            // for their own role ID. After logout CurrentRoleId is null and isAdmin is false, so
            // every request returns null.
            if (!isAdmin && id != CurrentRoleId)
            {
                return null;
            }
            return GetRightsFunc(id);
        }

        /// <summary>
        /// Shared by GetCurrentRights and GetRightsByRoleId. It maps ControlID to (IsEnable,
        /// IsVisible), either of which may be null, which GetControlIsEnabled and
        /// GetControlIsVisible read as true. It returns null for a null role ID and an empty
        /// dictionary when the role has no rows.
        /// </summary>
        private Dictionary<string, Tuple<bool?, bool?>> GetRightsFunc(int? id)
        {
            if (id == null)
            {
                return null;
            }
            Dictionary<string, Tuple<bool?, bool?>> rights = new Dictionary<string, Tuple<bool?, bool?>>();
            DataTable table;
            List<ControlRoleRight> rightModels;
            table = SqliteHelper.GetDataTable("SELECT ControlID, IsEnable, IsVisible FROM Control__Role_Right WHERE RoleId = " + id);
            rightModels = CommonHelper.TableToListModel<ControlRoleRight>(table);
            if (rightModels.Count > 0)
            {
                foreach (var item in rightModels)
                {
                    // Indexer assignment rather than Add, so a duplicated ControlID keeps the last
                    // row instead of throwing.
                    rights[item.ControlID] = new Tuple<bool?, bool?>(item.IsEnable, item.IsVisible);
                }
            }
            return rights;
        }

        /// <summary>
        /// 得到当前角色的权限集合
        /// </summary>
        /// <returns></returns>
        public DataTable GetCurrentRightsDataTable()
        {
            if (string.IsNullOrEmpty(CurrentUserName) && !isVisitor)
            {
                return null;
            }
            // Returns every column of the current role's rows, under the same session rule as
            // GetCurrentRights.
            return SqliteHelper.GetDataTable("SELECT * FROM Control__Role_Right WHERE RoleId = " + CurrentRoleId);
        }

        /// <summary>
        /// 得到该控件的读写权限
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="rid"></param>
        /// <returns></returns>
        public Tuple<bool?, bool?> GetRightById(string cid, int rid)
        {
            // Applies no session check and no default: a missing row gives null, and null flags
            // stay null.
            var dt = SqliteHelper.GetDataTable("SELECT IsEnable, IsVisible FROM Control__Role_Right WHERE ControlID = " + SqliteHelper.GetSingleQuotesString(cid) + " AND RoleId = " + rid);
            var model = CommonHelper.TableToListModel<ControlRoleRight>(dt).FirstOrDefault();
            Tuple<bool?, bool?> result = null;
            if (model != null)
            {
                result = new Tuple<bool?, bool?>(model.IsEnable, model.IsVisible);
            }
            return result;
        }

        /// <summary>
        /// 设置控件状态
        /// </summary>
        /// <param name="id">控件ID</param>
        /// <param name="isenabled">是否可用</param>
        /// <returns></returns>
        public bool SetControlIsEnabled(string id, int roleid, bool isenabled)
        {
            // Writes are admin-only; a non-admin or an empty ID returns false without touching the
            // table.
            if (string.IsNullOrEmpty(id) || !isAdmin)
            {
                return false;
            }
            DataTable table;
            // The existence check chooses between update and insert, making this an upsert keyed
            // on (ControlID, RoleId).
            table = SqliteHelper.GetDataTable("SELECT * FROM Control__Role_Right WHERE ControlID = " + SqliteHelper.GetSingleQuotesString(id) + " AND RoleId = " + roleid);
            if (table != null)
            {
                if (table.Rows.Count > 0)
                {
                    SqliteHelper.ExecuteNonQuery("Update Control__Role_Right SET IsEnable = @IsEnable WHERE ControlID = @ControlID AND RoleId = @RoleID",
                                                    new SQLite.SQLiteParameter("@IsEnable", isenabled),
                                                    new SQLite.SQLiteParameter("@ControlID", id),
                                                    new SQLite.SQLiteParameter("@RoleID", roleid));
                }
                else
                {
                    // The insert sets only IsEnable, so IsVisible is left to the table's default;
                    // the readers treat NULL as visible.
                    SqliteHelper.ExecuteNonQuery("INSERT INTO Control__Role_Right(ControlID, RoleId, IsEnable) VALUES(@ControlID, @RoleID, @IsEnable)",
                                                        new SQLite.SQLiteParameter("@IsEnable", isenabled),
                                                        new SQLite.SQLiteParameter("@ControlID", id),
                                                        new SQLite.SQLiteParameter("@RoleID", roleid));
                }
            }
            return true;
        }

        /// <summary>
        /// 设置控件可视状态
        /// </summary>
        /// <param name="id">控件ID</param>
        /// <param name="isvisible">是否可见</param>
        /// <returns></returns>
        public bool SetControlIsVisible(string id, int roleid, bool isvisible)
        {
            // Same admin gate and upsert as SetControlIsEnabled, applied to IsVisible.
            if (string.IsNullOrEmpty(id) || !isAdmin)
            {
                return false;
            }
            DataTable table;
            table = SqliteHelper.GetDataTable("SELECT * FROM Control__Role_Right WHERE ControlID = " + SqliteHelper.GetSingleQuotesString(id) + " AND RoleId = " + roleid);
            if (table != null)
            {
                if (table.Rows.Count > 0)
                {
                    SqliteHelper.ExecuteNonQuery("Update Control__Role_Right SET IsVisible = @IsVisible WHERE ControlID = @ControlID AND RoleId = @RoleID",
                                                    new SQLite.SQLiteParameter("@IsVisible", isvisible),
                                                    new SQLite.SQLiteParameter("@ControlID", id),
                                                    new SQLite.SQLiteParameter("@RoleID", roleid));
                }
                else
                {
                    // The insert sets only IsVisible, leaving IsEnable to the table's default.
                    SqliteHelper.ExecuteNonQuery("INSERT INTO Control__Role_Right(ControlID, RoleId, IsVisible) VALUES(@ControlID, @RoleID, @IsVisible)",
                                                        new SQLite.SQLiteParameter("@IsVisible", isvisible),
                                                        new SQLite.SQLiteParameter("@ControlID", id),
                                                        new SQLite.SQLiteParameter("@RoleID", roleid));
                }
            }
            return true;
        }

        /// <summary>
        /// 设置控件权限
        /// </summary>
        /// <param name="id">控件ID</param>
        /// <param name="roleid"></param>
        /// <param name="isenabled"></param>
        /// <param name="isvisible"></param>
        /// <returns></returns>
        public bool SetControlRight(string id, int roleid, bool isenabled, bool isvisible)
        {
            if (string.IsNullOrEmpty(id) || !isAdmin)
            {
                return false;
            }
            DataTable table;
            // Counts matching rows instead of fetching them. The single cell is unboxed as long
            // because SQLite returns COUNT(*) as a 64-bit integer; any other type there would make
            // the cast throw.
            table = SqliteHelper.GetDataTable("SELECT COUNT(*) FROM Control__Role_Right WHERE ControlID = " + SqliteHelper.GetSingleQuotesString(id) + " AND RoleId = " + roleid);
            if (table != null)
            {
                if ((long)table.Rows[0][0] > 0)
                {
                    SqliteHelper.ExecuteNonQuery("Update Control__Role_Right SET IsVisible = @IsVisible, IsEnable = @IsEnable " +
                                                                                " WHERE ControlID = @ControlID AND RoleId = @RoleID",
                                                    new SQLite.SQLiteParameter("@IsVisible", isvisible),
                                                    new SQLite.SQLiteParameter("@IsEnable", isenabled),
                                                    new SQLite.SQLiteParameter("@ControlID", id),
                                                    new SQLite.SQLiteParameter("@RoleID", roleid));
                }
                else
                {
                    // Both flags are written, so a new row has no NULL flags.
                    SqliteHelper.ExecuteNonQuery("INSERT INTO Control__Role_Right(ControlID, RoleId, IsVisible, IsEnable) VALUES(@ControlID, @RoleID, @IsVisible, @IsEnable)",
                                                        new SQLite.SQLiteParameter("@IsVisible", isvisible),
                                                        new SQLite.SQLiteParameter("@IsEnable", isenabled),
                                                        new SQLite.SQLiteParameter("@ControlID", id),
                                                        new SQLite.SQLiteParameter("@RoleID", roleid));
                }
            }
            return true;
        }

        /// <summary>
        /// 删除权限控件
        /// </summary>
        /// <param name="id">控件ID</param>
        /// <param name="roleid"></param>
        /// <returns></returns>
        public bool DeleteControlRight(string id, int roleid, Func<bool> canDelete = null)
        {
            // Allowed when the caller is admin or canDelete returns true. A supplied delegate is
            // evaluated before isAdmin is checked, so it runs even for admins. Example: a
            // non-admin with no delegate, or with one returning false, gets false.
            if (string.IsNullOrEmpty(id) || ((canDelete == null || !canDelete()) && !isAdmin))
            {
                return false;
            }

            // Removing the row restores the defaults, so the control again reads as enabled and
            // visible for that role.
            SqliteHelper.ExecuteNonQuery("DELETE FROM Control__Role_Right WHERE ControlID = @ControlID AND RoleId = @RoleID",
                                                new SQLite.SQLiteParameter("@ControlID", id),
                                                new SQLite.SQLiteParameter("@RoleID", roleid));
            // Returns true even when no row matched.
            return true;
        }

        /// <summary>
        /// 根据角色名称返回角色ID
        /// </summary>
        /// <param name="rolename"></param>
        /// <returns></returns>
        public int? GetRoleIdByRoleName(string rolename)
        {
            // The name must be in the cache from Load; an unknown name returns null without a
            // query.
            if (string.IsNullOrEmpty(rolename)
                || !allUserRoles.Values.Contains(rolename))
            {
                return null;
            }
            // The role named Visitor reports int.MaxValue instead of its stored RoleID; it only
            // gets this far if a role of that name was loaded.
            if (rolename == "Visitor")
            {
                return int.MaxValue;
            }
            DataTable dt = SqliteHelper.GetDataTable("SELECT RoleID FROM UserRole WHERE RoleType = " + SqliteHelper.GetSingleQuotesString(rolename));
            // If several roles share the name the first row wins; no row gives null.
            return CommonHelper.TableToListModel<UserRole>(dt).FirstOrDefault()?.RoleID;
        }

        /// <summary>
        /// 根据用户名称返回角色ID
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public int? GetRoleIdByUserName(string username)
        {
            // Only users cached by Load (Role >= 0) are looked up; others give null.
            if (string.IsNullOrEmpty(username)
                || !allUserNames.Contains(username))
            {
                return null;
            }
            DataTable dt = SqliteHelper.GetDataTable("SELECT Role FROM User WHERE Name = " + SqliteHelper.GetSingleQuotesString(username));
            // Returns the stored Role, which may itself be null.
            return CommonHelper.TableToListModel<User>(dt).Select(item => item.Role).FirstOrDefault();
        }

        /// <summary>
        /// 根据用户名称返回角色名称
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public string GetRoleNameByUserName(string username)
        {
            if (string.IsNullOrEmpty(username)
                || !allUserNames.Contains(username))
            {
                return null;
            }
            DataTable dt = SqliteHelper.GetDataTable("SELECT Role FROM User WHERE Name = " + SqliteHelper.GetSingleQuotesString(username));
            var roleid = CommonHelper.TableToListModel<User>(dt).FirstOrDefault()?.Role;
            // A role ID that is not a key of allUserRoles makes the indexer throw
            // KeyNotFoundException instead of returning null.
            return roleid != null ? allUserRoles[roleid.Value] : null;
        }

        /// <summary>
        /// 检查用户密码
        /// </summary>
        /// <param name="name"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool CheckPassword(string name, string password)
        {
            // Empty name or password fails before any query.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password)) return false;
            // Checking works by encrypting the candidate with the same key and IV and comparing
            // ciphertexts, since equal plaintext gives equal Base64 text here.
            string encryptedPassword = EncryptString(password, "CHANGEME");
            DataTable dataTable = SqliteHelper.GetDataTable("SELECT Name, Password FROM User WHERE Name = " + SqliteHelper.GetSingleQuotesString(name));
            User userInfo = CommonHelper.TableToListModel<User>(dataTable).FirstOrDefault();
            // An unknown user and a wrong password both return false, so the caller cannot tell
            // which failed; the comparison ignores case.
            if (userInfo == null || !string.Equals(encryptedPassword, userInfo.Password, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="name"></param>
        /// <param name="oldpw"></param>
        /// <param name="newpw"></param>
        /// <returns></returns>
        public bool ChangePassword(string name, string oldpw, string newpw)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(oldpw) || string.IsNullOrEmpty(newpw)) return false;
            // When old and new are equal nothing is written; the result only says whether the old
            // password is correct.
            if (oldpw == newpw) return CheckPassword(name, oldpw);
            DataTable dataTable = SqliteHelper.GetDataTable("SELECT Name, Password FROM User WHERE Name = " + SqliteHelper.GetSingleQuotesString(name));
            User userInfo = CommonHelper.TableToListModel<User>(dataTable).FirstOrDefault();
            if (userInfo != null)
            {
                var oldpwEncrypted = EncryptString(oldpw, "CHANGEME");
                // The old password must match the stored ciphertext before the update; otherwise
                // false is returned, as for an unknown user.
                if (string.Equals(oldpwEncrypted, userInfo.Password, StringComparison.OrdinalIgnoreCase))
                {
                    // Matches by name, so every row with that name gets the new ciphertext.
                    SqliteHelper.ExecuteNonQuery("UPDATE User SET Password = @Password  WHERE Name = @Name",
                        new SQLite.SQLiteParameter("@Password", EncryptString(newpw, "CHANGEME")),
                        new SQLite.SQLiteParameter("@Name", name));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 设置用户账号密码
        /// </summary>
        /// <param name="oldname">旧的用户名</param>
        /// <param name="newname">新的用户名</param>
        /// <param name="password">用户密码</param>
        /// <param name="roleid"></param>
        /// <param name="cardNo"></param>
        /// <returns>成功或失败</returns>
        public bool SetUserInfo(string oldname, string newname, string password, int roleid, string cardNo)
        {
            try
            {
                // Inside the try, so any database exception becomes false.
                if (string.IsNullOrEmpty(oldname) || string.IsNullOrEmpty(newname)) return false;
                // An empty password keeps the current one: the second UPDATE leaves the Password
                // column out.
                if (!string.IsNullOrEmpty(password))
                {
                    // Renames by matching the old name; an old name with no row updates nothing
                    // and still returns true.
                    SqliteHelper.ExecuteNonQuery("UPDATE User SET Name = @NewName, Password = @Password, Role = @Role, CardNo = @CardNo WHERE Name = @OldName",
                                                                    new SQLite.SQLiteParameter("@OldName", oldname),
                                                                    new SQLite.SQLiteParameter("@NewName", newname),
                                                                    new SQLite.SQLiteParameter("@Password", EncryptString(password, "CHANGEME")),
                                                                    new SQLite.SQLiteParameter("@Role", roleid),
                                                                    new SQLite.SQLiteParameter("@CardNo", cardNo));
                }
                else
                {
                    SqliteHelper.ExecuteNonQuery("UPDATE User SET Name = @NewName, Role = @Role, CardNo = @CardNo WHERE Name = @OldName",
                                                                     new SQLite.SQLiteParameter("@OldName", oldname),
                                                                     new SQLite.SQLiteParameter("@NewName", newname),
                                                                     new SQLite.SQLiteParameter("@Role", roleid),
                                                                     new SQLite.SQLiteParameter("@CardNo", cardNo));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="name"></param>
        /// <param name="password"></param>
        /// <param name="roleid"></param>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public bool AddUser(string name, string password, int roleid, string cardNo)
        {
            // CreatTime is stored as text in yyyy-MM-dd HH:mm:ss, a fixed-width, year-first form
            // whose text order matches time order, which Load's ORDER BY CreatTime relies on.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password)) return false;
            // No try/catch here, unlike SetUserInfo, so a failing insert throws instead of
            // returning false.
            SqliteHelper.ExecuteNonQuery("INSERT INTO User(Name, Password, CreatTime, Role, CardNo) VALUES(@Name, @Password, @CreateTime, @Role, @CardNo)",
                                                                 new SQLite.SQLiteParameter("@Name", name),
                                                                 new SQLite.SQLiteParameter("@Password", EncryptString(password, "CHANGEME")),
                                                                 new SQLite.SQLiteParameter("@CreateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                                                                 new SQLite.SQLiteParameter("@Role", roleid),
                                                                 new SQLite.SQLiteParameter("@CardNo", cardNo));
            return true;
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="name">用户名</param>
        /// <returns>成功或失败</returns>
        public bool DeleteUser(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            // Deletes every row with that name and returns true whether or not one existed.
            SqliteHelper.ExecuteNonQuery("DELETE FROM User WHERE Name = @Name",
                                                                 new SQLite.SQLiteParameter("@Name", name));
            return true;
        }

        /// <summary>
        /// 用户表格添加字段，用于版本向下兼容
        /// </summary>
        private void InitCheckTable()
        {
            // Any failure in the check or in the ALTERs is ignored, so construction still
            // succeeds.
            try
            {
                // Looks for CardNo in the stored CREATE statement of User in sqlite_master; ALTER
                // TABLE ADD COLUMN appends to that text, so once the columns are added the check
                // finds CardNo.
                var dt = SqliteHelper.GetDataTable(" SELECT COUNT(*) as HasCardNO FROM sqlite_master WHERE Name = 'User' AND sql LIKE '%CardNo%'");
                // A null result counts as the column being missing and also runs the ALTERs.
                if (dt == null || Convert.ToInt32(dt.Rows[0]["HasCardNO"]) == 0)
                {
                    // All three columns are added only when CardNo is absent; the check does not
                    // look at ItemOne or ItemTwo.
                    SqliteHelper.ExecuteNonQuery("ALTER TABLE User ADD COLUMN CardNo text");
                    SqliteHelper.ExecuteNonQuery("ALTER TABLE User ADD COLUMN ItemOne text");
                    SqliteHelper.ExecuteNonQuery("ALTER TABLE User ADD COLUMN ItemTwo text");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <returns></returns>
        public bool Load()
        {
            // Replaces the role cache outright rather than merging into it.
            DataTable dataTable = SqliteHelper.GetDataTable("SELECT RoleID,RoleType,Level FROM UserRole");
            // ToDictionary throws on a duplicate RoleID.
            this.allUserRoles = CommonHelper.TableToListModel<UserRole>(dataTable).ToDictionary(item => item.RoleID, item => item.RoleType);
            // Users with a negative Role are left out of the name cache, so lookups by name treat
            // them as unknown.
            DataTable userTable = SqliteHelper.GetDataTable("SELECT Name FROM User Where Role>=0 ORDER BY CreatTime");
            this.allUserNames = CommonHelper.TableToListModel<User>(userTable).Select(item => item.Name).ToList();
            return true;
        }

        /// <summary>
        /// 访客登录
        /// </summary>
        public bool VisitorLogin()
        {
            // The idle timer is stopped before the visitor session is chosen, even if no visitor
            // user is found.
            IdleTimeHelper.Instance.Value.Stop();
            // Takes the full user table with decrypted passwords; only Name, RoleType, Role and
            // Level are read.
            DataTable dt = GetAllUserInfos(false);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // TryParse leaves 0 on a NULL or non-numeric Level, so users without a role
                    // row are skipped.
                    int.TryParse(dt.Rows[i]["Level"].ToString(), out var roleLevel);
                    // The first user in table order with level 2 or more becomes the visitor
                    // identity. Example: levels [0, 1, 3, 2] pick the row with level 3.
                    if (roleLevel >= 2)
                    {
                        CurrentUserName = dt.Rows[i]["Name"].ToString();
                        CurrentRoleName = dt.Rows[i]["RoleType"].ToString();
                        CurrentRoleId = int.Parse(dt.Rows[i]["Role"].ToString());
                        CurrentRoleLevel = roleLevel;
                        isAdmin = false;
                        // isVisitor lets the rights getters answer for this session, and admin
                        // rights are cleared; CurrentUserPassword is not touched.
                        isVisitor = true;
                        this.eventAggregator.Publish(new LoginStatusChanged
                        {
                            UserName = CurrentUserName,
                            RoleId = CurrentRoleId,
                            RoleType = CurrentRoleName,
                            IsLogin = true
                        });
                        return true;
                    }
                }
            }
            // false when no user has level 2 or more; the Current* properties are left as they
            // were.
            return false;
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="name"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool Login(string name, string password)
        {
            return LoginFunc(name, password);
        }

        /// <summary>
        /// 无密码登录
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool Login(string name)
        {
            // Skips the password comparison entirely; the user only has to exist and have a role
            // row.
            return LoginFunc(name, null, true);
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        /// <returns></returns>
        public bool Logout(bool isMaintain = false)
        {
            // The level is saved before clearing, so LastRoleLevel holds the level of the session
            // just ended, visitor sessions included.
            this.LastRoleLevel = this.CurrentRoleLevel;
            this.CurrentUserName = null;
            this.CurrentRoleId = null;
            this.CurrentRoleName = null;
            this.CurrentRoleLevel = null;
            this.isAdmin = false;
            this.isVisitor = false;
            // The event carries no user fields, only IsLogin false and the isMaintain flag.
            this.eventAggregator.Publish(new LoginStatusChanged
            {
                IsLogin = false,
                IsMaintain = isMaintain
            });
            // The idle timer is stopped after subscribers have been notified.
            IdleTimeHelper.Instance.Value.Stop();
            return true;
        }
        #endregion
        /// <summary>
        /// 登录功能函数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private bool LoginFunc(string name, string password = null, bool noPasswordLogin = false)
        {
            // A password is required unless noPasswordLogin is set.
            if (string.IsNullOrEmpty(name) || (!noPasswordLogin && string.IsNullOrEmpty(password)))
            {
                return false;
            }
            // For no-password login, password is null and EncryptString returns null; the value is
            // then never compared.
            var encryptedPassword = EncryptString(password, "CHANGEME");
            DataTable dataTable = SqliteHelper.GetDataTable("SELECT * FROM User Where Name = " + SqliteHelper.GetSingleQuotesString(name));
            User userInfo = CommonHelper.TableToListModel<User>(dataTable).FirstOrDefault();
            if (userInfo == null)
            {
                return false;
            }
            else
            {
                if (!noPasswordLogin)
                {
                    if (!string.Equals(encryptedPassword, userInfo.Password, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                // LastLoginTime is written before the role is checked, so a user whose role row is
                // missing gets a new timestamp but still fails to log in.
                SqliteHelper.ExecuteNonQuery("UPDATE User SET LastLoginTime = @UpdateTime WHERE Name = @Name",
                                                                new SQLite.SQLiteParameter("@UpdateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                                                                new SQLite.SQLiteParameter("@Name", name));
                // The role row supplies the level that decides admin status and the idle-timer
                // handling.
                DataTable dt = SqliteHelper.GetDataTable("SELECT RoleID,RoleType,Level FROM UserRole Where RoleID = " + userInfo.Role);
                UserRole userRole = CommonHelper.TableToListModel<UserRole>(dt).FirstOrDefault();
                if (userRole == null)
                {
                    return false;
                }
                this.CurrentRoleLevel = userRole.Level;
                // Level 0 or below counts as admin, which unlocks the rights setters and
                // GetRightsByRoleId for other roles.
                this.isAdmin = userRole.Level <= 0;
                this.CurrentUserName = name;
                this.CurrentUserPassword = password;
                // The role name comes from the cache, so Load must have run and include this role
                // or the indexer throws; Role must be non-null or .Value throws.
                this.CurrentRoleName = this.allUserRoles[userInfo.Role.Value];
                this.CurrentRoleId = userInfo.Role;
                this.isVisitor = false;
                // Published before the idle timer is changed.
                this.eventAggregator.Publish(new LoginStatusChanged
                {
                    UserName = CurrentUserName,
                    RoleId = CurrentRoleId.Value,
                    RoleType = this.CurrentRoleName,
                    IsLogin = true
                });

                // With visitor mode on, the idle timer ends up running for every level except 2
                // and stopped for level 2; with visitor mode off it is not touched.
                if (this.config.IsVisitorEnabled)
                {
                    IdleTimeHelper.Instance.Value.Start();
                    if (userRole.Level != 2)
                    {
                        IdleTimeHelper.Instance.Value.Start();
                    }
                    else
                    {
                        IdleTimeHelper.Instance.Value.Stop();
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Uses DES in the provider's default CBC mode and PKCS7 padding, with key and IV both
        /// taken from the ASCII bytes of sKey, which must be exactly 8 bytes or the setter throws.
        /// Empty input returns null. Example: a 5-byte password pads to one 8-byte block, which is
        /// 12 Base64 characters; an 8-byte password gains a whole padding block, giving 16 bytes
        /// and 24 characters.
        /// </summary>
        public static string EncryptString(string str, string sKey = "CHANGEME")
        {
            if (string.IsNullOrEmpty(str)) return null;
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // DecryptString decodes with the same encoding, so the round trip gives back the same
            // text only where both use the same default encoding.
            byte[] byStr = Encoding.Default.GetBytes(str); //采用系统当前的默认编码
            des.Key = Encoding.ASCII.GetBytes(sKey); //转成 ASCII 编码的 Byte[] 
            des.IV = Encoding.ASCII.GetBytes(sKey);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(byStr, 0, byStr.Length);
            // FlushFinalBlock writes the padded last block; without it the output would lack that
            // block.
            cs.FlushFinalBlock();
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// Reverses EncryptString under the same key and IV rules. Non-Base64 input throws
        /// FormatException, and a wrong key usually fails at the padding check with
        /// CryptographicException.
        /// </summary>
        public string DecryptString(string pToDecrypt, string sKey)
        {
            if (string.IsNullOrEmpty(pToDecrypt)) return null;
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] byStr = Convert.FromBase64String(pToDecrypt);
            des.Key = Encoding.ASCII.GetBytes(sKey);
            des.IV = Encoding.ASCII.GetBytes(sKey);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(byStr, 0, byStr.Length);
            cs.FlushFinalBlock();
            return Encoding.Default.GetString(ms.ToArray());
        }

        /// <summary>
        /// True for reference types and for Nullable&lt;T&gt;; false for plain value types such as
        /// int.
        /// </summary>
        public static bool IsNullable(Type t)
        {
            return !t.IsValueType || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>));
        }

        /// <summary>
        /// Strips Nullable&lt;T&gt;: int? gives int, while int, string and a null type come back
        /// unchanged.
        /// </summary>
        public static Type GetCoreType(Type t)
        {
            if (t != null)
            {
                if (IsNullable(t))
                {
                    if (!t.IsValueType)
                    {
                        return t;
                    }
                    else
                    {
                        return Nullable.GetUnderlyingType(t);
                    }
                }
            }
            return t;
        }
    }
}
