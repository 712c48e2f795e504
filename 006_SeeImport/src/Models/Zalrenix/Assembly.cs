/*
 * Holds an assembly code and labour price listed in a Product's Assemblies.
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Zalrenix
{
    [XmlRoot("TAssembly")]
    public class Assembly
    {
        public string Id { get; set; }

        public double LabourPrice { get; set; }
    }
}
