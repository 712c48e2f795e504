// Example host: does the host program's part for the add-in manager (001), and no more.
using System;
using System.IO;
using Zalrenix.Extensions;

namespace ExtensionHost
{
    /// <summary>
    /// Runs one add-in manager session from the command line and prints each call's answer as a
    /// "call: answer" line, so the output follows the order of the calls.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Arguments: the add-in folder, an order XML file, the user id and the user token.
        /// </summary>
        private static void Main(string[] args)
        {
            Print("InitializeExtensionManager", ExtensionManager.InitializeExtensionManager(args[0]));
            Print("GetExtensionCount", ExtensionManager.GetExtensionCount().ToString());
            var names = ExtensionManager.GetExtensionNames();
            Print("GetExtensionNames", names);

            // The names answer is parsed, and its Data is split on ';'. RemoveEmptyEntries drops
            // empty pieces, so Data "A;B;" gives the names A and B, and an empty Data gives no
            // loop passes.
            foreach (var name in ExtensionResponse.Parse(names).Data.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Print("GetExtensionTypeId", ExtensionManager.GetExtensionTypeId(name));
                Print("GetExtensionIcon16Data", ExtensionManager.GetExtensionIcon16Data(name));
                Print("GetExtensionIcon32Data", ExtensionManager.GetExtensionIcon32Data(name));
                Print("GetExtensionSettingKeys", ExtensionManager.GetExtensionSettingKeys(name));
                // UserId and UserToken are set on each add-in before its UploadOrder call. The
                // order file is read again for every add-in.
                Print("SetExtensionSettingValue UserId", ExtensionManager.SetExtensionSettingValue(name, "UserId", args[2]));
                Print("SetExtensionSettingValue UserToken", ExtensionManager.SetExtensionSettingValue(name, "UserToken", args[3]));
                Print("UploadOrder", ExtensionManager.UploadOrder(name, File.ReadAllText(args[1])));
            }
        }

        /// <summary>
        /// Writes the call name and the answer exactly as returned, with no parsing.
        /// </summary>
        private static void Print(string call, string answer)
        {
            Console.WriteLine("{0}: {1}", call, answer);
        }
    }
}
