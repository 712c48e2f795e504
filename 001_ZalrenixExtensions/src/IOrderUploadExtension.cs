/*
 * Extension that can also take an order as XML text.
 */
namespace Zalrenix.Extensions
{
    public interface IOrderUploadExtension : IExtension
    {
        string UploadOrder(string orderXml);
    }
}
