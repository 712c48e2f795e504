/*
 * Three folder kinds, stored with the fixed values 0, 1 and 2.
 */
namespace SeeImport.Models.Zalrenix
{
    public enum FolderKind
    {
        Standard = 0,
        Offer = 1,
        Cost = 2
    }
}
