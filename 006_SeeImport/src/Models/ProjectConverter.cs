/*
 * Turns a loaded source project into the output project tree. Reading TargetProject runs the
 * conversion once and caches the result. Each assembly whose category is found becomes a folder
 * under a category path, which can be extended by page and room names, and its part numbers become
 * lines that point at products gathered in the project's subject list. The property and
 * mounting-code mappings come from settings as name=value strings and are parsed on first use.
 * After the loop, empty child lists are nulled and non-local subjects are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LegacyCaddy = SeeImport.Models.Caddy;
using LegacyZalrenix = SeeImport.Models.Zalrenix;

namespace SeeImport.Models
{
    internal class ProjectConverter
    {
        private readonly SeeImport.Properties.Settings settings;
        private readonly LegacyCaddy.Project sourceProject;
        /// <summary>
        /// Both flags are set by Configure. Page and room names join folder paths only when the
        /// source has more than one paper, or more than one distinct room name.
        /// </summary>
        private bool includePageLevel;
        private bool includeRoomLevel;
        /// <summary>
        /// Holds the ConvertProject result, filled on the first read of TargetProject.
        /// </summary>
        private LegacyZalrenix.Project targetProject;

        private Dictionary<string, string> propertyDictionary;
        private Dictionary<string, string> mountingCodeDictionary;

        public ProjectConverter(LegacyCaddy.Project sourceProject, SeeImport.Properties.Settings settings)
        {
            this.sourceProject = sourceProject;
            this.settings = settings;
            Configure();
        }

        private void Configure()
        {
            // Distinct treats a null room name as a value of its own. For example, rooms A, A and
            // B give two names, so rooms become a folder level.
            IEnumerable<string> roomNames = sourceProject.Installation.Assemblies.Select(a => a.RoomName).Distinct();
            includePageLevel = sourceProject.Installation.Papers.Count() > 1;
            includeRoomLevel = roomNames.Count() > 1;
        }

        private LegacyZalrenix.Project ConvertProject(LegacyCaddy.Project source)
        {
            LegacyZalrenix.Project project = new LegacyZalrenix.Project { Text = sourceProject.Name};

            foreach (LegacyCaddy.Assembly assembly in source.Installation.Assemblies)
            {
                LegacyCaddy.Category category = source.Installation.FindCategory(assembly.CategoryId);
                if (category == null)
                {
                    continue;
                }

                // Assemblies that share category, page and room land in the same folder, because
                // EnsureFolder reuses existing folders by text.
                LegacyZalrenix.Folder parentFolder = EnsureFolder(
                        project.Nodes, 
                        category, 
                        assembly.PageName,
                        assembly.RoomName);
                LegacyZalrenix.Node newNode = CreateNodeFromAssembly(project, assembly);
                parentFolder.Nodes.Add(newNode);
            }

            // The serializer leaves out a null list, so no empty Subjects element is written.
            if (project.Subjects.Count == 0)
            {
                project.Subjects = null;
            }

            // This runs after every assembly is placed, so only folders that are still empty at
            // the end lose their child list.
            RemoveEmptyNodes(project);
            RemoveGlobalSubjects(project);

            return project;
        }

        /// <summary>
        /// Recurses into subfolders first, then sets an empty child list to null so the serializer
        /// omits it. A folder holding only empty subfolders keeps them, because they still count as
        /// children.
        /// </summary>
        private void RemoveEmptyNodes(LegacyZalrenix.Folder folder)
        {
            if (folder.Nodes != null)
            {
                foreach (LegacyZalrenix.Folder subfolder in folder.Nodes.OfType<LegacyZalrenix.Folder>())
                {
                    RemoveEmptyNodes(subfolder);
                }

                if (folder.Nodes.Count == 0)
                {
                    folder.Nodes = null;
                }
            }
        }

        private void RemoveGlobalSubjects(LegacyZalrenix.Project project)
        {
            project.RemoveGlobalSubjects();
        }

        /// <summary>
        /// Builds the folder path from the category path, then adds the page and room names when
        /// those levels are on and the names are non-empty. For example, category path A/B with
        /// page P and an empty room name gives A/B/P.
        /// </summary>
        private LegacyZalrenix.Folder EnsureFolder(
            IList<LegacyZalrenix.Node> nodes, 
            LegacyCaddy.Category category, 
            string pageName, 
            string roomName)
        {
            List<string> path = new List<string>();
            path.AddRange(category.GetPath());

            if (includePageLevel && !string.IsNullOrEmpty(pageName))
            {
                path.Add(pageName);
            }

            if (includeRoomLevel && !string.IsNullOrEmpty(roomName))
            {
                path.Add(roomName);
            }

            return EnsureFolder(
                    nodes,
                    path);
        }

        private LegacyZalrenix.Folder EnsureFolder(
            IList<LegacyZalrenix.Node> nodes,
            ICollection<string> path)
        {
            // The path must hold at least one name, because First throws on an empty sequence.
            return EnsureFolder(nodes, path.First(), path.Skip(1).ToList());
        }

        private LegacyZalrenix.Folder EnsureFolder(
            ICollection<LegacyZalrenix.Node> nodes,
            string root,
            ICollection<string> path)
        {
            // Matches an existing child folder by exact, case-sensitive text. Otherwise a new
            // Offer folder is appended, and the rest of the path is resolved inside it.
            LegacyZalrenix.Folder folder = nodes.OfType<LegacyZalrenix.Folder>().FirstOrDefault(f => f.Text == root);
            if (folder == null)
            {
                folder = new LegacyZalrenix.Folder {Text = root, FolderKind = LegacyZalrenix.FolderKind.Offer};
                nodes.Add(folder);
            }

            if (path == null || !path.Any()) return folder;

            return EnsureFolder(folder.Nodes, path);
        }

        private LegacyZalrenix.Node CreateNodeFromAssembly(LegacyZalrenix.Project project, LegacyCaddy.Assembly assembly)
        {
            string propertiesData = CreatePropertiesDataFromAssembly(assembly);
            LegacyZalrenix.Folder folder = CreateFolderFromAssembly(project, assembly);
            // Gives the folder an id shared with earlier folders of equal text and property data,
            // and stores that data in its note.
            project.AssignIdAndNoteToFolder(folder, propertiesData);

            return folder;
        }

        private string CreatePropertiesDataFromAssembly(LegacyCaddy.Assembly assembly)
        {
            return GetPropertiesAsDelimitedText(assembly.Properties);
        }

        private LegacyZalrenix.Folder CreateFolderFromAssembly(LegacyZalrenix.Project project, LegacyCaddy.Assembly assembly)
        {
            LegacyZalrenix.Folder result = new LegacyZalrenix.Folder
            {
                Quantity = assembly.Quantity,
                Text = assembly.Text,
            };

            // Each part number becomes a line with quantity 1. The mounting code depends only on
            // the construction name, so every line of one assembly gets the same code.
            foreach (string partNumber in assembly.PartNumbers)
            {
                string mountingCode = GetMountingCodeByConstructionName(assembly.Construction);
                LegacyZalrenix.Line line = CreateLineFromPartNumber(project, partNumber, mountingCode, 1.0);
                result.Nodes.Add(line);
            }

            return result;
        }

        private LegacyZalrenix.Line CreateLineFromPartNumber(LegacyZalrenix.Project project, string partNumber, string mountingCode, double quantity)
        {
            // A part number without an equipment entry gives no line, like equipment without a
            // reference number.
            LegacyCaddy.Equipment equipment = sourceProject.FindEquipment(partNumber);
            return equipment == null ? null : CreateLineFromEquipment(project, equipment, mountingCode, quantity);
        }

        private LegacyZalrenix.Line CreateLineFromEquipment(
            LegacyZalrenix.Project project, 
            LegacyCaddy.Equipment equipment, 
            string mountingCode, 
            double quantity)
        {
            // EnsureProduct returns null when the equipment has no reference number, and then no
            // line is made.
            LegacyZalrenix.Product product = EnsureProduct(project, equipment);
            if (product != null)
            {
                // Records the code on the product, so its Assemblies list names each code used
                // with it.
                if (!string.IsNullOrEmpty(mountingCode))
                {
                    product.EnsureAssembly(mountingCode);
                }

                LegacyZalrenix.Line result = new LegacyZalrenix.Line
                {
                    Quantity = quantity,
                    IsLocal = product.IsLocal,
                    Subject = product,
                    AssemblyCode = mountingCode,
                };

                result.Note.AssignPropertiesData(GetPropertiesAsDelimitedText(equipment.Properties));

                return result;
            }

            return null;
        }

        public LegacyZalrenix.Project TargetProject => targetProject ?? (targetProject = ConvertProject(sourceProject));

        /// <summary>
        /// Maps source property names to output names, parsed from the IncludeProperties setting on
        /// first read.
        /// </summary>
        public Dictionary<string, string> PropertyDictionary => propertyDictionary ?? (propertyDictionary = CreateStringDictionaryFromStrings(settings.IncludeProperties.Cast<string>()));

        private string GetPropertiesAsDelimitedText(IEnumerable<LegacyCaddy.Property> properties)
        {
            // Keeps only properties whose names are dictionary keys (case-sensitive match) and
            // renames them. For example, mapping Width=W with properties Width=30 and Depth=5
            // yields "W=30" alone, and two matches are joined as "W=30";"H=20".
            var includedProperties =
                from p in properties
                where PropertyDictionary.ContainsKey(p.Name)
                let newName = PropertyDictionary[p.Name]
                select new { Name = newName, p.Value };

            var output = (
                from p in includedProperties
                select $"\"{p.Name}={p.Value}\"").ToArray();

            // Returns null rather than an empty string when nothing matches, which leaves the note
            // empty.
            return output.Length == 0 ? null : string.Join(";", output);
        }

        /// <summary>
        /// Maps mounting codes to construction names from the MountingCodes setting. Lookups go
        /// from a name back to its code.
        /// </summary>
        protected Dictionary<string, string> MountingCodeDictionary => mountingCodeDictionary ?? (mountingCodeDictionary = CreateStringDictionaryFromStrings(settings.MountingCodes.Cast<string>()));

        private string GetMountingCodeByConstructionName(string constructionName)
        {
            var q =
                from m in MountingCodeDictionary
                where string.Equals(m.Value, constructionName, StringComparison.InvariantCultureIgnoreCase)
                select m.Key;

            // Returns null when no name matches, ignoring case. SingleOrDefault throws if two
            // codes share one name.
            return q.SingleOrDefault();
        }

        /// <summary>
        /// Splits each item at '='. Items without '=' are skipped, a=b=c keeps only a mapped to b,
        /// and a repeated key makes Add throw.
        /// </summary>
        private Dictionary<string, string> CreateStringDictionaryFromStrings(IEnumerable<string> strings)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string item in strings)
            {
                string[] parts = item.Split('=');
                if (parts.Length > 1)
                {
                    result.Add(parts[0], parts[1]);
                }
            }

            return result;
        }

        private LegacyZalrenix.Product EnsureProduct(
            LegacyZalrenix.Project project,
            LegacyCaddy.Equipment equipment)
        {
            string referenceNumber = equipment.ReferenceNumber;
            // Equipment without a product number becomes a local product, which
            // RemoveGlobalSubjects keeps.
            bool isLocal = !equipment.HasProductNumber;

            if (string.IsNullOrEmpty(referenceNumber))
            {
                return null;
            }

            // Equipment sharing a reference number reuses one product. Subjects is still the
            // constructor's list here, because ConvertProject nulls it only after the loop.
            LegacyZalrenix.Product result = project.FindSubject<LegacyZalrenix.Product>(referenceNumber);
            if (result == null)
            {
                result = new LegacyZalrenix.Product
                {
                    IsLocal = isLocal,
                    Id = referenceNumber,
                    Text = equipment.Text,
                };
                project.Subjects.Add(result);
            }

            return result;
        }
    }
}
