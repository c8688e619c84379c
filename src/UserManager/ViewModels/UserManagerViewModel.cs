/*
 * Backs a user-management dialog. It loads the users visible to the current role into a DataTable
 * keyed by name, and its cell-edit handlers check names, card numbers and roles as the grid edits
 * them. Adds, deletes and password changes are held as DataRow states, and nothing reaches
 * userManager until Confirm walks GetChanges and calls SetUserInfo, AddUser or DeleteUser; Cancel
 * only closes. Init must run, on view load, before the handlers, because Rows.Find and
 * Rows.Contains need the Name primary key it sets. Login events of type 1 feed InputInfo, which
 * can fill a card number.
 */
using ZallavoControl.Controls;
using ZallavoControl.Language;
using MivaLia.Core.Events;
using MivaLia.Core.Interfaces;
using MivaLia.EventModels;
using MivaLia.GlobalConfig;
using MivaLia.ViewModels;
using Stylet;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MessageBox = ZallavoControl.Controls.MessageBox;

namespace MivaLia.UserManager.ViewModels
{
    public class UserManagerViewModel : Screen, IHandle<LoginEvent>
    {
        private string selectedUserName;

        public string SelectedUserName
        {
            get { return selectedUserName; }
            set
            {
                if (string.Equals(selectedUserName, value, StringComparison.Ordinal))
                    return;
                selectedUserName = value;
                // Also raises CanEditAndDeleteUser, because that property is computed from this
                // name and has no setter of its own to notify.
                OnPropertyChanged(nameof(CanEditAndDeleteUser));
                OnPropertyChanged(nameof(SelectedUserName));
            }
        }

        /// <summary>
        /// Column names of the user tables. The grid's SortMemberPath values are compared with
        /// these to tell which column an edit belongs to.
        /// </summary>
        private static readonly string user_Name = "Name";
        private static readonly string user_Password = "Password";
        private static readonly string user_LastLoginTime = "LastLoginTime";
        private static readonly string user_Role = "Role";
        private static readonly string user_CardNo = "CardNo";
        private static readonly string user_Level = "Level";
        /// <summary>
        /// Scratch value written by DeleteUser, ChangePassword and CheckIsDeleteOnly through
        /// int.TryParse, which stores 0 when the Level cell is empty or not a number. Each of them
        /// parses it again before reading it.
        /// </summary>
        private int selectedRoleLevel = 0;
        /// <summary>
        /// Level values compared with a row's Level column. DeleteUser keeps at least one user at
        /// each of these two levels, and ChangePassword sets IsCheckOldPassword only for level 0.
        /// </summary>
        private static readonly int adminRoleLevel = 0;
        private static readonly int engineerRoleLevel = 1;
        private IWindowManager windowManager;
        private IUserManager userManager;
        private IEventAggregator eventAggregator;

        /// <summary>
        /// Rows shown in the grid. After Init its Name column is unique and the primary key, and
        /// its RowState values record the pending edits that Confirm saves.
        /// </summary>
        private DataTable userInfos;

        public DataTable UserInfos
        {
            get { return userInfos; }
            set
            {
                if (Equals(userInfos, value))
                    return;
                userInfos = value;
                OnPropertyChanged(nameof(UserInfos));
            }
        }

        private DataTable allUserInfos;

        public DataTable AllUserInfos
        {
            get { return allUserInfos; }
            set
            {
                if (Equals(allUserInfos, value))
                    return;
                allUserInfos = value;
                OnPropertyChanged(nameof(AllUserInfos));
            }
        }

        /// <summary>
        /// Role id to role name, limited in Init to ids not below CurrentRoleId.
        /// PreparingCellForEdit offers it as the dropdown for rows whose role equals the current
        /// role.
        /// </summary>
        private Dictionary<int, string> roleList;

        public Dictionary<int, string> RoleList
        {
            get => roleList;
            set
            {
                if (Equals(roleList, value)) return;
                roleList = value;
                OnPropertyChanged(nameof(RoleList));
            }
        }

        private string _inputInfo;

