/*
 * Code-behind for a user control whose construction consists only of loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MivaLia.Views
{
    /// <summary>
    /// SplashView.xaml 的交互逻辑
    /// </summary>
    public partial class SplashView : UserControl
    {
        public SplashView()
        {
            InitializeComponent();
        }
    }
}
