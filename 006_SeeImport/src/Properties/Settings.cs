/*
 * Creates the one synchronized settings instance that Default returns, which supplies the property
 * and mounting-code mappings.
 */
namespace SeeImport.Properties {
    
    
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
    }
}
