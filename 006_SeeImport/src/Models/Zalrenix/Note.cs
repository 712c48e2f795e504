/*
 * A note that carries delimited property data. AssignPropertiesData switches it between an empty
 * state and a data state with fixed text.
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Zalrenix
{
    public class Note
    {
        [XmlElement]
        public string Text { get; set; }

        [XmlElement]
        public int NoteKind { get; set; }

        [XmlElement]
        public string PropertiesData { get; set; }

        /// <summary>
        /// True only when text, data and kind are all unset, which is what Node checks before
        /// writing the note.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(Text) && string.IsNullOrEmpty(PropertiesData) && NoteKind == 0;

        public void AssignPropertiesData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                NoteKind = 0; //None
                Text = null;
                PropertiesData = null;
            }
            else
            {
                NoteKind = 1; //Data
                Text = "Skal færdiggøres";
                PropertiesData = data;
            }
        }
    }
}
