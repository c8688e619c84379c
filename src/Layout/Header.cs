/*
 * Maps the Header element: a Title attribute, plus every HeaderItem child element collected in
 * document order into Children.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MivaLia.Layout
{
    public class Header
    {
        [XmlAttribute]
        public string Title { get; set; }

        [XmlElement(ElementName = "HeaderItem")]
        public List<HeaderItem> Children { get; set; }
    }
}
