using System.Windows.Controls;

namespace MivaLia.Views
{
    /// <summary>
    /// ContentView.xaml 的交互逻辑
    /// </summary>
    public partial class ContentView : UserControl
    {
    }
}
