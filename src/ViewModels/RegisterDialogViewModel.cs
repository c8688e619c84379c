/*
 * Drives the licence registration dialog. On view load it fills MachineCode from
 * SecurityHelper.GetCpuInfo, and Copy places that code on the clipboard. Confirm accepts a
 * RegisterCode of exactly two '&'-separated parts; the first part, after SecurityHelper.Decrypt,
 * must equal MachineCode. On success it sets DialogResult to true and closes; each failure writes
 * a localized ErrorMessage and leaves the dialog open. MachineCode and RegisterCode are each
 * backed by a private lower-case property that raises change notifications under both names.
 */
using ZallavoControl.Language;
using MivaLia.Core.Tools;
using Stylet;
using StyletIoC;
using System;
using System.Windows;

namespace MivaLia.ViewModels
{
    public class RegisterDialogViewModel : Screen
    {
        #region Methods



        protected override void OnViewLoaded()
        {
            // MachineCode stays null until the view has loaded.
            MachineCode = SecurityHelper.GetCpuInfo();
        }

        public void Copy()
        {
            Clipboard.SetText(MachineCode);
        }
        public void Confirm()
        {
            // Only this branch sets IsError; the later failures change ErrorMessage alone.
            if (string.IsNullOrEmpty(RegisterCode))
            {
                IsError = true;
                ErrorMessage = LangGet.GetMessage("RegisterDialogViewRegisterCodeCannotEmpty");
                return;
            }

            // For example, "X&Y" splits into two parts and passes, while "X" or "X&Y&Z" fails;
            // only codes[0] takes part in the check below.
            var codes = RegisterCode.Split('&');
            if(codes.Length != 2)
            {
                ErrorMessage = LangGet.GetMessage("RegisterDialogViewRegisterCodeIncorrectFormat");
                return;
            }
            var machineCode = SecurityHelper.Decrypt(codes[0]);
            // Ordinal string equality between the decrypted first part and the code shown to the
            // user.
            if(MachineCode != machineCode)
            {
                ErrorMessage = LangGet.GetMessage("RegisterDialogViewMachineCodeMatchingFailed");
                return;
            }

            // Set before RequestClose, so a caller that reads DialogResult after the dialog closes
            // sees true.
            DialogResult = true;
            RequestClose();

        }
        public void Cancel()
        {
            // Cancelling registration ends the whole process rather than closing the dialog;
            // Environment.Exit follows Shutdown so the process stops immediately; it skips OnExit, so
            // winlogon, suspended by the system settings applied before the licence gate, is resumed here.
            IoC.Get<Common.ProjectManager>().ResumeWinLogon();
            App.Current.Shutdown();
            Environment.Exit(0);
        }
        #endregion

        #region Properties
        bool isError = false;
        public bool IsError 
        { 
            get => isError; 
            set 
            {
                if (isError == value)
                    return;
                isError = value;
                OnPropertyChanged(nameof(IsError));
            } 
        }

        /// <summary>
        /// Null until Confirm succeeds; the private setter means only this class can set it.
        /// </summary>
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

        string errorMessage;
        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }

            set
            {
                if (string.Equals(errorMessage, value, StringComparison.Ordinal))
                    return;
                errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        string machineCodeValue;
        /// <summary>
        /// Raises notifications under both names, so bindings to MachineCode refresh even when only
        /// this private property is assigned.
        /// </summary>
        string machineCode 
        {
            get => machineCodeValue;
            set
            {
                if (string.Equals(machineCodeValue, value, StringComparison.Ordinal))
                    return; 
                machineCodeValue = value;
                OnPropertyChanged(nameof(MachineCode));
                OnPropertyChanged(nameof(machineCode));
            }
        }
        /// <summary>
        /// The setter assigns through machineCode, which notifies MachineCode itself, so a real
        /// change raises MachineCode twice.
        /// </summary>
        public string MachineCode
        {
            get
            {
                return machineCode;
            }

            set
            {
                if (string.Equals(MachineCode, value, StringComparison.Ordinal))
                    return;
                machineCode = value;
                OnPropertyChanged(nameof(MachineCode));
            }
        }

        string registerCodeValue;
        string registerCode 
        {
            get => registerCodeValue; 
            set
            {
                if (string.Equals(registerCodeValue, value, StringComparison.Ordinal))
                    return;
                registerCodeValue = value;
                OnPropertyChanged(nameof(RegisterCode));
                OnPropertyChanged(nameof(registerCode));
            }
        }
        /// <summary>
        /// Same layering as MachineCode: the value is stored in registerCodeValue through the
        /// private registerCode property.
        /// </summary>
        public string RegisterCode
        {
            get
            {
                return registerCode;
            }

            set
            {
                if (string.Equals(RegisterCode, value, StringComparison.Ordinal))
                    return;
                registerCode = value;
                OnPropertyChanged(nameof(RegisterCode));
            }
        }
        #endregion
    }

}
