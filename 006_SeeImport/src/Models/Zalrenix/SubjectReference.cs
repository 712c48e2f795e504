/*
 * Id-only references whose derived type decides the element name a Line writes for its subject.
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Zalrenix
{
    public class SubjectReference
    {
        [XmlElement]
        public string Id { get; set; }
    }

    public class LabourReference : SubjectReference
    {
    }

    public class ProductReference : SubjectReference
    {
    }

    public class ModuleReference : SubjectReference
    {
    }
}
