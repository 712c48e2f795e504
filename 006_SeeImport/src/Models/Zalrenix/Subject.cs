/*
 * The base for products, labour and modules. XmlInclude lets the serializer handle the derived
 * types, and GetReference builds an id-only reference of the kind each subclass chooses.
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Zalrenix
{
    [XmlInclude(typeof(Product))]
    [XmlInclude(typeof(Labour))]
    [XmlInclude(typeof(Module))]
    public abstract class Subject
    {
        [XmlElement]
        public string Id { get; set; }

        [XmlElement]
        public string Text { get; set; }

        public bool IsLocal { get; set; }

        protected abstract SubjectReference CreateReference();

        public SubjectReference GetReference()
        {
            SubjectReference result = CreateReference();
            result.Id = Id;
            return result;
        }
    }
}
