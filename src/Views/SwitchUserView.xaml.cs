/*
 * Dialog based on CommonWindow that loads its XAML and then gives its password box keyboard focus.
 */
using ZallavoControl.Controls;
using System.Windows;
using System.Windows.Controls;

namespace MivaLia.Views
{
    /// <summary>
    /// SwitchUserView.xaml 的交互逻辑
    /// </summary>
    public partial class SwitchUserView : CommonWindow
    {
        public SwitchUserView()
        {
            InitializeComponent();
            // This call must come after InitializeComponent, because that call assigns
            // passwordBox.
            passwordBox.Focus();
        }
    }
}
