/*
 * One navigable page from the layout XML. Its string settings (name, language name, targets,
 * disabled and invisible states, right id, icon, hide flag) are XML attributes. IsEnabled,
 * IsVisibility, IsShowStar and Menu carry no XmlAttribute. Each setter notifies through Stylet's
 * NotifyOfPropertyChange only when the value differs. Pages.Init calls Init on each page, which
 * hands the page's Name to its Menu.
 */
using MivaLia.Core.Layout;
using MivaLia.Layout;
using System;
using System.Windows;
using System.Xml.Serialization;
using Stylet;

namespace MivaLia.Layout
{
    public class Page : PropertyChangedBase
    {
        private string _name;
        private string _langName;
        private string _target;
        private string _controlBarTarget;
        private string _disabledState;
        private string _invisibleState;
        private string _userRightId;
        private string _icon;
        /// <summary>
        /// IsHide is kept as the raw attribute text, just as it appears in the file; nothing in
        /// this class converts it to a bool.
        /// </summary>
        private string _isHide;
        /// <summary>
        /// A page starts out enabled and visible until something sets otherwise.
        /// </summary>
        private bool _isEnabled = true;
        private Visibility _isVisibility = Visibility.Visible;
        private bool _isShowStar;
        private Menu _menu;

        [XmlAttribute]
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;
                this._name = value;
                NotifyOfPropertyChange(nameof (Name));
            }
        }

        [XmlAttribute]
        public string LangName
        {
            get => _langName;
            set
            {
                if (string.Equals(this._langName, value, StringComparison.Ordinal))
                    return;
                this._langName = value;
                NotifyOfPropertyChange(nameof (LangName));
            }
        }

        [XmlAttribute]
        public string Target
        {
            get => _target;
            set
            {
                if (string.Equals(_target, value, StringComparison.Ordinal))
                    return;
                this._target = value;
                NotifyOfPropertyChange(nameof (Target));
            }
        }

        [XmlAttribute]
        public string ControlBarTarget
        {
            get => _controlBarTarget;
            set
            {
                if (string.Equals(_controlBarTarget, value, StringComparison.Ordinal))
                    return;
                this._controlBarTarget = value;
                NotifyOfPropertyChange(nameof (ControlBarTarget));
            }
        }

        [XmlAttribute]
        public string DisabledState
        {
            get => _disabledState;
            set
            {
                if (string.Equals(_disabledState, value, StringComparison.Ordinal))
                    return;
                this._disabledState = value;
                NotifyOfPropertyChange(nameof (DisabledState));
            }
        }

        [XmlAttribute]
        public string InvisibleState
        {
            get => _invisibleState;
            set
            {
                if (string.Equals(_invisibleState, value, StringComparison.Ordinal))
                    return;
                this._invisibleState = value;
                NotifyOfPropertyChange(nameof (InvisibleState));
            }
        }

        [XmlAttribute]
        public string UserRightId
        {
            get => _userRightId;
            set
            {
                if (string.Equals(_userRightId, value, StringComparison.Ordinal))
                    return;
                this._userRightId = value;
                NotifyOfPropertyChange(nameof (UserRightId));
            }
        }

        [XmlAttribute]
        public string Icon
        {
            get => _icon;
            set
            {
                if (string.Equals(this._icon, value, StringComparison.Ordinal))
                    return;
                this._icon = value;
                NotifyOfPropertyChange(nameof (Icon));
            }
        }

        [XmlAttribute]
        public string IsHide
        {
            get => _isHide;
            set
            {
                if (string.Equals(_isHide, value, StringComparison.Ordinal))
                    return;
                this._isHide = value;
                NotifyOfPropertyChange(nameof (IsHide));
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value)
                    return;
                this._isEnabled = value;
                NotifyOfPropertyChange(nameof (IsEnabled));
            }
        }

        /// <summary>
        /// Holds a WPF Visibility value rather than a bool, so a view can bind it directly to an
        /// element's Visibility.
        /// </summary>
        public Visibility IsVisibility
        {
            get => _isVisibility;
            set
            {
                if (_isVisibility == value)
                    return;
                this._isVisibility = value;
                NotifyOfPropertyChange(nameof (IsVisibility));
            }
        }

        public bool IsShowStar
        {
            get => _isShowStar;
            set
            {
                if (_isShowStar == value)
                    return;
                this._isShowStar = value;
                NotifyOfPropertyChange(nameof (IsShowStar));
            }
        }

        public Menu Menu
        {
            get => _menu;
            set
            {
                if (object.Equals(_menu, value))
                    return;
                this._menu = value;
                NotifyOfPropertyChange(nameof (Menu));
            }
        }

        /// <summary>
        /// Returns false as soon as the menu's Init rejects this page, and a page without a menu
        /// always succeeds. Pages.Init stops at the first false it gets back.
        /// </summary>
        internal bool Init()
        {
            if (Menu != null)
            {
                // Name is read at this moment, so it must already be set, normally by
                // deserialization, before Init runs.
                if (!Menu.Init(this.Name))
                {
                    return false;
                }
            }
            return true;
        }

    }
}
