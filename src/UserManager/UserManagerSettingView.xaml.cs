/*
 * Code-behind for the settings control; the constructor only builds its XAML-defined element tree.
 */
using MivaLia.UserManager.ViewModels;
using MivaLia.UserManager.Views;
using System.Windows.Controls;

namespace MivaLia.UserManager
{
    public partial class UserManagerSettingView : UserControl
    {
        public UserManagerSettingView()
        {
            InitializeComponent();
        }
    }
}
