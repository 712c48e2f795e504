/*
 * Binds an equipmentId XML attribute to an integer property.
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Caddy
{
    public class Additive
    {
        [XmlAttribute("equipmentId")]
        public int EquipmentId { get; set; }
    }
}
