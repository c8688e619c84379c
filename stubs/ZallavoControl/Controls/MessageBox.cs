// Stand-in for the vendor WPF control library ZallavoControl (not served here): its MessageBox, with the
// overloads the shell calls. Every non-empty text is shown; WPF's message box does the work.
using System.Linq;
using System.Windows;

namespace ZallavoControl.Controls
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string text)
        {
            return Show(text, string.Empty);
        }

        public static MessageBoxResult Show(string text, string caption)
        {
            return System.Windows.MessageBox.Show(text ?? string.Empty, caption ?? string.Empty, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string text, string text2, string title)
        {
            return System.Windows.MessageBox.Show(Join(text, text2), title ?? string.Empty, MessageBoxButton.OKCancel);
        }

        public static MessageBoxResult Show(string detail, string text, string title, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(Join(text, detail), title ?? string.Empty, button, icon);
        }

        private static string Join(params string[] texts)
        {
            return string.Join("\n", texts.Where(t => !string.IsNullOrEmpty(t)));
        }
    }
}
