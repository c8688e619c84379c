/*
 * One HeaderItem element from the layout XML, carrying Id and Target as attributes.
 */
using System.Xml.Serialization;

namespace MivaLia.Layout
{
    public class HeaderItem
    {
        [XmlAttribute(AttributeName = "Id")]
        public string Id { get; set; }

        [XmlAttribute]
        public string Target { get; set; }
    }
}
