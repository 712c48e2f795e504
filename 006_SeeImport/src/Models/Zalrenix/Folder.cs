/*
 * A tree node holding child folders and lines. The converter nests Offer folders of this type, and
 * Project is itself a Folder.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SeeImport.Models.Zalrenix
{
    [XmlRoot("TFolder")]
    public class Folder : Node
    {
        /// <summary>
        /// Starts with an empty child list and quantity 1, so callers can add nodes straight away.
        /// </summary>
        public Folder()
        {
            Nodes = new List<Node>();
            Quantity = 1.0;
        }

        public override string ToString()
        {
            return $"{Id} {Text}";
        }

        [XmlIgnore]
        public FolderKind FolderKind { get; set; }

        /// <summary>
        /// Writes the kind as its integer under a Kind element, since the enum property itself is
        /// ignored by the serializer.
        /// </summary>
        [XmlElement(ElementName = "Kind")]
        public int FolderKindIndex
        {
            get { return (int) FolderKind; }
            set { FolderKind = (FolderKind) value; }
        }

        [XmlElement]
        public string Text { get; set; }

        [XmlElement]
        public string Description { get; set; }

        [XmlArray]
        [XmlArrayItem("TFolder", typeof(Folder))]
        [XmlArrayItem("TLine", typeof(Line))]
        public List<Node> Nodes { get; set; }
    }
}
