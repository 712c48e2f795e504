/*
 * Exposes an assembly read from XML as typed values: part numbers come from a serialized array,
 * every other value is looked up by name in the inherited property list, and Text joins the
 * description with the lower-cased mounting text.
 */
using System.Xml.Serialization;

namespace SeeImport.Models.Caddy
{
    public class Assembly : Subject
    {
        [XmlArray("Partnumbers")]
        [XmlArrayItem("Partnumber")]
        public string[] PartNumbers { get; set; }

        public override string Text
        {
            get
            {
                // With Description "Socket", MountingMode "Flush" and Construction "Box" this
                // yields "Socket flush box"; when either mounting value is missing the result
                // keeps a trailing space.
                return Description + " " + MountingTypeText;
            }
        }

        public string PageName
        {
            get { return GetStringPropertyValue("PageName"); }
        }

        public string RoomName
        {
            get { return GetStringPropertyValue("RoomName"); }
        }

        public string DeviceType
        {
            get { return GetStringPropertyValue("DeviceType"); }
        }

        public string CategoryId
        {
            get { return GetStringPropertyValue("Category"); }
        }

        public string MountingMode
        {
            get { return GetStringPropertyValue("MountingMode"); }
        }

        public string Construction
        {
            get { return GetStringPropertyValue("Construction"); }
        }

        public string MountingTypeText
        {
            get
            {
                // Both mounting parts are needed; one alone gives an empty string.
                if (!string.IsNullOrEmpty(MountingMode) && !string.IsNullOrEmpty(Construction))
                {
                    return string.Format("{0} {1}", MountingMode.ToLower(), Construction.ToLower());
                }
                else
                    return string.Empty;
            }
        }


        public double Quantity
        {
            get { return GetNumericPropertyValue("Quantity"); }
        }

        public string Description
        {
            get { return GetStringPropertyValue("Description"); }
        }
    }
}
