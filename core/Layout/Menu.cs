using Stylet;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace MivaLia.Core.Layout
{
    /// <summary>
    /// A page's side menu, read from the page's &lt;Menu&gt; element in Layout.xml.
    /// </summary>
    public class Menu : PropertyChangedBase
    {
        private ObservableCollection<MenuItem> items = new ObservableCollection<MenuItem>();
        private MenuItem selectedMenuItem;

        [XmlElement("MenuItem")]
        public ObservableCollection<MenuItem> Items
        {
            get { return items; }
            set { SetAndNotify(ref items, value ?? new ObservableCollection<MenuItem>()); }
        }

        [XmlIgnore]
        public MenuItem SelectedMenuItem
        {
            get { return selectedMenuItem; }
            set { SetAndNotify(ref selectedMenuItem, value); }
        }

        /// <summary>
        /// Gives every item and child its Path, "/page/item/child", from its Name (LangName while Name is empty).
        /// </summary>
        public bool Init(string pageName)
        {
            foreach (MenuItem item in Items)
            {
                SetPath(item, "/" + pageName);
            }
            return true;
        }

        private static void SetPath(MenuItem item, string parentPath)
        {
            item.Path = parentPath + "/" + (string.IsNullOrEmpty(item.Name) ? item.LangName : item.Name);
            foreach (MenuItem child in item.Children)
            {
                SetPath(child, item.Path);
            }
        }
    }
}
