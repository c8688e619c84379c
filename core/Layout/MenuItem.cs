using Stylet;
using System.Collections.ObjectModel;
using System.Windows;
using System.Xml.Serialization;

namespace MivaLia.Core.Layout
{
    /// <summary>
    /// A side-menu entry; the attributes come from Layout.xml, the ignored members are run-time state.
    /// </summary>
    public class MenuItem : PropertyChangedBase
    {
        private int index;
        private string langName;
        private string target;
        private string userRightId;
        private string controlBarTarget;
        private string iconGeometry;
        private string topLeftContent;
        private string disabledState;
        private string invisibleState;
        private ObservableCollection<MenuItem> children = new ObservableCollection<MenuItem>();
        private string name;
        private string path;
        private bool isVisible = true;
        private bool isShowStar;
        private bool stateEnable = true;
        private Visibility stateVisibility = Visibility.Visible;

        /// <summary>
        /// Slot 1-12 of the side menu.
        /// </summary>
        [XmlAttribute]
        public int Index
        {
            get { return index; }
            set { SetAndNotify(ref index, value); }
        }

        [XmlAttribute]
        public string LangName
        {
            get { return langName; }
            set { SetAndNotify(ref langName, value); }
        }

        /// <summary>
        /// Key of the IPage shown for this item.
        /// </summary>
        [XmlAttribute]
        public string Target
        {
            get { return target; }
            set { SetAndNotify(ref target, value); }
        }

        [XmlAttribute]
        public string UserRightId
        {
            get { return userRightId; }
            set { SetAndNotify(ref userRightId, value); }
        }

        /// <summary>
        /// Key of the IView shown as control bar.
        /// </summary>
        [XmlAttribute]
        public string ControlBarTarget
        {
            get { return controlBarTarget; }
            set { SetAndNotify(ref controlBarTarget, value); }
        }

        [XmlAttribute]
        public string IconGeometry
        {
            get { return iconGeometry; }
            set { SetAndNotify(ref iconGeometry, value); }
        }

        [XmlAttribute]
        public string TopLeftContent
        {
            get { return topLeftContent; }
            set { SetAndNotify(ref topLeftContent, value); }
        }

        /// <summary>
        /// ';'-separated state names that disable the item.
        /// </summary>
        [XmlAttribute]
        public string DisabledState
        {
            get { return disabledState; }
            set { SetAndNotify(ref disabledState, value); }
        }

        /// <summary>
        /// ';'-separated state names that hide the item.
        /// </summary>
        [XmlAttribute]
        public string InvisibleState
        {
            get { return invisibleState; }
            set { SetAndNotify(ref invisibleState, value); }
        }

        [XmlElement("MenuItem")]
        public ObservableCollection<MenuItem> Children
        {
            get { return children; }
            set { SetAndNotify(ref children, value ?? new ObservableCollection<MenuItem>()); }
        }

        /// <summary>
        /// Translated caption.
        /// </summary>
        [XmlIgnore]
        public string Name
        {
            get { return name; }
            set { SetAndNotify(ref name, value); }
        }

        [XmlIgnore]
        public string Path
        {
            get { return path; }
            set { SetAndNotify(ref path, value); }
        }

        [XmlIgnore]
        public bool IsVisible
        {
            get { return isVisible; }
            set { SetAndNotify(ref isVisible, value); }
        }

        [XmlIgnore]
        public bool IsShowStar
        {
            get { return isShowStar; }
            set { SetAndNotify(ref isShowStar, value); }
        }

        [XmlIgnore]
        public bool StateEnable
        {
            get { return stateEnable; }
            set { SetAndNotify(ref stateEnable, value); }
        }

        [XmlIgnore]
        public Visibility StateVisibility
        {
            get { return stateVisibility; }
            set { SetAndNotify(ref stateVisibility, value); }
        }
    }
}
