/*
 * Code-behind for the login view. Its constructor only builds the layout declared in XAML.
 */
using System.Windows.Controls;

namespace MivaLia.Views
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
