/*
 * Collects an old password, a new password and its confirmation, and on Confirm checks them before
 * writing the new value into the injected CommonInfo.SystemConfig. PasswordBox.Password cannot be
 * data-bound in WPF, so the three *Changed handlers copy each box's text into its property.
 * Confirm runs three checks in order: the new password's format, then whether the two new entries
 * match, then the old password, but only when IsCheckOldPassword is set. The first check that
 * fails sets IsError and a localized ErrorStr and leaves the dialog open. On success the dialog
 * closes with a true result, which a caller showing it modally can test.
 */
using ZallavoControl.Language;
using ZallavoControl.Tools;
using MivaLia.Common;
using MivaLia.Core.Interfaces;
using MivaLia.Core.Tools;
using MivaLia.ViewModels;
using Stylet;
using StyletIoC;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using MivaLia.Models;
using System.Media;

namespace MivaLia.ViewModels
{
    public class ChangeSecurityPasswordViewModel : Screen
    {
        #region Properties
        /// <summary>
        /// Injected holder whose SystemConfig.SecurityPassword Confirm both compares against and
        /// overwrites, so a successful change lands on this instance.
        /// </summary>
        CommonInfo commonInfo;
        string oldPassword;
        public string OldPassword
        {
            get
            {
                return oldPassword;
            }

            set
            {
                // Ordinal comparison, so a notification is raised only when the text really
                // changes; the other string properties follow the same pattern.
                if (string.Equals(oldPassword, value, StringComparison.Ordinal))
                    return;
                oldPassword = value;
                OnPropertyChanged(nameof(OldPassword));
            }
        }

        string newPassword;
        public string NewPassword
        {
            get
            {
                return newPassword;
            }

            set
            {
                if (string.Equals(newPassword, value, StringComparison.Ordinal))
                    return;
                newPassword = value;
                OnPropertyChanged(nameof(NewPassword));
            }
        }

        string confirmNewPassword;
        public string ConfirmNewPassword
        {
            get
            {
                return confirmNewPassword;
            }

            set
            {
                if (string.Equals(confirmNewPassword, value, StringComparison.Ordinal))
                    return;
                confirmNewPassword = value;
                OnPropertyChanged(nameof(ConfirmNewPassword));
            }
        }

        /// <summary>
        /// When false, Confirm skips the old-password comparison entirely, so any OldPassword,
        /// including null, is accepted.
        /// </summary>
        bool isCheckOldPassword;
        public bool IsCheckOldPassword
        {
            get
            {
                return isCheckOldPassword;
            }

            set
            {
                if (isCheckOldPassword == value)
                    return;
                isCheckOldPassword = value;
                OnPropertyChanged(nameof(IsCheckOldPassword));
            }
        }

        bool isError;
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

        string errorStr;
        public string ErrorStr
        {
            get
            {
                return errorStr;
            }

            set
            {
                if (string.Equals(errorStr, value, StringComparison.Ordinal))
                    return;
                errorStr = value;
                OnPropertyChanged(nameof(ErrorStr));
            }
        }


        bool isEnabledKeypad = false;
        public bool IsEnabledKeypad
        {
            get { return isEnabledKeypad; }
            set {
                if (isEnabledKeypad == value)
                    return;
                isEnabledKeypad = value;
                OnPropertyChanged(nameof(IsEnabledKeypad));
            }
        }

        #endregion

        /// <summary>
        /// IsEnabledKeypad is read once here and is not refreshed later while the view model lives.
        /// </summary>
        public ChangeSecurityPasswordViewModel(IUserManager userManager, CommonInfo commonInfo)
        {
            this.commonInfo = commonInfo;
            //启用键盘
            IsEnabledKeypad = userManager.GetIsEnabledKeypad();

        }

        #region Methods
        /// <summary>
        /// The character class !-~ spans the printable ASCII range from '!' to '~', which excludes
        /// space, and the length must be 2 to 20. For example "ab" and "P@ss1" match, while "a"
        /// (too short) and "my pw" (contains a space) do not.
        /// </summary>
        private static readonly Regex pwReg = new Regex("^[A-Za-z0-9!-~]{2,20}$", RegexOptions.Compiled);
        private bool  VerifyNewPassword()
        {
            // Regex.IsMatch throws ArgumentNullException on null, so Confirm rules out an empty
            // NewPassword before calling this.
            return pwReg.IsMatch(NewPassword);
        }

        public void Confirm()
        {
            // The format check comes first, so a badly formed new password is reported even when
            // the confirmation also differs.
            if(string.IsNullOrEmpty(NewPassword)|| !VerifyNewPassword())
            {
                IsError = true;
                ErrorStr = LangGet.GetMessage("ChangePasswordErrorPwdWrongFormat");
                return;
            }
            else if(NewPassword != ConfirmNewPassword)
            {
                // NewPassword is known to be non-empty here, so a ConfirmNewPassword that was
                // never typed (null) counts as a mismatch.
                IsError = true;
                ErrorStr = LangGet.GetMessage("ChangePasswordErrorPwdInconsistent");
                return;
            }
            else
            {

                if (IsCheckOldPassword)
                {
                    // The comparison is ordinal and case-sensitive, and a null OldPassword matches
                    // only a null stored password.
                    var checkOldResult = this.commonInfo.SystemConfig.SecurityPassword == OldPassword;
                    if (!checkOldResult)
                    {
                        IsError = true;
                        ErrorStr = LangGet.GetMessage("ChangePasswordErrorNewPwdWrong");
                        return;
                    }
                }
                this.commonInfo.SystemConfig.SecurityPassword = NewPassword;
                // A true close result is what SystemConfigSettingViewModel.ChangeSecurityPassword
                // tests before it reads NewPassword.
                RequestClose(true);
            }
        }

        public void Cancel()
        {
            // Closes without a result, so a modal caller sees a value other than true and keeps
            // its current password.
            this.RequestClose();
        }

        public void OldPasswordChanged(object sender, RoutedEventArgs e)
        {
            // The handler must be attached to a WPF PasswordBox; any other sender makes pb null
            // and the next line throws.
            PasswordBox pb = sender as PasswordBox;
            OldPassword = pb.Password;
        }
        public void NewPasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pb = sender as PasswordBox;
            NewPassword = pb.Password;
        }
        public void ConfirmNewPasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pb = sender as PasswordBox;
            ConfirmNewPassword = pb.Password;
        }

        #endregion
    }
}
