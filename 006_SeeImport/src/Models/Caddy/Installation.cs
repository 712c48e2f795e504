/*
 * Holds the loaded category tree, papers, equipment and assemblies, and finds items in them by id.
 * UpdateCategoryParents must run after loading before category paths are used.
 */
using System.Linq;
using System.Xml.Serialization;

namespace SeeImport.Models.Caddy
{
    public class Installation
    {
        [XmlArray]
        [XmlArrayItem("Category")]
        public Category[] Categories { get; set; }

        public void UpdateCategoryParents()
        {
            // Categories must not be null here; the finders below likewise need their arrays set.
            foreach (var category in Categories)
                category.AssignParentToChildren();
        }

        [XmlArray]
        [XmlArrayItem("Paper")]
        public Paper[] Papers { get; set; }

        [XmlArray]
        [XmlArrayItem("Equipment")]
        public Equipment[] Equipments { get; set; }

        [XmlArray]
        [XmlArrayItem("Assembly")]
        public Assembly[] Assemblies { get; set; }

        public Equipment FindEquipment(string id)
        {
            // SingleOrDefault returns null when no id matches and throws when two items share the
            // id.
            return Equipments.Where(e => e.Id == id).SingleOrDefault();
        }

        public Assembly FindAssembly(string id)
        {
            return Assemblies.Where(a => a.Id == id).SingleOrDefault();
        }

        public Category FindCategory(string id)
        {
            return FindCategory(Categories, id);
        }

        /// <summary>
        /// Depth-first search: each node is checked before its children, and the first match in
        /// document order wins, so duplicate ids here do not throw.
        /// </summary>
        private Category FindCategory(System.Collections.Generic.IEnumerable<Category> categories, string id)
        {
            foreach (var category in categories)
            {
                if (category.Id == id)
                {
                    return category;
                }
                else if (category.Categories != null)
                {
                    var foundCategory = FindCategory(category.Categories, id);
                    if (foundCategory != null)
                        return foundCategory;
                }
            }

            return null;
        }
    }
}
