/*
 * Drives the change-password dialog. Password boxes push their text into properties through event
 * handlers. Confirm checks inputs in a fixed order, stops at the first failure, and shows a
 * localized message. Only after every check passes does it call the user manager and close the
 * dialog with a true result.
 */
using MivaLia.Core.Interfaces;
using MivaLia.Core.Tools;
using ZallavoControl.Language;
using Stylet;
using StyletIoC;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace MivaLia.UserManager.ViewModels
{
    public class ChangePasswordViewModel : Screen
    {
        IUserManager userManager;

        /// <summary>
        /// Nothing in this class assigns it; it is passed as is to CheckPassword and
        /// ChangePassword.
        /// </summary>
        private string userName = null;
        public string UserName
        {
            get { return userName; }
            set
            {
                if (string.Equals(userName, value, StringComparison.Ordinal)) return;
                userName = value;
                OnPropertyChanged();
            }
        }

        private string oldPassword;
        public string OldPassword
        {
            get { return oldPassword; }
            set
            {
                if (string.Equals(oldPassword, value, StringComparison.Ordinal)) return;
                oldPassword = value;
                OnPropertyChanged();
            }
        }

        private string newPassword;
        public string NewPassword
        {
            get { return newPassword; }
            set
            {
                if (string.Equals(newPassword, value, StringComparison.Ordinal)) return;
                newPassword = value;
                OnPropertyChanged();
            }
        }


        private string confirmNewPassword;
        public string ConfirmNewPassword
        {
            get { return confirmNewPassword; }
            set
            {
                if (string.Equals(confirmNewPassword, value, StringComparison.Ordinal)) return;
                confirmNewPassword = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When false, an empty or wrong old password is accepted. OldPassword is still passed to
        /// ChangePassword.
        /// </summary>
        private bool isCheckOldPassword = false;
        /// <summary>
        /// 验证标志
        /// </summary>
        public bool IsCheckOldPassword
        {
            get { return isCheckOldPassword; }
            set
            {
                if (isCheckOldPassword == value) return;
                isCheckOldPassword = value;
                OnPropertyChanged();
            }
        }

        private bool isError = false;
        /// <summary>
        /// 是否出错
        /// </summary>
        public bool IsError
        {
            get { return isError; }
            set
            {
                if (isError == value) return;
                isError = value;
                OnPropertyChanged();
            }
        }


        private string errorStr;
        public string ErrorStr
        {
            get { return errorStr; }
            set
            {
                if (string.Equals(errorStr, value, StringComparison.Ordinal)) return;
                errorStr = value;
                OnPropertyChanged();
            }
        }

        private bool isEnabledKeypad = false;
        /// <summary>
        /// 启用键盘
        /// </summary>
        public bool IsEnabledKeypad
        {
            get
            {
                return isEnabledKeypad;
            }
            set
            {
                if (isEnabledKeypad == value) return;
                isEnabledKeypad = value;
                OnPropertyChanged();
            }
        }

        public ChangePasswordViewModel(IUserManager userManager)
        {
            this.userManager = userManager;
            // Read once when the dialog is built; later setting changes do not affect an open
            // dialog.
            IsEnabledKeypad = userManager.GetIsEnabledKeypad();
        }

        public void Confirm()
        {
            // The checks run in this order, so an empty old password is reported even when the new
            // one is also invalid.
            if (string.IsNullOrEmpty(OldPassword) && IsCheckOldPassword)
            {
                IsError = true;
                ErrorStr = LangGet.GetMessage("ChangePasswordErrorPwdEmpty");
            }
            else if (string.IsNullOrEmpty(NewPassword) || (!VerifyNewPassword()))
            {
                IsError = true;
                ErrorStr = LangGet.GetMessage("ChangePasswordErrorPwdWrongFormat");
            }
            else if (NewPassword != ConfirmNewPassword)
            {
                IsError = true;
                ErrorStr = LangGet.GetMessage("ChangePasswordErrorPwdInconsistent");
            }
            else
            {
                if (IsCheckOldPassword)
                {
                    bool checkResult = userManager.CheckPassword(UserName, OldPassword);

                    if (!checkResult)
                    {
                        IsError = true;
                        ErrorStr = LangGet.GetMessage("ChangePasswordErrorOldPwdWrong");
                        // Returning here keeps the dialog open with the error shown and skips the
                        // change call.
                        return;
                    }
                }
                userManager.ChangePassword(UserName, OldPassword, NewPassword);

                // The dialog closes with a result of true only after a successful change call.
                // Every error path leaves it open.
                RequestClose(true);
            }
        }

        public void Cancel()
        {
            // Closes without a result, unlike the true result Confirm gives after a change.
            RequestClose();
        }

        //改变OldPassword
        public void OldPasswordChanged(object sender, RoutedEventArgs e)
        {
            // These handlers exist because PasswordBox.Password is not a bindable dependency
            // property, so the view must push its text in.
            var passwordBox = sender as PasswordBox;
            OldPassword = passwordBox.Password;
        }

        //改变NewPassword
        public void NewPasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            NewPassword = passwordBox.Password;
        }

        //改变ConfirmNewPassword
        public void ConfirmNewPasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            ConfirmNewPassword = passwordBox.Password;
        }
        private bool VerifyNewPassword()
        {
            return pwReg.IsMatch(NewPassword);
        }
        /// <summary>
        /// Allows 2 to 20 characters from the printable ASCII range '!' to '~', which already
        /// covers the letters and digits. "ab" passes, while "a", a 21-character string, any space
        /// and any non-ASCII character fail.
        /// </summary>
        static readonly Regex pwReg = new Regex(@"^[A-Za-z0-9!-~]{2,20}$", RegexOptions.Compiled);
    }
}
