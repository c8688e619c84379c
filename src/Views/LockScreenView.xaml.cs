/*
 * Code-behind for a lock screen window that loads its XAML and then moves itself to the top-left
 * screen origin.
 */
using System.Windows;

namespace MivaLia.Views
{
    /// <summary>
    /// LockScreenView.xaml 的交互逻辑
    /// </summary>
    public partial class LockScreenView : Window
    {
        public LockScreenView()
        {
            InitializeComponent();
            this.Left = 0;
            this.Top = 0;
        }
    }
}
