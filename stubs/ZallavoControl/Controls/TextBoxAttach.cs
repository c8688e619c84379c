// Stand-in for the vendor WPF control library ZallavoControl (not served here): the TagName attached property
// that names a control in the shell's interaction log. Default "", never null.
using System.Windows;

namespace ZallavoControl.Controls
{
    public static class TextBoxAttach
    {
        public static readonly DependencyProperty TagNameProperty = DependencyProperty.RegisterAttached(
            "TagName", typeof(string), typeof(TextBoxAttach), new PropertyMetadata(string.Empty, null, (d, v) => v ?? string.Empty));

        public static string GetTagName(DependencyObject element)
        {
            return (string)element.GetValue(TagNameProperty);
        }

        public static void SetTagName(DependencyObject element, string value)
        {
            element.SetValue(TagNameProperty, value);
        }
    }
}
