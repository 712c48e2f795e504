/*
 * A subject kind whose reference is written as a TLabour item in a Line.
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Zalrenix
{
    [XmlRoot("TLabour")]
    public class Labour : Subject
    {
        protected override SubjectReference CreateReference()
        {
            return new LabourReference();
        }
    }
}
