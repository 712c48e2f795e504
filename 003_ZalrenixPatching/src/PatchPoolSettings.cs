/*
 * Carries a single settable string value, with no logic.
 */
namespace Zalrenix.Patching
{
    public class PatchPoolSettings
    {
        /// <summary>
        /// Null until assigned; any string, including empty, is accepted.
        /// </summary>
        public string InitialPatchId { get; set; }
    }
}
