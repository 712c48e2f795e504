/*
 * The root of a project file: loads it with XmlSerializer, links category parents, fills in a
 * missing name, and finds equipment and assemblies through the installation.
 */
using System.Xml.Serialization;
using System.IO;

namespace SeeImport.Models.Caddy
{
    public class Project : PropertyBag
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement]
        public Installation Installation { get; set; }

        public Equipment FindEquipment(string id)
        {
            // A project without an installation yields null rather than throwing.
            if (Installation == null)
                return null;
            else
                return Installation.FindEquipment(id);
        }

        public Assembly FindAssembly(string id)
        {
            if (Installation == null)
                return null;
            else
                return Installation.FindAssembly(id);
        }

        public static Project LoadFromFile(string fileName)
        {
            using (var stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Project));
                // A root element of another type leaves project null, and the next line then throws.
                var project = serializer.Deserialize(stream) as Project;

                // Parent links are not serialized, so they are rebuilt here for the whole tree.
                project.Installation?.UpdateCategoryParents();

                if (string.IsNullOrEmpty(project.Name))
                {
                    // An unnamed project takes the file name without extension: "jobs/Hall.xml"
                    // gives "Hall".
                    project.Name = Path.GetFileNameWithoutExtension(fileName);
                }

                return project;
            }
        }

        public void SaveToFile(string fileName)
        {
            // FileMode.Create overwrites an existing file; Parent links are not written.
            using (var stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Project));
                serializer.Serialize(stream, this);
            }
        }
    }
}
