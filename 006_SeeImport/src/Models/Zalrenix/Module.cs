/*
 * A subject whose content is a single folder with quantity 1, given to the serializer as a
 * one-item Content array.
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Zalrenix
{
    [XmlRoot("TModule")]
    public class Module : Subject
    {
        private readonly Folder content = new Folder
        {
            Quantity = 1
        };

        [XmlArray("Content")]
        [XmlArrayItem("TFolder", typeof(Folder))]
        public Folder[] ContentArray
        {
            get { return new[] {Content}; }
            // The empty setter only lets the serializer accept the property. Content always
            // returns the same folder.
            set { }
        }

        [XmlIgnore]
        public Folder Content => content;

        protected override SubjectReference CreateReference()
        {
            return new ModuleReference();
        }
    }
}
