// Stand-in for the vendor WPF control library ZallavoControl (not served here): its PasswordBox, a Control around
// a WPF password box (no TextBox, so the interaction log never sees the text). PasswordChar is the typed text;
// PasswordChanged is raised on every change.
using System.Windows;
using System.Windows.Controls;

namespace ZallavoControl.Controls
{
    public class PasswordBox : Control
    {
        public static readonly RoutedEvent PasswordChangedEvent = EventManager.RegisterRoutedEvent(
            "PasswordChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PasswordBox));

        private static readonly ControlTemplate template = new ControlTemplate(typeof(PasswordBox))
        {
            VisualTree = new FrameworkElementFactory(typeof(System.Windows.Controls.PasswordBox), "PART_Box")
        };

        private System.Windows.Controls.PasswordBox box;

        static PasswordBox()
        {
            FocusableProperty.OverrideMetadata(typeof(PasswordBox), new FrameworkPropertyMetadata(false));
        }

        public PasswordBox()
        {
            Template = template;
        }

        public event RoutedEventHandler PasswordChanged
        {
            add
            {
                AddHandler(PasswordChangedEvent, value);
            }
            remove
            {
                RemoveHandler(PasswordChangedEvent, value);
            }
        }

        public string PasswordChar
        {
            get { return box == null ? string.Empty : box.Password; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            box = GetTemplateChild("PART_Box") as System.Windows.Controls.PasswordBox;
            if (box != null)
            {
                box.PasswordChanged += (s, e) =>
                {
                    // The inner box's event stops here; this control raises its own.
                    e.Handled = true;
                    RaiseEvent(new RoutedEventArgs(PasswordChangedEvent, this));
                };
            }
        }
    }
}
