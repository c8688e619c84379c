using ZallavoControl.Controls;
using ZallaVoGeneralLog.Extension;
using System.Windows;

namespace MivaLia.Views
{
    /// <summary>
    /// CheckPasswordDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class CheckPasswordDialogView : CommonWindow
    {
    }
}
