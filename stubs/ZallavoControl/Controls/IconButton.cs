// Stand-in for the vendor WPF control library ZallavoControl (not served here): IconButton, a clickable content
// area. Not a ButtonBase, so its MouseDown and MouseUp events reach the view model's handlers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZallavoControl.Controls
{
    public class IconButton : ContentControl
    {
        private static readonly ControlTemplate template = CreateTemplate();

        public IconButton()
        {
            // A transparent background makes the whole area take clicks.
            Background = Brushes.Transparent;
            Template = template;
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            return new ControlTemplate(typeof(IconButton)) { VisualTree = border };
        }
    }
}
