/*
 * Checks the SeeImport program end to end. The test runs the program's Main on a sample export
 * from the test data folder, then walks the written project XML with two small helpers. It asserts
 * folder nesting, shared module ids, quantities, notes, product lines and the reduced product
 * list.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class SeeImportTests
    {
        /// <summary>
        /// Finds the one TFolder child whose Text matches; Single throws on none or several, so a
        /// duplicated folder fails the test.
        /// </summary>
        private static XElement Folder(XElement parent, string text) =>
            parent.Element("Nodes").Elements("TFolder").Single(f => (string)f.Element("Text") == text);

        /// <summary>
        /// Returns null when the node has no Note, otherwise the text of its PropertiesData.
        /// </summary>
        private static string NoteData(XElement node) => (string)node.Element("Note")?.Element("TAbacusNote").Element("PropertiesData");

        [Fact]
        public void Converts_a_caddy_export_into_a_project_file()
        {
            var target = Path.Combine(TestSupport.NewTempFolder(), "project.xml");
            // Main is private, so it is looked up by name in the assembly that holds Formatting.
            // The cast to object keeps the string array as one argument, instead of letting it
            // fill params as two separate strings.
            TestSupport.CallPrivate(typeof(SeeImport.Models.Formatting).Assembly.GetType("SeeImport.Program"), "Main",
                (object)new[] { Path.Combine(TestSupport.BaseDirectory, "data", "CaddyExport.xml"), target });

            var project = XElement.Load(target);
            Assert.Equal("TProject", project.Name);
            Assert.Equal("Villa Nord", (string)project.Element("Text"));
            // No text anywhere in the output may contain Ukendt.
            Assert.DoesNotContain("Ukendt", project.ToString());

            // Folder path category/page/room; equal assemblies share one module id.
            var spots = Folder(Folder(project, "Belysning"), "Spots");
            var kitchenSpot = Folder(Folder(Folder(spots, "Stueplan"), "Køkken"), "Spot indbygget gips");
            var bathSpot = Folder(Folder(Folder(spots, "1. sal"), "Bad"), "Spot indbygget gips");
            var socket = Folder(Folder(Folder(Folder(project, "Belysning"), "Stueplan"), "Køkken"), "Lampeudtag påbygget marmor");
            // The kitchen and bath spots are the same assembly and share modul1, while the socket
            // gets the next id.
            Assert.Equal("modul1", (string)kitchenSpot.Element("Id"));
            Assert.Equal("modul1", (string)bathSpot.Element("Id"));
            Assert.Equal("modul2", (string)socket.Element("Id"));
            Assert.Equal("1", (string)spots.Element("Kind"));

            // Danish quantities, renamed properties in the notes, mounting code of a known construction.
            Assert.Equal("2,5", (string)kitchenSpot.Element("Quantity"));
            Assert.Equal("\"Højde=2400\"", NoteData(kitchenSpot));
            Assert.Equal("Skal færdiggøres", (string)kitchenSpot.Element("Note").Element("TAbacusNote").Element("Text"));
            var lines = kitchenSpot.Element("Nodes").Elements("TLine").ToList();
            Assert.Equal(new[] { "5701234567890", "E2" }, lines.Select(l => (string)l.Element("Subject").Element("TProduct").Element("Id")));
            Assert.Equal(new[] { "21", "21" }, lines.Select(l => (string)l.Element("AssemblyCode")));
            Assert.Equal(new[] { "FALSE", "TRUE" }, lines.Select(l => (string)l.Element("IsLocal")));
            Assert.Equal(new[] { "\"Farve=Hvid\"", "\"Tæthed=2.5\"" }, lines.Select(NoteData));
            // The socket's single line has no AssemblyCode element at all.
            Assert.Null(Assert.Single(socket.Element("Nodes").Elements("TLine")).Element("AssemblyCode"));

            // Only the local product stays in Subjects, with the mounting codes it is used with.
            var product = project.Element("Subjects").Elements("TProduct").Single();
            Assert.Equal("E2", (string)product.Element("Id"));
            Assert.Equal("Indbygningsdåse", (string)product.Element("Text"));
            Assert.Equal(new[] { "21" }, product.Element("Assemblies").Elements("TAssembly").Select(a => (string)a.Element("Id")));
        }
    }
}
