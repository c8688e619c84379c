/*
 * Asks for the configured security password before an action goes on. Confirm compares the entered
 * text with SystemConfig.SecurityPassword. A match sets DialogResult to true and closes the
 * dialog, a mismatch shows a message and leaves it open, and Cancel closes it with DialogResult
 * null.
 */
using ZallaVoGeneralLog.Extension;

using System;
using System.Windows;
using System.Windows.Controls;

namespace MivaLia.ViewModels
{
    public class SecurityDialogViewModel : Stylet.Screen
    {
        private bool? dialogResult;

        /// <summary>
        /// Set only privately: true after a correct password and null after Cancel; false is never
        /// set by this class.
        /// </summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            private set
            {
                if (Nullable.Equals(dialogResult, value))
                    return;
                dialogResult = value;
                OnPropertyChanged(nameof(DialogResult));
            }
        }

        public SecurityDialogViewModel(Common.CommonInfo info)
        {
            _commonInfo = info;
        }

        private string _tips;

        public string Tips
        {
            get { return _tips; }
            set
            {
                if (string.Equals(_tips, value, StringComparison.Ordinal))
                    return;
                SetAndNotify(ref _tips, value);
                OnPropertyChanged(nameof(Tips));
            }
        }

        private Common.CommonInfo _commonInfo;
        private string _password;
        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                    return;
                SetAndNotify(ref _password, value);
                OnPropertyChanged(nameof(Password));
            }
        }

        private bool isEnabledKeypad;

        public bool IsEnabledKeypad
        {
            get { return isEnabledKeypad; }
            set
            {
                if (isEnabledKeypad == value)
                    return;
                isEnabledKeypad = value;
                OnPropertyChanged(nameof(IsEnabledKeypad));
            }
        }


        /// <summary>
        /// Bound to the view's PasswordChanged event, since a PasswordBox's Password is not a
        /// bindable property. Each change copies the box's text into Password.
        /// </summary>
        public void PasswordChanged(object sender, RoutedEventArgs args)
        {
            PasswordBox pwdBox = sender as PasswordBox;
            Password = pwdBox.Password;
        }

        public void Confirm()
        {
            // Only null counts as no input. Once the box has raised PasswordChanged, even an
            // emptied box gives a string, and that string goes on to the comparison.
            if (Password == null)
            {
                ZallavoControl.Controls.MessageBox.Show(ZallavoControl.Language.LangGet.GetMessage("PleaseEnterPassword"));
            }
            else
            {
                // Ordinal, case-sensitive comparison with the configured password.
                bool success = Password == _commonInfo.SystemConfig.SecurityPassword;
                if (!success)
                {
                    string info = ZallavoControl.Language.LangGet.GetMessage("ChangePasswordErrorOldPwdWrong");
                    ZallavoControl.Controls.MessageBox.Show(info);
                }
                else
                {
                    DialogResult = success;
                    RequestClose();
                }
            }
        }
        public void Cancel()
        {
            DialogResult = null;
            RequestClose();
        }
    }
}
