/*
 * The base for folders and lines, holding an id, a quantity and a note.
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Zalrenix
{
    public class Node
    {
        public Node()
        {
            Note = new Note();
        }

        [XmlElement]
        public string Id { get; set; }

        [XmlIgnore]
        public double Quantity { get; set; }

        /// <summary>
        /// Uses the Danish number format both ways, so a quantity of 1.5 is written as 1,5 and read
        /// back from that form.
        /// </summary>
        [XmlElement("Quantity")]
        public string QuantityString
        {
            get { return Quantity.ToString(Formatting.DanishNumberFormat); }
            set { Quantity = double.Parse(value, Formatting.DanishNumberFormat); }
        }

        [XmlIgnore]
        public Note Note { get; set; }

        /// <summary>
        /// The note is written only when it has content. A null or empty note yields null, which
        /// leaves out the Note element.
        /// </summary>
        [XmlArray("Note")]
        [XmlArrayItem("TAbacusNote", typeof(Note))]
        public Note[] NoteArray
        {
            get
            {
                if (Note == null || Note.IsEmpty) return null;
                return new[]
                {
                    Note
                };
            }
            set { /* Used by XMLSerializer */ }
        }
    }
}
