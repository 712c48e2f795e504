/*
 * A name and value pair stored as XML attributes; ToString renders "Quantity=2" for that pair.
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Caddy
{

    public class Property
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }

        public override string ToString()
        {
            return string.Format("{0}={1}", Name, Value);
        }
    }
}
