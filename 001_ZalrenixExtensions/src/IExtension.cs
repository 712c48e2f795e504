/*
 * Members each extension offers the manager: a name for lookup, a type id, icon data and settings.
 */
namespace Zalrenix.Extensions
{
    public interface IExtension
    {
        string Name { get; }

        string ExtensionTypeId { get; }

        string GetIcon16Data();

        string GetIcon32Data();

        string GetSettingKeys();

        string GetSettingValue(string key);

        void SetSettingValue(string key, string value);
    }
}
