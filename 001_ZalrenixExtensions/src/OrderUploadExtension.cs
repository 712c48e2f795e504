/*
 * Base for upload extensions: it parses incoming XML into an Order and hands it to the subclass,
 * and it reports the type id "OrderUpload".
 */
using Zalrenix.Extensions.Models;

namespace Zalrenix.Extensions
{
    public abstract class OrderUploadExtension : Extension, IOrderUploadExtension
    {
        protected abstract string UploadOrder(Order order);

        public override string ExtensionTypeId => "OrderUpload";

        public string UploadOrder(string orderXml) => UploadOrder(Order.FromXml(orderXml));
    }
}
