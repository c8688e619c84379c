/*
 * Holds the Page elements and initializes them in document order, stopping at the first page whose
 * Init fails.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MivaLia.Layout
{
    public class Pages
    {
        [XmlElement(ElementName = "Page")]
        public List<Page> Children { get; set; }

        internal bool Init()
        {
            // Children must be non-null here; a foreach over a null list throws.
            foreach (var page in Children)
            {
                if (!page.Init())
                { return false; }
            }

            return true;
        }
    }
}
