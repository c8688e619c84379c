/*
 * Maps the layout XML's Footer element, whose only data is a Target attribute.
 */
using System.Xml.Serialization;

namespace MivaLia.Layout
{
    public class Footer
    {
        [XmlAttribute]
        public string Target { get; set; }
    }
}
