/*
 * Dialog view model that asks the signed-in user to enter their password again. The view forwards
 * PasswordBox edits to PasswordChanged. Confirm checks the password through the user manager taken
 * from the IoC container and closes with the result, while Cancel closes with a null result.
 */
using MivaLia.Common;
using MivaLia.Core.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using Stylet;
using StyletIoC;

namespace MivaLia.ViewModels
{
    public class CheckPasswordDialogViewModel : Screen
    {
        CommonInfo _commonInfo;
        private string _password;
        /// <summary>
        /// Resolved from the container when the instance is built, so IoC must be ready before this
        /// dialog is created, and a later change of user is not picked up.
        /// </summary>
        private string _userName = IoC.Get<IUserManager>().CurrentUserName;

        public bool? DialogResult
        {
            get => _dialogResult;
            private set
            {
                if (Nullable.Equals(_dialogResult, value))
                    return;
                _dialogResult = value;
                OnPropertyChanged(nameof(this.DialogResult));
            }
        }

        private bool? _dialogResult = null;

        public string UserName
        {
            get => _userName;
            set
            {
                if (string.Equals(_userName, value, System.StringComparison.Ordinal))
                    return;
                SetAndNotify(ref this._userName, value);
                OnPropertyChanged(nameof(this.UserName));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (string.Equals(_password, value, System.StringComparison.Ordinal))
                    return;
                SetAndNotify(ref this._password, value);
                OnPropertyChanged(nameof(this.Password));
            }
        }

        public CheckPasswordDialogViewModel()
        {
        }

        public void PasswordChanged(object sender, RoutedEventArgs args)
        {
            // WPF's PasswordBox.Password cannot be data-bound, so the view wires this handler to
            // copy the text on each edit. The sender must be a PasswordBox, or passwordBox is null
            // and the next line throws.
            PasswordBox passwordBox = sender as PasswordBox;
            Password = passwordBox.Password;
        }

        public void Confirm()
        {
            // Checks the typed password against the signed-in user, whatever the name field holds.
            var isCorrect = IoC.Get<IUserManager>().CheckPassword(IoC.Get<IUserManager>().CurrentUserName, Password);
            // DialogResult becomes true or false here; only Cancel leaves it null.
            DialogResult = isCorrect;

            // The same bool goes to whoever showed the dialog, so the caller sees exactly the
            // outcome of the password check.
            RequestClose(isCorrect);
        }

        public void Cancel()
        {
            DialogResult = null;
            RequestClose();
        }
    }
}
