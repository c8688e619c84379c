/*
 * Backs the login screen: the constructor fills bindable user names, title, logo and company URL,
 * subscribes to the event aggregator and publishes a ViewEvent. Each view load reloads the user
 * list, selects the first name and reads the visitor and keypad switches. On the first load only,
 * it may start a delayed visitor login. Password handlers copy typed text into Password, and Login
 * or the Return key hands name and password to the user manager, setting IsError when that fails.
 * LoginEvent messages look up a user by card number and log that user in without a password.
 */
using MivaLia.Common;
using MivaLia.Core.Interfaces;
using MivaLia.Core.Models;
using MivaLia.Views;
using Stylet;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MivaLia.ViewModels
{
    /// <summary>
    /// Exported for MEF composition; Screen supplies the view lifecycle hooks such as OnViewLoaded
    /// and the property-change notification used below.
    /// </summary>
    [Export]
    public class LoginViewModel : Screen, IHandle<LoginEvent>
    {
        private IUserManager userManager;

        /// <summary>
        /// Bool value that triggers the wrong password message when true.
        /// </summary>
        public bool isError;
        /// <summary>
        /// The setter raises a change notification only when the value really differs; every bound
        /// property below follows the same guard pattern.
        /// </summary>
        public bool IsError
        {
            get { return isError; }
            set
            {
                if (isError == value)
                    return;

                isError = value;
                NotifyOfPropertyChange(() => IsError);
            }
        }

        private String selectedUserName;
        public String SelectedUserName
        {
            get { return selectedUserName; }
            set
            {
                if (String.Equals(selectedUserName, value, StringComparison.Ordinal))
                    return;

                selectedUserName = value;
                NotifyOfPropertyChange(() => SelectedUserName);
            }
        }

        private ObservableCollection<String> userNames;
        public ObservableCollection<String> UserNames
        {
            get { return userNames; }
            set
            {
                if (Equals(userNames, value))
                    return;

                userNames = value;
                NotifyOfPropertyChange(() => UserNames);
            }
        }

        private String password;
        public String Password
        {
            get { return password; }
            set
            {
                if (String.Equals(password, value, StringComparison.Ordinal))
                    return;

                password = value;
                NotifyOfPropertyChange(() => Password);
            }
        }

        private String title;
        public String Title
        {
            get { return title; }
            set
            {
                if (String.Equals(title, value, StringComparison.Ordinal))
                    return;

                title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        private ImageSource logo;
        public ImageSource Logo
        {
            get { return logo; }
            set
            {
                if (Equals(logo, value))
                    return;

                logo = value;
                NotifyOfPropertyChange(() => Logo);
            }
        }

        private String companyUrl;
        public String CompanyUrl
        {
            get { return companyUrl; }
            set
            {
                if (String.Equals(companyUrl, value, StringComparison.Ordinal))
                    return;

                companyUrl = value;
                NotifyOfPropertyChange(() => CompanyUrl);
            }
        }

        private bool isVisitorEnabled;
        public bool IsVisitorEnabled
        {
            get { return isVisitorEnabled; }
            set
            {
                if (isVisitorEnabled == value)
                    return;

                isVisitorEnabled = value;
                NotifyOfPropertyChange(() => IsVisitorEnabled);
            }
        }

        private bool isLoginKeypadEnabled;
        public bool IsLoginKeypadEnabled
        {
            get { return isLoginKeypadEnabled; }
            set
            {
                if (isLoginKeypadEnabled == value)
                    return;

                isLoginKeypadEnabled = value;
                NotifyOfPropertyChange(() => IsLoginKeypadEnabled);
            }
        }

        private string maintainInfo;
        public string MaintainInfo
        {
            get { return maintainInfo; }
            set
            {
                if (String.Equals(maintainInfo, value, StringComparison.Ordinal))
                    return;

                maintainInfo = value;
                NotifyOfPropertyChange(() => MaintainInfo);
            }
        }

        private IEventAggregator eventAggregator;

        /// <summary>
        /// Cleared on the first OnViewLoaded, so the automatic visitor login can be started at most
        /// once per instance.
        /// </summary>
        private bool isFirstLogin = true;

        /// <summary>
        /// The class of the login view model.
        /// </summary>
        /// <param name="userManager">The userManager interface.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="infos">The common information of the application.</param>
        public LoginViewModel(IUserManager userManager, IEventAggregator eventAggregator, CommonInfo infos)
        {
            SelectedUserName = null;

            this.userManager = userManager;
            this.eventAggregator = eventAggregator;

            // Passes true when the current role level is below Administrator, so the initial list
            // depends on who is signed in when the screen is built.
            UserNames = new BindableCollection<String>(userManager.GetAllUsers(!(userManager.CurrentRoleLevel >= (int)UserRoleLevel.Administrator)));
            Title = infos.Title;
            Logo = infos.Logo;
            CompanyUrl = infos.CompanyUrl;

            // Subscribing lets the aggregator deliver LoginEvent messages to Handle.
            this.eventAggregator.Subscribe(this);

            eventAggregator.Publish(new ViewEvent { Type = 0 });
        }

        /// <summary>
        /// Event when the view is loaded.
        /// </summary>
        protected override void OnViewLoaded()
        {
            // 更新所有用戶
            UserNames = new BindableCollection<String>(userManager.GetAllUsers(!(userManager.LastRoleLevel >= (int)UserRoleLevel.Administrator)));
            // Guards against an empty list; with no users, SelectedUserName keeps its earlier
            // value.
            if (UserNames.Count > 0)
            {
                SelectedUserName = UserNames[0];
            }
            IsVisitorEnabled = userManager.GetIsVisitorEnabled();
            IsLoginKeypadEnabled = userManager.GetIsLoginKeypadEnabled();

            // When the on-screen keypad is off, keyboard focus moves to the view's passwordBox so
            // typing lands there directly.
            if (!IsLoginKeypadEnabled)
            {
                PasswordBox passwordBox = (base.View as LoginView).passwordBox;
                Keyboard.Focus(passwordBox);
            }

            if (isFirstLogin)
            {
                isFirstLogin = false;

                // The visitor switch is read just above, so a change to it only affects the first
                // load.
                if (IsVisitorEnabled)
                {
                    // Waits about 400 ms on a background task before calling VisitorLogin, so
                    // OnViewLoaded returns first; IsError is then set from that task.
                    Task.Factory.StartNew(() =>
                    {
                        System.Threading.Thread.Sleep(400);
                        VisitorLogin();
                    });
                }
            }
        }

        /// <summary>
        /// Event when password is changed.
        /// </summary>
        /// <param name="sender">PasswordBox</param>
        public void PasswordChanged(object sender, RoutedEventArgs args)
        {
            // Copies the box's text into Password because the WPF PasswordBox exposes its Password
            // as a plain property rather than a bindable one.
            var passwordBox = sender as PasswordBox;
            Password = passwordBox.Password;
        }

        public void PasswordChanged_1(object sender, RoutedEventArgs args)
        {
            var pwdBox = sender as ZallavoControl.Controls.PasswordBox;
            Password = pwdBox.PasswordChar;
        }

        /// <summary>
        /// Event when user control key press has been release.
        /// </summary>
        /// <param name="sender">User Control</param>
        /// <param name="e">Event args.</param>
        public void OnUserControlKeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Return anywhere in the control submits, the same as clicking the login
            // button.
            if (e.Key == Key.Return)
                Login();
        }

        /// <summary>
        /// Event when the login button is clicked.
        /// </summary>
        public void Login()
        {

            // An empty user name or password sets the error flag without calling the user manager.
            if (String.IsNullOrEmpty(SelectedUserName) || String.IsNullOrEmpty(Password))
            {
                IsError = true;
                return;
            }

            bool success = userManager.Login(SelectedUserName, Password);
            // Password is cleared after every attempt, whether it succeeded or not; IsError then
            // reflects the result.
            Password = null;
            IsError = !success;
        }

        public void VisitorLogin()
        {
            // Visitor login takes no name or password; a failed result sets the same error flag as
            // a failed normal login.
            bool success = userManager.VisitorLogin();
            IsError = !success;
        }

        public void Handle(LoginEvent message)
        {
            // A message with an empty login name is ignored.
            if (string.IsNullOrEmpty(message.LoginName))
                return;
            // CardNo -> User Name
            string userName = null;
            DataTable allUsers = userManager.GetAllUserInfos(false);
            // Scans all user rows for a CardNo equal to LoginName, skipping rows whose CardNo is
            // empty; the first match wins. For example, LoginName "123" and a row with CardNo
            // "123" give that row's Name.
            foreach (DataRow row in allUsers.Rows)
            {
                if (!string.IsNullOrEmpty(row["CardNo"].ToString()))
                {
                    if (message.LoginName == row["CardNo"].ToString())
                    {
                        userName = row["Name"].ToString();
                        break;
                    }
                }
            }

            // An unmatched card number results in no login.
            if (string.IsNullOrEmpty(userName))
                return;

            // 如果是目前登入的使用者，略過
            if (userManager.CurrentUserName == userName)
                return;

            // Logs in by name only, with no password, and leaves IsError unchanged.
            userManager.Login(userName);
        }
    }
}
