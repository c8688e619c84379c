using MivaLia.Core.Interfaces;
using MivaLia.UserManager.ViewModels;
using ZallavoControl.Controls;
using System.Windows.Controls;

namespace MivaLia.UserManager.Views
{
    /// <summary>
    /// ChangePasswordView.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordView : CommonWindow
    {
    }
}
