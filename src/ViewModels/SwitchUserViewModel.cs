/*
 * Drives the switch-user login dialog. On view load it fills UserNames from IUserManager, gives
 * keyboard focus to the view's password box, and reads whether visitor login and the login keypad
 * are enabled. Login needs both a selected name and a password. It closes every open window except
 * RootView and SwitchUserView, then calls userManager.Login and clears the password whatever the
 * outcome. A successful login closes the dialog and sends the Router back. VisitorLogin only
 * closes the dialog, and pressing Return in the view runs Login.
 */
using ZallavoControl.Language;
using MivaLia.Common;
using MivaLia.Core.Interfaces;
using MivaLia.Models;
using MivaLia.ViewModels;
using MivaLia.Views;
using Stylet;
using StyletIoC;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace MivaLia.ViewModels
{
    public class SwitchUserViewModel : Screen
    {
        //用户管理器
        IUserManager userManager;

        //错误提示
        bool isError;


        /// <summary>
        /// 重写构造函数
        /// </summary>
        /// <param name="userManager"></param>
        public SwitchUserViewModel(IUserManager userManager)
        {
            // Kept for the whole dialog lifetime: OnViewLoaded, Login and VisitorLogin all go
            // through it.
            this.userManager = userManager;
        }


        /// <summary>
        /// 窗口加载
        /// </summary>


        protected override void OnViewLoaded()
        {
            //根据账户等级 判断加载用户名
            List<string> list;
            // Role level 2 or above calls the parameterless GetAllUsers; for example, level 0 or 1
            // calls GetAllUsers(true) instead.
            if(userManager.CurrentRoleLevel >=2)
            {
                //大于管理员权限 加载列表可以不加访客
                list = userManager.GetAllUsers();
            }
            else
            {
                //加载列表包含访客
                list = userManager.GetAllUsers(true);
            }
            // Replaced with a new collection on every view load, so the list reflects the users
            // known at that moment.
            UserNames = new BindableCollection<string>(list);

            //设置密码框 自动聚焦 避免每次点击
            PasswordBox passwordBox = (this.View as SwitchUserView).passwordBox;

            // The focus is given here, after the view exists, so the user can type the password
            // without clicking the box first.
            Keyboard.Focus(passwordBox);

            // Both flags are read on every view load, not once in the constructor.
            IsVisitorEnabled = userManager.GetIsVisitorEnabled();
            IsKeyBordEnabled = userManager.GetIsLoginKeypadEnabled();
        }

        /// <summary>
        /// 登录按钮
        /// </summary>
        public void Login()
        {
            // An empty name or password sets IsError without calling the user manager and leaves
            // the other windows open.
            if (string.IsNullOrEmpty(SelectedUserName) || string.IsNullOrEmpty(Password))
            {
                IsError = true;
                return;
            }
            // The windows are closed before the login attempt, so they close even when the
            // credentials are then rejected.
            foreach (Window window in App.Current.Windows)
            {
                if (window.GetType() != typeof(RootView) && window.GetType() != typeof(SwitchUserView))
                {
                    window.Close();
                }
            }
            var result = userManager.Login(SelectedUserName, Password);
            // The password is cleared after every attempt, so a retry needs new input through a
            // PasswordChanged handler.
            Password = null;
            IsError = !result;
            //登录成功跳转到默认界面
            if (result)
            {
                // The dialog is closed before navigation, so the Router acts with the dialog
                // already gone.
                RequestClose();
                var router = IoC.Get<Router>();
                router.GoBack();
            }
        }


        /// <summary>
        /// 访客登录
        /// </summary>
        public void VisitorLogin()
        {
            // Unlike Login, this closes no other windows and does no Router navigation.
            var result = userManager.VisitorLogin();
            IsError = !result;
            if (result)
            {
                RequestClose();
            }
        }

        #region Properties


        bool? dialogResult;
        public bool? DialogResult
        {
            get => dialogResult;
            private set
            {
                if (dialogResult == value)
                    return;

                dialogResult = value;
                OnPropertyChanged(nameof(DialogResult));

            }
        }

        /// <summary>
        /// True after an empty-field attempt or a failed login, and false again after a successful
        /// one.
        /// </summary>
        public bool IsError
        {
            get
            {
                return isError;
            }

            set
            {
                if (isError == value)
                    return;
                isError = value;
                OnPropertyChanged(nameof(IsError));
            }
        }


        string selectedUserName;
        public string SelectedUserName
        {
            get
            {
                return selectedUserName;
            }

            set
            {
                if (string.Equals(selectedUserName, value, StringComparison.Ordinal))
                    return;
                selectedUserName = value;
                OnPropertyChanged(nameof(SelectedUserName));
            }
        }

        BindableCollection<string> userNames;
        public BindableCollection<string> UserNames
        {
            get
            {
                return userNames;
            }

            set
            {
                if (Equals(userNames, value))
                    return;
                userNames = value;
                OnPropertyChanged(nameof(UserNames));
            }
        }

        string password;
        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                if (string.Equals(password, value, StringComparison.Ordinal))
                    return;
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }


        string title;
        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }


        /// <summary>
        /// Copies the WPF PasswordBox text into Password; a sender of any other type makes pb null
        /// and throws.
        /// </summary>
        public void PasswordChanged(object sender, RoutedEventArgs args)
        {

            PasswordBox pb = sender as PasswordBox;
            Password = pb.Password;

        }



        public void PasswordChanged_1(object sender, RoutedEventArgs args)
        {

            ZallavoControl.Controls.PasswordBox pb = sender as ZallavoControl.Controls.PasswordBox;
            Password = pb.PasswordChar;

        }

        bool isVisitorEnabled;
        public bool IsVisitorEnabled
        {
            get
            {
                return isVisitorEnabled;
            }
            set
            {
                if (isVisitorEnabled == value)
                    return;

                isVisitorEnabled = value;
                OnPropertyChanged(nameof(IsVisitorEnabled));
            }
        }

        bool isKeyBordEnabled = false;
        public bool IsKeyBordEnabled
        {
            get { return isKeyBordEnabled; }
            set {
                if (isKeyBordEnabled == value)
                    return;

                isKeyBordEnabled = value;
                OnPropertyChanged(nameof(IsKeyBordEnabled));
            }
        }

        /// <summary>
        /// Login runs when the Return key is released, so it shares Login's empty-field and
        /// window-closing behavior.
        /// </summary>
        public void OnUserControlKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Login();
            }
        }

        #endregion

    }
}
