/*
 * Base for items that carry named string properties and read them as text or numbers, returning
 * null or zero when a name is absent.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace SeeImport.Models.Caddy
{

    public class PropertyBag
    {
        [XmlArray]
        [XmlArrayItem("Property")]
        public Property[] Properties { get; set; }

        protected double GetNumericPropertyValue(string name)
        {
            // Text that is not a number makes double.Parse throw a FormatException.
            return GetPropertyValue(name, (s) => double.Parse(s, Formatting.EnglishNumberFormat));
        }

        protected string GetStringPropertyValue(string name)
        {
            return GetPropertyValue(name, (s) => s);
        }

        protected T GetPropertyValue<T>(string name, Func<string, T> converter)
        {
            var property = GetProperty(name);
            if (property == null)
                return default(T);
            else
                return converter(property.Value);
        }

        protected Property GetProperty(string name)
        {
            // Properties must be set; a name listed twice makes SingleOrDefault throw.
            return Properties.Where(p => p.Name == name).SingleOrDefault();
        }

        public string PropertiesAsText
        {
            get
            {
                // Entries are joined one per line.
                return string.Join(Environment.NewLine, Properties.Select(p => p.ToString()).ToArray());
            }
        }
    }
}
