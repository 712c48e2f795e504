/*
 * Exposes static, COM-facing entry points over one private instance that holds every loaded
 * extension. InitializeExtensionManager scans a directory for matching DLLs, creates an instance
 * of each concrete IExtension type found and appends it to a shared list. The other calls look an
 * extension up by name and forward to it. Each string-returning call runs through CreateResponse,
 * so failures come back as "code;message" text instead of exceptions. Until initialization has
 * run, the list is empty and every lookup reports "Extension not found".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Zalrenix.Extensions
{
    // This class is exposed to COM. Its interface is designed to avoid
    // exceptions being raised across process boundaries. The only exceptions
    // are OutOfMemoryException and StackOverflowException, which cannot be 
    // caught anyway.

    public sealed class ExtensionManager
    {
        private ExtensionManager()
        {
        }

        // This class is a singleton.
        private static readonly ExtensionManager Current = new ExtensionManager();

        /// <summary>
        /// Filled only by AddExtension; loading again appends without clearing, and lookups by name
        /// take the first match.
        /// </summary>
        private readonly List<IExtension> extensions = new List<IExtension>();

        private IReadOnlyCollection<IExtension> Extensions => extensions;

        /// <summary>
        /// An ExtensionError keeps its own code and any other exception becomes code 1; for
        /// example, success with "abc" returns "0;abc", and an unknown name returns "1;Extension
        /// not found: X".
        /// </summary>
        private static string CreateResponse(Func<string> func)
        {
            ExtensionResponse response;
            try
            {
                response = ExtensionResponse.CreateResult(func.Invoke());
            }
            catch (ExtensionError e)
            {
                response = ExtensionResponse.CreateError(e.ErrorCode, e.Message);
            }
            catch (Exception e)
            {
                response = ExtensionResponse.CreateError(1, e.Message);
            }

            return response.ToString();
        }

        public static string InitializeExtensionManager(string path)
            => CreateResponse(() =>
            {
                Current.LoadExtensions(path);
                return string.Empty;
            });

        /// <summary>
        /// Returned as a plain int, not as a response string; it is 0 before initialization.
        /// </summary>
        public static int GetExtensionCount()
            => Current.Extensions.Count;

        /// <summary>
        /// Names are joined with ';', so two extensions give "0;A;B"; ExtensionResponse.Parse
        /// splits only at the first ';', so the data stays "A;B".
        /// </summary>
        public static string GetExtensionNames()
            => CreateResponse(() => GetExtensionNames(Current.Extensions));

        public static string GetExtensionTypeId(string extensionName)
            => CreateResponse(() =>
            {
                var extension = GetExtension(extensionName);
                return extension.ExtensionTypeId;
            });

        public static string GetExtensionIcon16Data(string extensionName)
            => CreateResponse(() =>
            {
                var extension = GetExtension(extensionName);
                return extension.GetIcon16Data();
            });

        public static string GetExtensionIcon32Data(string extensionName)
            => CreateResponse(() =>
            {
                var extension = GetExtension(extensionName);
                return extension.GetIcon32Data();
            });

        public static string GetExtensionSettingKeys(string extensionName)
            => CreateResponse(() =>
            {
                var extension = GetExtension(extensionName);
                return extension.GetSettingKeys();
            });

        public static string GetExtensionSettingValue(string extensionName, string key)
            => CreateResponse(() =>
            {
                var extension = GetExtension(extensionName);
                return extension.GetSettingValue(key);
            });

        public static string SetExtensionSettingValue(string extensionName, string key, string value)
            => CreateResponse(() =>
            {
                var extension = GetExtension(extensionName);
                extension.SetSettingValue(key, value);
                return string.Empty;
            });

        /// <summary>
        /// XML that cannot be read as an Order throws inside the extension and comes back as a code
        /// 1 response.
        /// </summary>
        public static string UploadOrder(string extensionName, string orderXml)
            => CreateResponse(() =>
            {
                var extension = GetOrderUploadExtension(extensionName);
                return extension.UploadOrder(orderXml);
            });

        private void LoadExtensions(string path)
        {
            // A null path means the process's current working directory.
            path = path ?? Directory.GetCurrentDirectory();

            // We only search for files named as we are.
            var callingAssembly = Assembly.GetCallingAssembly();
            var name = callingAssembly.GetName().Name;

            // With a name "Abc", the pattern matches both "Abc.dll" and "AbcShop.dll".
            var fileNames = Directory.GetFiles(path, name + "*.dll");
            LoadExtensionsFromAssemblies(fileNames);
        }

        private void LoadExtensionsFromAssemblies(IEnumerable<string> fileNames)
        {
            foreach (var fileName in fileNames)
            {
                LoadExtensionsFromAssembly(fileName);
            }
        }

        private void LoadExtensionsFromAssembly(string fileName)
        {
            // Any failure for one file, including an ExtensionError from AddExtension, is rethrown
            // as ExternalException, so its error code is lost and the caller sees code 1. Later
            // files are not scanned, but extensions already added stay in the list.
            try
            {
                // Look for all extensions.
                var assembly = Assembly.LoadFile(fileName);
                // GetTypes throws if any type in the assembly cannot be loaded, and that fails the
                // whole file.
                var types = assembly.GetTypes();
                var extensionTypes = types.Where(IsExtensionType).ToList();

                foreach (var extensionType in extensionTypes)
                {
                    AddExtension(extensionType);
                }
            }
            catch (Exception e)
            {
                throw new ExternalException($"Error loading extensions from assembly {fileName}: {e.Message}", e);
            }
        }

        private void AddExtension(Type extensionType)
        {
            try
            {
                // Requires a public parameterless constructor; a type whose IExtension comes from
                // another copy of this assembly does not cast, and is left out.
                var extension = Activator.CreateInstance(extensionType) as IExtension;
                if (extension != null)
                    extensions.Add(extension);
            }
            catch (Exception e)
            {
                throw new ExtensionError(
                    $"Error adding extension {extensionType.FullName}: {e.Message}", e);
            }
        }

        private static bool IsExtensionType(Type type)
        {
            if (type.IsInterface || type.IsAbstract)
                return false;

            // The match is by the interface's full name rather than type identity, which is why
            // AddExtension still checks the cast.
            var extension = type.GetInterface(typeof(IExtension).FullName);
            return extension != null;
        }

        private static string GetExtensionNames(IEnumerable<IExtension> extensions) => string.Join(";", extensions.Select(x => x.Name));

        private static IExtension GetExtension(string extensionName)
        {
            // String equality here is ordinal and case-sensitive.
            var extension = Current.Extensions.FirstOrDefault(x => x.Name == extensionName);
            if (extension == null)
                throw new KeyNotFoundException("Extension not found: " + extensionName);

            return extension;
        }

        /// <summary>
        /// An add-in that exists but does not implement IOrderUploadExtension is answered with an error.
        /// </summary>
        private static IOrderUploadExtension GetOrderUploadExtension(string extensionName) => GetExtension(extensionName) as IOrderUploadExtension
            ?? throw new ExtensionError("Not an order upload extension: " + extensionName);
    }
}