        public string InputInfo
        {
            get => _inputInfo;
            set
            {
                if (string.Equals(_inputInfo, value, StringComparison.Ordinal))
                    return;
                // Past the equality check the value is new. A non-empty value, with a user
                // selected, is also tried as that user's card number, but SetCardNoAction writes
                // it only while a CardNo cell is being edited. Setting null or empty never touches
                // the table.
                if (!string.IsNullOrEmpty(value) && _inputInfo != value && !string.IsNullOrEmpty(SelectedUserName))
                {
                    SetCardNoAction(value);
                }

                _inputInfo = value;
                OnPropertyChanged(nameof(InputInfo));
            }
        }

        /// <summary>
        /// Set when a CardNo cell starts editing and cleared when any cell edit ends. Being
        /// volatile, each read sees the latest write from any thread.
        /// </summary>
        private volatile bool isEditCardNo = false;

        public UserManagerViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IUserManager userManager)
        {
            this.windowManager = windowManager;
            this.userManager = userManager;
            this.eventAggregator = eventAggregator;
            eventAggregator.Subscribe(this);
            eventAggregator.Publish(new ViewEvent() { Type = (int)ViewType.BeginDevicesUpdate }); //通知View编辑设备信息
            // One ChangePasswordViewModel instance is resolved here and reused for every
            // ChangePassword dialog. UserName, OldPassword and IsCheckOldPassword are reassigned
            // on each call.
            ChangePasswordVM = IoC.Get<ChangePasswordViewModel>();
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // The edit handlers depend on the tables and primary key that Init sets up once the
            // view has loaded.
            Init();
        }

        private void Init()
        {
            AllUserInfos = userManager.GetAllUserInfos(true);
            UserInfos = userManager.GetRoleUserInfos();
            if (UserInfos != null)
            {
                // Making Name the primary key lets Rows.Find and Rows.Contains look users up by
                // name. AcceptChanges then marks every loaded row Unchanged, so GetChanges in
                // Confirm returns only edits made in this dialog.
                UserInfos.Columns[user_Name].Unique = true;
                UserInfos.PrimaryKey = new DataColumn[] { UserInfos.Columns[user_Name] };
                UserInfos.AcceptChanges();
            }

            // Keeps roles whose id is not below the current role id. For example, with
            // CurrentRoleId 1 and roles 0, 1 and 2, the list holds 1 and 2.
            RoleList = userManager.GetAllRoleInfos().Where(r => r.Key >= userManager.CurrentRoleId)
                .ToDictionary(r => r.Key, r => r.Value);
        }

