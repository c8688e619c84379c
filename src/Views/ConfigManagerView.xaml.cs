/*
 * Code-behind for a window derived from CommonWindow; its constructor only calls
 * InitializeComponent, which builds the content declared in its XAML.
 */
using ZallavoControl.Controls;
using System.Windows;
using System.Windows.Controls;

namespace MivaLia.Views
{
    /// <summary>
    /// ConfigManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigManagerView : CommonWindow
    {
        public ConfigManagerView()
        {
            InitializeComponent();
        }
    }
}
