/*
 * Code-behind for a dialog window derived from CommonWindow; constructing it loads the XAML
 * content and does nothing more.
 */
using ZallavoControl.Controls;
using System.Windows;
using System.Windows.Controls;

namespace MivaLia.Views
{
    /// <summary>
    /// SecurityDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class SecurityDialogView : CommonWindow
    {
        public SecurityDialogView()
        {
            InitializeComponent();
        }
    }
}
