/*
 * Root object of the layout XML. Window size, logo path, company link, version and machine
 * identifier are attributes, while Header, Body and Footer are child elements. Each setter
 * compares the new value with the stored one and calls RaisePropertyChanged only on a real change,
 * so bindings refresh once per change. XmlSerializer assigns through these same public setters, so
 * loading a file also raises notices.
 */
using MivaLia.Core.Common;
using System;
using System.Xml.Serialization;

namespace MivaLia.Layout
{
    public class Layout : ViewModelBase
    {
        private string _logoPath;
        private string _companyUrl;
        /// <summary>
        /// Version and MachineId start with preset values, so a file that omits those attributes
        /// keeps them. The window size defaults to 0 unless the file gives one.
        /// </summary>
        private string _version = "1.0.0";
        private double _windowHeight;
        private double _windowWidth;
        private string _machineId = "12345678901234567";
        private Header _header;
        private Body _body;
        private Footer _footer;

        [XmlAttribute]
        public string LogoPath
        {
            get => _logoPath;
            set
            {
                // Ordinal comparison: a change in letter case counts as a change, and null and the
                // empty string are treated as different values.
                if (string.Equals(_logoPath, value, StringComparison.Ordinal))
                    return;
                this._logoPath = value;
                RaisePropertyChanged(nameof (LogoPath));
            }
        }

        [XmlAttribute]
        public string CompanyUrl
        {
            get => _companyUrl;
            set
            {
                if (string.Equals(_companyUrl, value, StringComparison.Ordinal))
                    return;
                this._companyUrl = value;
                RaisePropertyChanged(nameof (CompanyUrl));
            }
        }

        [XmlAttribute]
        public string Version
        {
            get => _version;
            set
            {
                if (string.Equals(_version, value, StringComparison.Ordinal))
                    return;
                this._version = value;
                RaisePropertyChanged(nameof (Version));
            }
        }

        [XmlAttribute]
        public double WindowHeight
        {
            get => _windowHeight;
            set
            {
                // The double comparison is exact, so any difference at all, however small, is
                // treated as a change and notifies.
                if (_windowHeight == value)
                    return;
                this._windowHeight = value;
                RaisePropertyChanged(nameof (WindowHeight));
            }
        }

        [XmlAttribute]
        public double WindowWidth
        {
            get => _windowWidth;
            set
            {
                if (_windowWidth == value)
                    return;
                this._windowWidth = value;
                RaisePropertyChanged(nameof (WindowWidth));
            }
        }

        [XmlAttribute]
        public string MachineId
        {
            get => _machineId;
            set
            {
                if (string.Equals(_machineId, value, StringComparison.Ordinal))
                    return;
                this._machineId = value;
                RaisePropertyChanged(nameof (MachineId));
            }
        }

        [XmlElement(ElementName = "Header")]
        public Header Header
        {
            get => _header;
            set
            {
                // Header, Body and Footer don't override Equals, so this is a reference check. A
                // new but identical instance still notifies, and assigning the same instance again
                // does not.
                if (object.Equals(this._header, value))
                    return;
                this._header = value;
                RaisePropertyChanged(nameof (Header));
            }
        }

        [XmlElement(ElementName = "Body")]
        public Body Body
        {
            get => _body;
            set
            {
                if (object.Equals(this._body, value))
                    return;
                this._body = value;
                RaisePropertyChanged(nameof (Body));
            }
        }

        [XmlElement(ElementName = "Footer")]
        public Footer Footer
        {
            get => _footer;
            set
            {
                if (object.Equals(this._footer, value))
                    return;
                this._footer = value;
                RaisePropertyChanged(nameof (Footer));
            }
        }
    }
}
