using MivaLia.Common;
using MivaLia.Core.Interfaces;
using MivaLia.Core.Tools;
using MivaLia.Models;
using MivaLia.ViewModels;
using Stylet;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using ZallavoControl.Controls;
using ZallavoControl.Tools;
using ZallaVoGeneralLog.Extension;

namespace MivaLia
{
    public partial class Bootstrapper
    {
        /// <summary>
        /// Runs once the container is built, before the root view model: points IoC at the container
        /// and fills CommonInfo from the layout OnStart read.
        /// </summary>
        protected override void Configure()
        {
            IoC.Container = Container;
            if (this.layout != null)
            {
                CommonInfo commonInfo = Container.Get<CommonInfo>();
                commonInfo.Layout = this.layout;
                commonInfo.Title = this.layout.Header?.Title;
                // LogoPath is a URI or a path under the program's folder; without one, the built-in logo.
                string logo = string.IsNullOrEmpty(this.layout.LogoPath) ? "pack://application:,,," + logoPath : this.layout.LogoPath;
                commonInfo.Logo = new BitmapImage(Uri.TryCreate(logo, UriKind.Absolute, out Uri logoUri) ? logoUri : new Uri(Path.Combine(ProjectManager.baseConfigPath, logo)));
                commonInfo.CompanyUrl = string.IsNullOrEmpty(this.layout.CompanyUrl) ? CompanyUrl : this.layout.CompanyUrl;
            }
        }

        /// <summary>
        /// Licence gate, last step of OnLaunch: a stored register code made for this machine passes;
        /// otherwise the register dialog must accept a code, which is then stored, or the program ends.
        /// </summary>
        private void CheckLicense()
        {
            string licensePath = Path.Combine(ProjectManager.baseConfigPath, "Configuration", "LicenseConfig.bin");
            LicenseConfig license = SerializerHelper.BinaryDeserialize<LicenseConfig>(licensePath);
            if (license?.RegisterCode != null && string.Equals(SecurityHelper.Decrypt(license.RegisterCode.Split('&')[0]), SecurityHelper.GetCpuInfo()))
            {
                return;
            }
            RegisterDialogViewModel register = IoC.Get<RegisterDialogViewModel>();
            Container.Get<IWindowManager>().ShowDialog(register);
            if (register.DialogResult == true)
            {
                SerializerHelper.BinarySerialize(new LicenseConfig { RegisterCode = register.RegisterCode }, licensePath);
                return;
            }
            // Closed without a valid code. Environment.Exit skips OnExit, so winlogon is resumed here.
            Container.Get<ProjectManager>().ResumeWinLogon();
            Application.Shutdown();
            Environment.Exit(0);
        }

        /// <summary>
        /// 打印用户操作日志--NumberBox
        /// </summary>
        private void LogNumberChanged(object sender, RoutedEventArgs e)
        {
            NumberBox numberBox = sender as NumberBox;
            // Logged only when the value changed, as for IntNumberBox.
            if (Container == null || numberBox.OldValue == numberBox.Value) { return; }

            string userName = Container.Get<IUserManager>().CurrentUserName;
            string path = FindPath(numberBox) + FindDataGridRowPath(numberBox);
            string tagName = numberBox.GetValue(TextBoxAttach.TagNameProperty).ToString();
            string str = string.Format("Number Changed  {0}: {1} OldValue: {2} NewValue: {3}\nPath: {6}\nUser: {4}\nTime: {5}",
                string.IsNullOrEmpty(tagName) ? "Name" : "TagName", (string.IsNullOrEmpty(tagName) ? numberBox.Name : tagName).PadRight(40, ' '),
                numberBox.OldValue, numberBox.Value, userName, DateTime.Now, path);
            DataGridColumnTagName = "";
            IsDataGridCellsPanelSelected = false;
            str.LogInfoWrite("Interactive");
        }
    }
}
