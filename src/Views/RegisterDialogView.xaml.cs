/*
 * Code-behind for a dialog based on CommonWindow whose constructor only loads its XAML content.
 */
using ZallavoControl.Controls;

namespace MivaLia.Views
{
    /// <summary>
    /// RegisterDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterDialogView : CommonWindow
    {
        public RegisterDialogView()
        {
            InitializeComponent();
        }
    }
}
