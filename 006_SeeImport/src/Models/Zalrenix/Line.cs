/*
 * A leaf node that points at one subject, with an optional assembly code and a local flag.
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Zalrenix
{
    [XmlRoot("TLine")]
    public class Line : Node
    {
        [XmlElement]
        public string AssemblyCode { get; set; }

        [XmlIgnore]
        public Subject Subject { get; set; }

        /// <summary>
        /// Writes the subject as a one-item array holding only its reference. The reference type
        /// picks the TProduct, TLabour or TModule element, and a null subject omits the element.
        /// </summary>
        [XmlArray("Subject")]
        [XmlArrayItem("TProduct", typeof(ProductReference))]
        [XmlArrayItem("TLabour", typeof(LabourReference))]
        [XmlArrayItem("TModule", typeof(ModuleReference))]
        public SubjectReference[] SubjectArray
        {
            get
            {
                if (Subject == null) return null;
                return new[]
                {
                    Subject.GetReference()
                };
            }
            set { /* Required by the XML serializer */ }
        }

        /// <summary>
        /// Writes TRUE or FALSE. bool.Parse ignores case, so either form reads back.
        /// </summary>
        [XmlElement("IsLocal")]
        public string IsLocalString
        {
            get { return IsLocal.ToString().ToUpper(); }
            set { IsLocal = bool.Parse(value); }
        }

        [XmlIgnore]
        public bool IsLocal { get; set; }
    }
}
