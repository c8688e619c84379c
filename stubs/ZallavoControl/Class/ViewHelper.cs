// Stand-in for the vendor WPF control library ZallavoControl (not served here): ViewHelper.CloseWindow, closing
// the window that holds an element.
using System.Windows;

namespace ZallavoControl.Class
{
    public static class ViewHelper
    {
        public static void CloseWindow(UIElement element)
        {
            Window window = Window.GetWindow(element);
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
