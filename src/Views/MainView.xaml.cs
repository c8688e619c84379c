using System.Windows.Controls;
using System.Windows.Input;

namespace MivaLia.Views
{
    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// 触屏监听切换单选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mainRadioTouchDown(object sender, TouchEventArgs e)
        {
            // MainView.xaml's style wires this to every RadioButton's TouchDown, so a touch
            // selects the button before release.
            if (sender is RadioButton radioButton) radioButton.IsChecked = true;
        }
    }
}
