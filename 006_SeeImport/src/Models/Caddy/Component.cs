/*
 * A component line that refers to an assembly by id; its quantity and description are read from
 * its property list, not serialized.
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Caddy
{

    public class Component : PropertyBag
    {
        [XmlAttribute("assemblyId")]
        public string AssemblyId { get; set; }


        [XmlIgnore]
        public double Quantity
        {
            get { return GetNumericPropertyValue("Quantity"); }
        }

        [XmlIgnore]
        public string Description
        {
            get { return GetStringPropertyValue("Description"); }
        }
    }
}
