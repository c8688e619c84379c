/*
 * Maps the StatusBar element to a list of status lights. Each StatusLight takes its Name and
 * Binding from XML attributes, while Status is kept out of the XML and set at runtime. StatusLight
 * implements INotifyPropertyChanged itself and raises PropertyChanged only when a value really
 * changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using MivaLia.Core.Data;

namespace MivaLia.Layout
{
    public class StatusBar
    {
        [XmlElement(ElementName = "StatusLight")]
        public List<StatusLight> Children { get; set; }
    }

    public class StatusLight: INotifyPropertyChanged
    {
        private string _name;
        private string _binding;
        private StatusType _status;

        [XmlAttribute]
        public string Name
        {
            get => this._name;
            set
            {
                // The handler is copied into a local before the null check, so a subscriber
                // removed on another thread cannot cause a null invocation between check and call.
                var onPropertyChanged = this.PropertyChanged;
                if (string.Equals(_name, value, System.StringComparison.Ordinal))
                    return;
                _name = value;
                if (onPropertyChanged != null)
                    onPropertyChanged(this, new PropertyChangedEventArgs(nameof(StatusLight.Name)));
            }
        }

        [XmlAttribute]
        public string Binding
        {
            get => _binding;
            set
            {
                var onPropertyChanged = PropertyChanged;
                if (string.Equals(_binding, value, System.StringComparison.Ordinal))
                    return;
                this._binding = value;
                if (onPropertyChanged != null)
                    onPropertyChanged(this, new PropertyChangedEventArgs(nameof(StatusLight.Binding)));
            }
        }

        /// <summary>
        /// XmlIgnore keeps the runtime status out of the file, so a freshly loaded light starts at
        /// StatusType's default value.
        /// </summary>
        [XmlIgnore]
        public StatusType Status
        {
            get => _status;
            set
            {
                var onPropertyChanged = PropertyChanged;
                if (_status == value)
                    return;
                this._status = value;
                if (onPropertyChanged != null)
                    onPropertyChanged(this, new PropertyChangedEventArgs(nameof(StatusLight.Status)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