        private void SetCardNoAction(string cardNo)
        {
            // Dispatcher.Invoke runs the update on the UI thread and waits for it, so the bound
            // table is changed on that thread whichever thread set InputInfo.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The row is found through the primary key by SelectedUserName. Input arriving
                // outside a CardNo edit is not written.
                var row = UserInfos.Rows.Find(SelectedUserName);
                if (row != null && isEditCardNo)
                {
                    row[user_CardNo] = cardNo;
                }
            });
        }

        /// <summary>
        /// Names are 2 to 20 characters: a letter, underscore or CJK ideograph in the given range,
        /// then 1 to 19 of those or digits. For example, "ab" and "user_1" match, while "a" (too
        /// short) and "1ab" (starts with a digit) do not.
        /// </summary>
        private static readonly Regex userReg = new Regex("^[A-Za-z_一-龥][A-Za-z0-9_一-龥]{1,19}$", RegexOptions.Compiled);

        private bool VerifyUserName(string name)
        {
            return userReg.IsMatch(name);
        }

        /// <summary>
        /// Tries NewUser, then NewUser0, NewUser1 and so on, until Rows.Contains finds no row with
        /// that key. For example, with NewUser and NewUser0 present it returns NewUser1. SpinUntil
        /// has no timeout here, so the loop ends only when a free name is found.
        /// </summary>
        private string GetUniqueName()
        {
            int count = 0;
            var tempName = "NewUser";
            SpinWait.SpinUntil(() =>
            {
                if (!UserInfos.Rows.Contains(tempName))
                {
                    return true;
                }
                tempName = $"NewUser{count++}";
                return false;

            });
            return tempName;
        }

        private bool isSelectUser = false;

        public bool IsSelectUser
        {
            get => isSelectUser;
            set
            {
                if (isSelectUser == value) return;
                isSelectUser = value;
                OnPropertyChanged(nameof(IsSelectUser));
            }
        }

        public bool CanEditAndDeleteUser
        {
            get { return !string.IsNullOrEmpty(SelectedUserName); }
        }

        /// <summary>
        /// Wired to the grid's BeginningEdit. Only a CardNo cell sets isEditCardNo, so
        /// SetCardNoAction writes input into a row only during that edit.
        /// </summary>
        public void BeginEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (e.Column.SortMemberPath.ToString() == user_CardNo)
            {
                isEditCardNo = true;
            }
        }

        //此处对刷卡绑定进行检测
        public void CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Cleared first, so input arriving after any edit ends no longer writes a card number.
            isEditCardNo = false;
            var rowIndex = e.Row.GetIndex();
            // A rejected name is not cancelled. Instead, the editor text is reset to
            // SelectedUserName, which this handler changes only after both checks pass, and the
            // grid commits that text.
            if (e.Column.SortMemberPath.ToString() == user_Name)
            {
                var newName = e.EditingElement.GetValue(TextBox.TextProperty) as string;
                if (!VerifyUserName(newName))
                {
                    // GetIsEnabledMessageBox chooses between a modal MessageBox and publishing the
                    // text as an EquipmentShowMessageChanged event. The same choice repeats for
                    // each refusal message in this class.
                    if (userManager.GetIsEnabledMessageBox())
                    {
                        MessageBox.Show(LangGet.GetMessage("UserManagerNameFormat"),
                            LangGet.GetMessage("UserManagerIllegalName"),
                            LangGet.GetMessage("TipTitle"), MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                    else
                    {
                        eventAggregator.Publish(new EquipmentShowMessageChanged()
                        { Message = LangGet.GetMessage("UserManagerNameFormat") });
                    }
                    e.EditingElement.SetValue(TextBox.TextProperty, SelectedUserName);
                    return;
                }
                var row = (e.Row.Item as DataRowView).Row;
                if (row != null)
                {
                    // Rows marked Deleted are skipped, since reading their current value throws.
                    // The edited row is skipped too, so keeping its own name is not a duplicate.
                    var isDuplicate = false;
                    foreach (DataRow otherRow in UserInfos.Rows)
                    {
                        if (otherRow != row)
                        {
                            if (otherRow.RowState != DataRowState.Deleted)
                            {
                                if (otherRow[user_Name].ToString() == newName)
                                {
                                    isDuplicate = true;
                                }
                            }
                        }
                    }
                    if (isDuplicate)

                    {
                        if (userManager.GetIsEnabledMessageBox())
                        {
                            MessageBox.Show(LangGet.GetMessage("UserManagerSameName"),
                                LangGet.GetMessage("UserManagerChangeUserNameFail"),
                                LangGet.GetMessage("TipTitle"), MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                        }
                        else
                        {
                            eventAggregator.Publish(new EquipmentShowMessageChanged()
                            { Message = LangGet.GetMessage("UserManagerSameName") });
                        }
                        e.EditingElement.SetValue(TextBox.TextProperty, SelectedUserName);
                        return;
                    }
                }
                // Keeps SelectedUserName equal to the row's new name, because the role edit,
                // DeleteUser and ChangePassword find the row by it through Rows.Find.
                SelectedUserName = newName;
            }
            if (e.Column.SortMemberPath.ToString() == user_CardNo)
            {
                var newCardNo = e.EditingElement.GetValue(TextBox.TextProperty) as string;
                // Over 50 characters, the editor text is cut to the first 50 and committed that
                // way. This path returns before the duplicate check.
                if (newCardNo.Length > 50)
                {
                    if (userManager.GetIsEnabledMessageBox())
                    {
                        MessageBox.Show(LangGet.GetMessage("UserManagerCardNoFormat"),
                            LangGet.GetMessage("UserManagerIllegalCardNo"),
                            LangGet.GetMessage("TipTitle"), MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                    else
                    {
                        eventAggregator.Publish(new EquipmentShowMessageChanged()
                        { Message = LangGet.GetMessage("UserManagerCardNoFormat") });
                    }
                    e.EditingElement.SetValue(TextBox.TextProperty, newCardNo.Substring(0, 50));
                    return;
                }
                var row = (e.Row.Item as DataRowView).Row;
                if (row != null)
                {
                    // Other rows with an empty card number are skipped, so any number of users may
                    // have none. A number that matches another user's clears the editor, which
                    // commits an empty card number.
                    var isDuplicate = false;
                    foreach (DataRow otherRow in UserInfos.Rows)
                    {
                        if (otherRow != row)
                        {
                            if (otherRow.RowState != DataRowState.Deleted)
                            {
                                if (otherRow[user_CardNo].ToString() != "")
                                {
                                    if (otherRow[user_CardNo].ToString() == newCardNo)
                                    {
                                        isDuplicate = true;
                                    }
                                }
                            }
                        }
                    }
                    if (isDuplicate)

                    {
                        if (userManager.GetIsEnabledMessageBox())
                        {
                            MessageBox.Show(LangGet.GetMessage("UserManagerSameCardNo"),
                                LangGet.GetMessage("UserManagerCardNoChangeFailed"),
                                LangGet.GetMessage("TipTitle"), MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                        }
                        else
                        {
                            eventAggregator.Publish(new EquipmentShowMessageChanged()
                            { Message = LangGet.GetMessage("UserManagerSameCardNo") });
                        }
                        e.EditingElement.SetValue(TextBox.TextProperty, "");
                        return;
                    }
                }
            }
            if (e.Column.SortMemberPath.ToString() == user_Role)
            {
                var rolePr = e.EditingElement.GetValue(ComboBox.TextProperty).ToString();
                // The role id is the dictionary key selected in the ComboBox. Level and Role are
                // written to the row here, so the level checks in DeleteUser and CheckIsDeleteOnly
                // see the new role before Confirm.
                var roleID = int.Parse(e.EditingElement.GetValue(Selector.SelectedValueProperty).ToString());

                var roleLevel = userManager.GetLeveByRoleID(roleID);
                var modRow = UserInfos.Rows.Find(SelectedUserName);
                modRow[user_Level] = roleLevel;
                modRow[user_Role] = roleID;
            }
        }

        public void PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            // Skips the first grid row. A user already at the current role may get any role from
            // RoleList; anyone else only ids strictly above it. For example, with CurrentRoleId 1,
            // a role-1 user can pick 1 or 2, but a role-2 user only 2 or higher.
            if (e.Row.GetIndex() > 0 && e.Column.SortMemberPath == user_Role)
            {
                var comboBox = e.EditingElement as ComboBox;
                var row = (e.Row.Item as DataRowView).Row;
                if ((int)row[user_Role] == userManager.CurrentRoleId)
                {
                    comboBox.ItemsSource = RoleList;
                }
                else
                {
                    comboBox.ItemsSource = userManager.GetAllRoleInfos().Where(r => r.Key > userManager.CurrentRoleId)
                        .ToDictionary(r => r.Key, r => r.Value);
                }
                // Opens the dropdown as soon as the cell enters edit mode.
                comboBox.IsDropDownOpen = true;
            }
        }

        //添加新用户
        public void AddUser()
        {
            // The new row gets a unique name, role id 2, a preset password and no last login time.
            // It stays in the table as Added until Confirm passes it to userManager.AddUser.
            var newRow = UserInfos.NewRow();
            newRow[user_Name] = GetUniqueName();
            newRow[user_Role] = 2;
            newRow[user_Password] = "000";
            newRow[user_LastLoginTime] = DBNull.Value;
            // Waits up to 500 ms for InputInfo to become non-empty, which Handle does for a login
            // event of type 1, and blocks the calling thread meanwhile. A value found becomes the
            // card number and InputInfo is cleared so it is not reused; otherwise the card number
            // copies the generated name.
            if (SpinWait.SpinUntil(() => !string.IsNullOrEmpty(InputInfo), TimeSpan.FromMilliseconds(500)))
            {
                newRow[user_CardNo] = InputInfo;
                InputInfo = null;
            }
            else
            {
                newRow[user_CardNo] = newRow[user_Name];
            }

            UserInfos.Rows.Add(newRow);
        }
        //删除用户
        public void DeleteUser()
        {
            var deleteUser = UserInfos.Rows.Find(SelectedUserName);
            if (deleteUser == null)
                return;
            // TryParse leaves 0 if the Level cell is empty or not a number.
            int.TryParse(deleteUser[user_Level]?.ToString(), out selectedRoleLevel);
            // Refuses when the current role id is not below the target's level. For example,
            // CurrentRoleId 1 may delete a level-2 user but not a level-1 or level-0 one. Only
            // after that are the last-admin and last-engineer rules checked, in that order.
            if (userManager.CurrentRoleId >= selectedRoleLevel)
            {
                if (userManager.GetIsEnabledMessageBox())
                {
                    MessageBox.Show(LangGet.GetMessage("HeaderViewModelRoleLevelLower"), LangGet.GetMessage("UserManagerVerificationFail"), LangGet.GetMessage("TipTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    eventAggregator.Publish(new EquipmentShowMessageChanged() { Message = LangGet.GetMessage("HeaderViewModelRoleLevelLower") });
                }
            }
            else if (CheckIsDeleteOnly(adminRoleLevel))
            {
                if (userManager.GetIsEnabledMessageBox())
                {
                    MessageBox.Show(LangGet.GetMessage("HeaderViewModelKeepLeastOneAdmin"), LangGet.GetMessage("UserManagerVerificationFail"), LangGet.GetMessage("TipTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    eventAggregator.Publish(new EquipmentShowMessageChanged() { Message = LangGet.GetMessage("HeaderViewModelKeepLeastOneAdmin") });
                }
            }
            else if (CheckIsDeleteOnly(engineerRoleLevel))
            {
                if (userManager.GetIsEnabledMessageBox())
                {
                    MessageBox.Show(LangGet.GetMessage("HeaderViewModelKeepLeastOneEngineer"), LangGet.GetMessage("UserManagerVerificationFail"), LangGet.GetMessage("TipTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    eventAggregator.Publish(new EquipmentShowMessageChanged() { Message = LangGet.GetMessage("HeaderViewModelKeepLeastOneEngineer") });
                }
            }
            else
            {
                // The confirmation always uses MessageBox, whatever GetIsEnabledMessageBox
                // returns.
                var result = MessageBox.Show("", LangGet.GetMessage("UserManagerDeleteMessage1", SelectedUserName),
                 "", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                if (result.Equals(MessageBoxResult.OK))
                {
                    // Delete marks a loaded row Deleted for Confirm to pass to DeleteUser. A row
                    // added in this dialog is removed from the table outright, so it never reaches
                    // the store.
                    deleteUser.Delete();
                    SelectedUserName = null;
                    selectedRoleLevel = -100;
                }
            }
        }

        private ChangePasswordViewModel changePasswordVM;

        public ChangePasswordViewModel ChangePasswordVM
        {
            get => changePasswordVM;
            set
            {
                if (Equals(changePasswordVM, value)) return;
                changePasswordVM = value;
                OnPropertyChanged(nameof(ChangePasswordVM));
            }
        }

        //修改密码
        public void ChangePassword()
        {
            if (SelectedUserName == null) return;
            var changepwUser = UserInfos.Rows.Find(SelectedUserName);
            if (changepwUser == null) return;
            int.TryParse(changepwUser[user_Level]?.ToString(), out selectedRoleLevel);
            // OldPassword is read from the table, so an unconfirmed earlier change counts as the
            // old password. A dialog result of true writes the new password into the row only, and
            // Confirm saves it.
            ChangePasswordVM.UserName = SelectedUserName;
            ChangePasswordVM.OldPassword = changepwUser[user_Password].ToString();
            ChangePasswordVM.IsCheckOldPassword = (selectedRoleLevel == adminRoleLevel);
            if (windowManager.ShowDialog(ChangePasswordVM) == true)
                changepwUser[user_Password] = ChangePasswordVM.NewPassword;
        }

        //查看密码
        public void ShowPassword()
        {
            if (SelectedUserName == null)
            {
                return;
            }
            // Reads a fresh table from the store instead of UserInfos, so the password shown is
            // the saved one and not any unconfirmed change. The primary key is set only so
            // Rows.Find can look up the name.
            DataTable tempUserInfos = userManager.GetAllUserInfos(true);
            if (tempUserInfos != null)
            {
                tempUserInfos.Columns[user_Name].Unique = true;
                tempUserInfos.PrimaryKey = new DataColumn[] { tempUserInfos.Columns[user_Name] };
                tempUserInfos.AcceptChanges();
            }
            var showUser = tempUserInfos?.Rows.Find(SelectedUserName);
            if (showUser == null)
            {
                return;
            }
            MessageBox.Show(LangGet.GetMessage("Password") + ":" + showUser[user_Password].ToString(), LangGet.GetMessage("UserName") + ":" + SelectedUserName);

        }
        //确定修改
        public void Confirm()//配置存储
        {
            // GetChanges returns a copy holding only Added, Modified and Deleted rows, or null
            // when there are none, in which case the dialog just closes.
            var changes = UserInfos.GetChanges();
            if (changes == null)
            {
                RequestClose();
                return;
            }
            // Every modified row, wherever it stands, is saved in one pass; backwards, so removing a
            // saved row skips none. A row that fails to save stays, and the switch below ignores it.
            for (int i = changes.Rows.Count - 1; i >= 0; i--)
            {
                var modifyRow = changes.Rows[i];
                if (modifyRow.RowState == DataRowState.Modified)
                {
                    // The == compares the two versions as object references: when they are the
                    // same object, null is passed as the password; otherwise the current text is
                    // passed. The original name identifies the user, and the current name is its
                    // possibly new name.
                    string newPassword = modifyRow[user_Password, DataRowVersion.Original] == modifyRow[user_Password, DataRowVersion.Current] ? null
                        : modifyRow[user_Password, DataRowVersion.Current].ToString();
                    var saved = userManager.SetUserInfo(modifyRow[user_Name, DataRowVersion.Original].ToString(),
                        modifyRow[user_Name, DataRowVersion.Current].ToString(), newPassword, (int)modifyRow[user_Role], modifyRow[user_CardNo].ToString());
                    if (saved)
                        changes.Rows.Remove(modifyRow);
                }
            }
            foreach (DataRow item in changes.Rows)
            {
                switch (item.RowState)
                {
                    case DataRowState.Added:
                        userManager.AddUser((string)item[user_Name], (string)item[user_Password], (int)item[user_Role], (string)item[user_CardNo]);
                        break;

                    // A Deleted row's current values cannot be read, so its name comes from the
                    // Original version.
                    case DataRowState.Deleted:
                        userManager.DeleteUser((string)item[user_Name, DataRowVersion.Original]);
                        break;
                }
            }
            // The dialog closes whether or not each save call succeeded.
            RequestClose();
        }

        //确定是不是只有一个工程师/管理员
        public bool CheckIsDeleteOnly(int level)
        {
            // Returns true only when the selected user is at the given level and is the sole
            // non-deleted row at that level. For example, with two level-0 users it returns false
            // and the delete may go on. Empty Level cells count as 0. It also overwrites
            // selectedRoleLevel with the selected user's level.
            var deleteUser = UserInfos.Rows.Find(SelectedUserName);
            int.TryParse(deleteUser[user_Level]?.ToString(), out selectedRoleLevel);
            if (selectedRoleLevel == level)//判断是否是该级的用户并统计剩余数
            {
                var levelCount = 0;
                foreach (DataRow item in UserInfos.Rows)
                {
                    if (item.RowState != DataRowState.Deleted)
                    {
                        int.TryParse(item[user_Level]?.ToString(), out int itemLevel);
                        if (itemLevel == level)
                        {
                            levelCount++;
                        }
                    }
                }
                if (levelCount == 1)//该级用户数为1，不删除
                {
                    return true;
                }
            }
            return false;//不是该级用户或是该级用户数大于1时，可以删除
        }

        //取消
        public void Cancel()
        {
            // Closes without writing anything, so edits held in UserInfos never reach the store.
            RequestClose();
        }

        //所选中的用户改变
        public void SelectedChanged()
        {
            if (!string.IsNullOrEmpty(SelectedUserName))
            {
                IsSelectUser = true;
            }
            else
            {
                IsSelectUser = false;
            }
        }

        public void Handle(LoginEvent message)
        {
            // Only events of type 1 are used. Their LoginName goes through InputInfo, which may
            // write it as the selected user's card number or let AddUser take it for a new user.
            if (message.Type != 1)
                return;
            InputInfo = message.LoginName;
        }
    }
}
