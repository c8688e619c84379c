/*
 * Code-behind for a placeholder user control; its constructor only loads the XAML markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace MivaLia.Fake
{
    /// <summary>
    /// FakeView.xaml 的互動邏輯
    /// </summary>
    public partial class FakeView : UserControl
    {
        public FakeView()
        {
            InitializeComponent();
        }
    }
}
