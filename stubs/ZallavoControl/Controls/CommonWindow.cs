// Stand-in for the vendor WPF control library ZallavoControl (not served here): CommonWindow, the plain window
// at the root of the shell's dialog views.
using System.Windows;

namespace ZallavoControl.Controls
{
    public class CommonWindow : Window
    {
        public CommonWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }
}
