/*
 * One order line as read from XML; numbers are parsed in XML format, so a quantity is written
 * "2.5" and not "2,5".
 */
using System.Xml.Serialization;

namespace Zalrenix.Extensions.Models
{
    public class OrderLine
    {
        [XmlElement]
        public string Number { get; set; }

        [XmlElement]
        public double Quantity { get; set; }

        [XmlElement]
        public string Text { get; set; }

        [XmlElement]
        public string UnitName { get; set; }

        [XmlElement]
        public double NetUnitPrice { get; set; }

        [XmlElement]
        public string SupplierName { get; set; }

        public override string ToString()
            => $"{Number} {Text} ({Quantity} {UnitName}) [{SupplierName}]";
    }
}
