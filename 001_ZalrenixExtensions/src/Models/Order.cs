/*
 * Order model read from XML by XmlSerializer, with its lines as a list. FromXml forbids DTDs and
 * sets no resolver, so input that contains a DTD fails while being read. The root element must be
 * named Order, and lines sit under an OrderLines element. ToString prints one line per order line.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Zalrenix.Extensions.Models
{
    public class Order
    {
        public static Order FromXml(string xml)
        {
            var xmlSerializer = new XmlSerializer(typeof(Order));
            var readerSettings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            using (var stream = new StringReader(xml))
            using (var reader = XmlReader.Create(stream, readerSettings))
            {
                return xmlSerializer.Deserialize(reader) as Order;
            }
        }

        [XmlElement]
        public string Id { get; set; }

        [XmlElement]
        public string OrderNumber { get; set; }

        [XmlElement]
        public string Title { get; set; }

        [XmlArray("OrderLines")]
        public List<OrderLine> OrderLines { get; set; }

        public override string ToString()
            => string.Join(System.Environment.NewLine, OrderLines);
    }
}
