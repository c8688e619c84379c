/*
 * Code-behind for the user-management window, a CommonWindow whose constructor only builds the
 * element tree from XAML.
 */
using MivaLia.Core.Interfaces;
using MivaLia.UserManager.ViewModels;
using System.Windows;
using System.Windows.Controls;
using ZallavoControl.Controls;

namespace MivaLia.UserManager.Views
{
    /// <summary>
    /// UserManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class UserManagerView : CommonWindow
    {
        public UserManagerView()
        {
            
            InitializeComponent();
        }
    }
}
