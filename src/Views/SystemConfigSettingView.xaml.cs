/*
 * Code-behind for a user control; its constructor only calls InitializeComponent, which builds the
 * element tree declared in its XAML.
 */
using ZallavoControl.Controls;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MivaLia.Views
{
    /// <summary>
    /// SystemConfigSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SystemConfigSettingView : UserControl
    {
        public SystemConfigSettingView()
        {
            InitializeComponent();
        }
    }
}
