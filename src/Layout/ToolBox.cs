/*
 * A toolbox region from the layout XML whose only setting is the Target attribute. Changes reach
 * bindings through Stylet's PropertyChangedBase, and only when the text differs under ordinal
 * comparison.
 */
using Stylet;
using System.Xml.Serialization;

namespace MivaLia.Layout
{
    public class ToolBox : PropertyChangedBase
    {
        private string _target;

        [XmlAttribute]
        public string Target
        {
            get => _target;
            set
            {
                if (string.Equals(_target, value, System.StringComparison.Ordinal))
                    return;
                this._target = value;
                NotifyOfPropertyChange(nameof(ToolBox.Target));
            }
        }
    }
}
