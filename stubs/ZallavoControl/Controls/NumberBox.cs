// Stand-in for the vendor WPF control library ZallavoControl (not served here): NumberBox (double), IntNumberBox
// (int) and the NumericKeypad type. A number box edits its Value in the TextBox of its template: on GotFocus it
// keeps the value as OldValue, on LostFocus it takes the typed number (or restores the text), before the LostFocus
// event bubbles up to the box itself, so the box's LostFocus sees OldValue and the new Value.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ZallavoControl.Controls
{
    public class NumberBox : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumberBox),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumberBox)d).ShowValue()));

        private TextBox text;

        static NumberBox()
        {
            FocusableProperty.OverrideMetadata(typeof(NumberBox), new FrameworkPropertyMetadata(false));
        }

        public NumberBox()
        {
            Template = NumberEditor.Template;
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double OldValue { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            text = NumberEditor.Attach(this, () => OldValue = Value, Commit);
            ShowValue();
        }

        private void Commit(string typed)
        {
            double value;
            if (double.TryParse(typed, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                Value = value;
            }
            ShowValue();
        }

        private void ShowValue()
        {
            if (text != null)
            {
                text.Text = Value.ToString(CultureInfo.CurrentCulture);
            }
        }
    }

    public class IntNumberBox : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(IntNumberBox),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((IntNumberBox)d).ShowValue()));

        private TextBox text;

        static IntNumberBox()
        {
            FocusableProperty.OverrideMetadata(typeof(IntNumberBox), new FrameworkPropertyMetadata(false));
        }

        public IntNumberBox()
        {
            Template = NumberEditor.Template;
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int OldValue { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            text = NumberEditor.Attach(this, () => OldValue = Value, Commit);
            ShowValue();
        }

        private void Commit(string typed)
        {
            int value;
            if (int.TryParse(typed, NumberStyles.Integer, CultureInfo.CurrentCulture, out value))
            {
                Value = value;
            }
            ShowValue();
        }

        private void ShowValue()
        {
            if (text != null)
            {
                text.Text = Value.ToString(CultureInfo.CurrentCulture);
            }
        }
    }

    public class NumericKeypad : Control
    {
    }

    // The number boxes' template (one TextBox) and the wiring of that TextBox.
    internal static class NumberEditor
    {
        internal static readonly ControlTemplate Template = new ControlTemplate { VisualTree = new FrameworkElementFactory(typeof(TextBox), "PART_Text") };

        // Instance handlers on the TextBox run before the routed event reaches the box.
        internal static TextBox Attach(Control box, Action begin, Action<string> commit)
        {
            TextBox text = box.Template.FindName("PART_Text", box) as TextBox;
            if (text != null)
            {
                text.GotFocus += (s, e) => begin();
                text.LostFocus += (s, e) => commit(text.Text);
            }
            return text;
        }
    }
}
