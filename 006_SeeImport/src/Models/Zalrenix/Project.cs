/*
 * The root of the output tree: a folder that also holds the shared subject list and writes itself
 * as XML. During conversion it hands out ids to assembly folders, so folders with equal text and
 * property data share one id. The subject list collects the products that lines refer to.
 * SaveToFile serializes the whole tree into a new or truncated file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace SeeImport.Models.Zalrenix
{
    [XmlRoot("TProject")]
    public class Project : Folder
    {
        /// <summary>
        /// Maps each text-plus-data key to the first folder that got its id.
        /// </summary>
        private readonly Dictionary<string, Folder> uniqueFolders
            = new Dictionary<string, Folder>();

        /// <summary>
        /// Counts the ids handed out, so the first id is modul1 and the next is modul2.
        /// </summary>
        private int uniqueFolderIndex = 0;

        public Project()
        {
            Subjects = new List<Subject>();
        }

        private string GetNextUniqueFolderNumber()
        {
            return $"modul{++uniqueFolderIndex}";
        }

        /// <summary>
        /// Folders with the same text and data reuse the first folder's id. For example, two
        /// folders named X with null data both build the key "X;" and get modul1, while a folder
        /// named Y gets modul2. The note is set in either case.
        /// </summary>
        public void AssignIdAndNoteToFolder(Folder folder, string data)
        {
            string key = folder.Text + ";" + data;
            string id;

            if (uniqueFolders.ContainsKey(key))
            {
                id = uniqueFolders[key].Id;
            }
            else
            {
                id = GetNextUniqueFolderNumber();
                uniqueFolders.Add(key, folder);
            }

            folder.Id = id;
            folder.Note.AssignPropertiesData(data);
        }

        private XmlWriterSettings GetXmlWriterSettings()
        {
            return new XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = true,
                Encoding = System.Text.Encoding.ASCII
            };
        }

        private void WriteToStream(Stream stream)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // An empty prefix and namespace mapping stops the serializer from adding xsi and xsd
            // declarations to the root.
            ns.Add("", "");

            using (XmlWriter baseWriter = XmlWriter.Create(stream, GetXmlWriterSettings()))
            {
                using (XmlWrappingWriter writer = new XmlWrappingWriter(baseWriter))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Project));
                    serializer.Serialize(writer, this, ns);
                }
            }
        }

        public void SaveToFile(string fileName)
        {
            // FileMode.Create overwrites an existing file.
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                WriteToStream(stream);
            }
        }

        [XmlArrayItem("TProduct", typeof(Product))]
        [XmlArrayItem("TLabour", typeof(Labour))]
        [XmlArrayItem("TModule", typeof(Module))]
        public List<Subject> Subjects { get; set; }

        /// <summary>
        /// Drops every subject not marked local. ToList takes a snapshot, so removing items does
        /// not alter the sequence being enumerated.
        /// </summary>
        public void RemoveGlobalSubjects()
        {
            if (Subjects == null) return;

            IEnumerable<Subject> globalSubjects = Subjects.Where(s => !s.IsLocal);
            foreach (Subject subject in globalSubjects.ToList())
            {
                Subjects.Remove(subject);
            }
        }

        /// <summary>
        /// SingleOrDefault returns null when nothing matches and throws when two subjects share an
        /// id.
        /// </summary>
        public Subject FindSubject(string id)
        {
            return Subjects == null ? null : Subjects.SingleOrDefault(s => s.Id == id);
        }

        /// <summary>
        /// Also returns null when the id belongs to a subject of another type.
        /// </summary>
        public T FindSubject<T>(string id) where T : Subject
        {
            return FindSubject(id) as T;
        }
    }
}
