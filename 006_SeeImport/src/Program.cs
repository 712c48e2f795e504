/*
 * A command-line entry that converts a source project file into the target XML format. The first
 * argument is the input path and the second is the output path. Loading, conversion and saving run
 * in that order, and reading TargetProject triggers the conversion.
 */
using System;
using System.Windows.Forms;
using SeeImport.Models.Caddy;
using SeeImport.Models.Zalrenix;
using System.IO;
using SeeImport.Models;
using SeeImport.Properties;


namespace SeeImport
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            // With fewer than two arguments, it shows an error box titled with the executable name
            // in upper case and exits.
            if (args.Length < 2)
            {
                MessageBox.Show(
                    "Source and target filename must be specified",

                    Path.GetFileNameWithoutExtension(Application.ExecutablePath).ToUpper(),

                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                return;
            }

            string source = args[0];
            string target = args[1];

            Models.Caddy.Project caddyProject = Models.Caddy.Project.LoadFromFile(source);
            ProjectConverter converter = new ProjectConverter(
                    caddyProject,
                    Settings.Default);

            Models.Zalrenix.Project zalrenixProject = converter.TargetProject;
            zalrenixProject.SaveToFile(target);
        }
    }
}
