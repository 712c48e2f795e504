/*
 * A subject kind with a list of assembly codes. The converter adds each mounting code used by a
 * line that points at this product.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SeeImport.Models.Zalrenix
{
    [XmlRoot("TProduct")]
    public class Product : Subject
    {
        protected override SubjectReference CreateReference()
        {
            return new ProductReference();
        }

        [XmlArray("Assemblies")]
        [XmlArrayItem("TAssembly")]
        public List<Assembly> Assemblies { get; set; }

        /// <summary>
        /// Returns the entry with this id, adding it first if absent, so repeated calls keep one
        /// entry per code. The list stays null, and is not written, until the first call.
        /// </summary>
        public Assembly EnsureAssembly(string id)
        {
            if (Assemblies == null)
            {
                Assemblies = new List<Assembly>();
            }

            Assembly result = Assemblies.SingleOrDefault(a => a.Id == id);
            if (result == null)
            {
                result = new Assembly {Id = id};
                Assemblies.Add(result);
            }

            return result;
        }
    }
}
