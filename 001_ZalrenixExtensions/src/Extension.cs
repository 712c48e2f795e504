/*
 * Gives extension classes shared plumbing: reading app settings from the extension assembly's own
 * config file, reading 16- and 32-pixel icons from embedded resources as hex text, and holding
 * setting values in memory. Subclasses supply the name, the assembly and the icon resource names,
 * and both the config and resource lookups go through GetExtensionAssembly.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace Zalrenix.Extensions
{
    public abstract class Extension : IExtension
    {
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        public abstract string Name { get; }

        public virtual string ExtensionTypeId => string.Empty;

        protected abstract Assembly GetExtensionAssembly();

        protected string GetAppSetting(string key)
        {
            // Get the configuration file. 
            var assemblyPath = GetExtensionAssembly().Location;
            // OpenExeConfiguration with a path reads that path plus ".config", so settings come
            // from the config file next to the extension assembly; an absent key yields an empty
            // string.
            var configuration = ConfigurationManager.OpenExeConfiguration(assemblyPath);
            var element = configuration.AppSettings.Settings[key];
            return element != null ? element.Value : string.Empty;
        }

        protected abstract string Icon16DataResourceName { get; }

        protected abstract string Icon32DataResourceName { get; }

        private Stream GetResourceStream(string name)
        {
            var assembly = GetExtensionAssembly();
            // ChangeExtension with "" keeps the dot, so a module "Abc.dll" and resource "Icon.png"
            // give the name "Abc.Icon.png".
            var assemblyResourceName = Path.ChangeExtension(assembly.ManifestModule.Name, "");
            return assembly.GetManifestResourceStream(assemblyResourceName + name);
        }

        public string GetIcon16Data()
        {
            using (var stream = GetResourceStream(Icon16DataResourceName))
            using (var reader = new BinaryReader(stream))
            {
                var bytes = reader.ReadBytes((int)stream.Length);
                // Each byte becomes two uppercase hex digits with no separator, for example bytes
                // 0x1F 0xA0 give "1FA0"; a missing resource makes this call throw instead.
                return BitConverter.ToString(bytes).Replace("-", string.Empty);
            }
        }

        public string GetIcon32Data()
        {
            using (var stream = GetResourceStream(Icon32DataResourceName))
            using (var reader = new BinaryReader(stream))
            {
                var bytes = reader.ReadBytes((int)stream.Length);
                return BitConverter.ToString(bytes).Replace("-", string.Empty);
            }
        }

        public virtual string GetSettingKeys()
        {
            return string.Empty;
        }

        public string GetSettingValue(string key)
        {
            // Values live only in this instance's memory; an unknown key reads as an empty string,
            // and SetSettingValue overwrites any earlier value.
            return settings.ContainsKey(key) ? settings[key] : string.Empty;
        }

        public void SetSettingValue(string key, string value)
        {
            settings[key] = value;
        }
    }
}
