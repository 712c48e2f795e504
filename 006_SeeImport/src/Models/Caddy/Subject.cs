/*
 * Base for items with an id attribute and a text of their own; ToString gives, for example, "Paper
 * 12 - A1".
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Caddy
{

    public abstract class Subject : PropertyBag
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        public abstract string Text { get; }

        public override string ToString()
        {
            return string.Format("{0} {1} - {2}", this.GetType().Name, Id, Text);
        }
    }
}
