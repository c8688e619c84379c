// Stand-in for the vendor WPF control library ZallavoControl (not served here): ParameterHelper, the events a
// parameter page offers: a parameter was edited (ParameterChanged), the edits were accepted (ValueAccepted).
using System;

namespace ZallavoControl.Tools
{
    public class ParameterHelper
    {
        public event EventHandler ParameterChanged;

        public event EventHandler ValueAccepted;
    }
}
