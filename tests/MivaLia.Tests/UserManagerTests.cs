using MivaLia.Core.Common;
using MivaLia.Core.Events;
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace MivaLia.Tests
{
    public class UserManagerTests : ProgramFolder
    {
        // Update.sql seeds Admin, Engineer and Operator (levels 0, 1, 2), each with the password "000".
        private readonly MivaLia.UserManager.UserManager manager;

        public UserManagerTests()
        {
            manager = StartUserManager();
        }

        /// <summary>
        /// Fails when nothing was published, and when the last message is not a LoginStatusChanged.
        /// </summary>
        private LoginStatusChanged LastEvent => Assert.IsType<LoginStatusChanged>(Events.Published.Last());

        [Fact]
        public void LoginWithSeededUser()
        {
            Assert.True(manager.Login("Engineer", "000"));
            Assert.Equal(1, manager.CurrentRoleLevel);
            // Single means the login published exactly one message and StartUserManager published
            // none.
            LoginStatusChanged e = Assert.IsType<LoginStatusChanged>(Assert.Single(Events.Published));
            Assert.True(e.IsLogin);
            // For the seeded users, the role type has the same name as the user.
            Assert.Equal(("Engineer", 1, "Engineer"), (e.UserName, e.RoleId, e.RoleType));
        }

        [Fact]
        public void WrongEmptyOrUnknownLoginRefused()
        {
            // A wrong password, an empty password and an unknown user are all refused, set no
            // current user and publish nothing.
            Assert.False(manager.Login("Admin", "001"));
            Assert.False(manager.Login("Admin", ""));
            Assert.False(manager.Login("Nobody", "000"));
            Assert.Null(manager.CurrentUserName);
            Assert.Empty(Events.Published);
        }

        [Fact]
        public void CardLogin()
        {
            Assert.True(manager.SetUserInfo("Operator", "Operator", null, 2, "C-42"));
            // The login screen looks the card up among GetAllUserInfos(false) and signs its user in without password.
            DataRow row = manager.GetAllUserInfos(false).Select("CardNo = 'C-42'").Single();
            // A login with only a name needs no password.
            Assert.True(manager.Login((string)row["Name"]));
            Assert.Equal("Operator", LastEvent.UserName);
        }

        [Fact]
        public void VisitorLoginTakesAnOperatorLevelUserAndNeedsOne()
        {
            // The visitor login takes the seeded level-2 user.
            Assert.True(manager.VisitorLogin());
            Assert.Equal(("Operator", 2), (manager.CurrentUserName, manager.CurrentRoleId));
            Assert.True(LastEvent.IsLogin);
            manager.Logout();
            manager.DeleteUser("Operator");
            // With no level-2 user left, the visitor login fails.
            Assert.False(manager.VisitorLogin());
        }

        [Fact]
        public void Logout()
        {
            manager.Login("Engineer", "000");
            // Logout(true) sets IsMaintain on the event, and LastRoleLevel keeps the level of the
            // user who left (1).
            Assert.True(manager.Logout(true));
            Assert.Null(manager.CurrentUserName);
            Assert.Null(manager.CurrentRoleId);
            Assert.Equal(1, manager.LastRoleLevel);
            Assert.False(LastEvent.IsLogin);
            Assert.True(LastEvent.IsMaintain);
        }

        [Fact]
        public void AddEditAndDeleteUser()
        {
            // An empty card number is accepted.
            Assert.True(manager.AddUser("Tom", "t1", 2, ""));
            // A null password keeps the old one: after the rename, "t1" still logs in, but the old
            // name no longer does.
            Assert.True(manager.SetUserInfo("Tom", "Tim", null, 1, "C-7"));
            Assert.False(manager.Login("Tom", "t1"));
            Assert.True(manager.Login("Tim", "t1"));
            Assert.Equal(1, manager.CurrentRoleId);
            Assert.True(manager.SetUserInfo("Tim", "Tim", "t2", 1, "C-8"));
            Assert.True(manager.Login("Tim", "t2"));
            // The user page shows the stored passwords in clear.
            DataRow row = manager.GetAllUserInfos().Select("Name = 'Tim'").Single();
            Assert.Equal(("t2", "C-8"), (row["Password"], row["CardNo"]));
            Assert.True(manager.DeleteUser("Tim"));
            Assert.DoesNotContain("Tim", manager.GetAllUsers());
        }

        [Fact]
        public void UserEditsWithoutNameOrPasswordOrOntoATakenNameRefused()
        {
            // An empty password, an empty name, and a rename onto a taken name are each refused.
            Assert.False(manager.AddUser("Ann", "", 2, ""));
            Assert.False(manager.SetUserInfo("Operator", "", null, 2, ""));
            Assert.False(manager.SetUserInfo("Operator", "Engineer", null, 2, ""));
            // Nothing was changed. With false, the list leaves out Admin.
            Assert.Equal(new[] { "Engineer", "Operator" }, manager.GetAllUsers(false));
        }

        [Fact]
        public void ChangePasswordChecksTheOldOne()
        {
            // A wrong old password is refused, and so is an empty new one even when the old one is
            // right.
            Assert.False(manager.ChangePassword("Operator", "999", "111"));
            Assert.False(manager.ChangePassword("Operator", "000", ""));
            Assert.True(manager.ChangePassword("Operator", "000", "111"));
            Assert.False(manager.Login("Operator", "000"));
            Assert.True(manager.Login("Operator", "111"));
        }

        [Fact]
        public void RightsSetByAdminAndReadBackByTheRole()
        {
            manager.Login("Admin", "000");
            Assert.True(manager.SetControlRight("Start", 2, false, true));
            Assert.True(manager.SetControlRight("Stop", 2, true, true));
            // Setting a right again overwrites it rather than adding one, so the role has two
            // rights, not three.
            Assert.True(manager.SetControlRight("Stop", 2, false, false));
            manager.Login("Operator", "000");
            var rights = manager.GetCurrentRights();
            Assert.Equal(2, rights.Count);
            Assert.Equal(Tuple.Create<bool?, bool?>(false, true), rights["Start"]);
            Assert.Equal(Tuple.Create<bool?, bool?>(false, false), rights["Stop"]);
            // The first flag set for Start is false, so Start is disabled; Pause has no right of
            // its own and stays enabled.
            Assert.False(manager.GetControlIsEnabled("Start", 2));
            Assert.True(manager.GetControlIsEnabled("Pause", 2));
        }

        [Fact]
        public void RightsNeedAnAdminToSetAndASignedInUserToRead()
        {
            Assert.Null(manager.GetCurrentRights());
            // With no one signed in, even Pause, which has no right set, reads as disabled.
            Assert.False(manager.GetControlIsEnabled("Pause", 2));
            manager.Login("Engineer", "000");
            // Only an admin may set rights, so Start is left enabled for the engineer.
            Assert.False(manager.SetControlRight("Start", 2, false, false));
            Assert.True(manager.GetControlIsEnabled("Start", 2));
            manager.Login("Admin", "000");
            manager.SetControlRight("Start", 2, false, false);
            manager.Login("Engineer", "000");
            // A non-admin deletes a right only when the caller's own check allows it.
            Assert.False(manager.DeleteControlRight("Start", 2, () => false));
            // The refused delete leaves the right in place.
            Assert.NotNull(manager.GetRightById("Start", 2));
        }

        [Fact]
        public void UserRightHelperFollowsLoginAndLogout()
        {
            manager.Login("Admin", "000");
            manager.SetControlRight("Start", 0, false, true);
            // The list is a snapshot, so it must be refreshed after each login or logout; with no
            // one signed in it is empty.
            UserRightHelper.UpdateRightList();
            Assert.False(UserRightHelper.ControlRightList["Start"].Item1);
            manager.Logout();
            UserRightHelper.UpdateRightList();
            Assert.Empty(UserRightHelper.ControlRightList);
        }
    }
}
