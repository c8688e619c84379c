/*
 * Maps the Body element of the layout XML onto its child sections, and an absent element leaves
 * its property null. LeftToolBox and ToolBar reuse the ToolBox type under their own element names.
 */
using System.Xml.Serialization;

namespace MivaLia.Layout
{
    public class Body
    {
        [XmlElement(ElementName = "StatusBar")]
        public StatusBar StatusBar { get; set; }

        [XmlElement(ElementName = "ToolBox")]
        public ToolBox ToolBox { get; set; }

        [XmlElement(ElementName = "LeftToolBox")]
        public ToolBox LeftToolBox { get; set; }

        [XmlElement(ElementName = "ToolBar")]
        public ToolBox ToolBar { get; set; }

        [XmlElement(ElementName = "Pages")]
        public Pages Pages { get; set; }
    }
}
