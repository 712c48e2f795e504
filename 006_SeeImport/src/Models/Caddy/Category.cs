/*
 * Models a category tree read from XML in which each node links to its parent after loading, so a
 * node can list its ancestors or its path of texts from the root down.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SeeImport.Models.Caddy
{
    public class Category : Subject
    {
        public override string Text
        {
            get
            {
                return DeviceName;
            }
        }

        public string DeviceName
        {
            get { return GetStringPropertyValue("DeviceName"); }
        }

        /// <summary>
        /// Not serialized, so it stays null until AssignParentToChildren has run on the root of the
        /// tree.
        /// </summary>
        [XmlIgnore]
        public Category Parent { get; set; }

        public void AssignParentToChildren()
        {
            if (Categories != null)
            {
                foreach (Category child in Categories)
                {
                    child.Parent = this;
                    child.AssignParentToChildren();
                }
            }
        }

        public IEnumerable<string> GetPath()
        {
            // Ancestors come nearest first, so reversing puts the root first: a child "Lamps"
            // under "Lighting" gives "Lighting", "Lamps".
            return GetSelfAndAncestors().Reverse().Select(a => a.Text);
        }

        public IEnumerable<Category> GetSelfAndAncestors()
        {
            yield return this;

            foreach (var ancestor in GetAncestors())
                yield return ancestor;
        }

        public IEnumerable<Category> GetAncestors()
        {
            var parent = Parent;
            while (parent != null)
            {
                yield return parent;
                parent = parent.Parent;
            }
        }

        [XmlArray]
        [XmlArrayItem("Category")]
        public Category[] Categories { get; set; }
    }
}
