/*
 * Hooks the basket upload into the host's order upload extension. An order becomes a basket, and a
 * ShoppingManager is built from the BaseUrl app setting, a constant app id and the per-user UserId
 * and UserToken settings. The URI returned by the service is handed back as a string.
 */
using System.Reflection;
using Zalrenix.Extensions.Models;
using Zalrenix.Extensions.ProSave.Models;

namespace Zalrenix.Extensions.ProSave
{
    public class ProSaveOrderUploadExtension : OrderUploadExtension
    {
        private const string AppId = "YOUR_APP_ID";

        public string BaseUrl
        {
            get { return GetAppSetting("BaseUrl"); }
        }

        private string UserId
        {
            get { return GetSettingValue("UserId"); }
        }

        private string UserToken
        {
            get { return GetSettingValue("UserToken"); }
        }

        public override string Name
        {
            get { return "ProSave"; }
        }

        /// <summary>
        /// Returns the assembly that holds this class.
        /// </summary>
        protected override Assembly GetExtensionAssembly()
        {
            return Assembly.GetExecutingAssembly();
        }

        protected override string Icon16DataResourceName
        {
            get { return "Images.ProSave_16x16.bmp"; }
        }

        protected override string Icon32DataResourceName
        {
            get { return "Images.ProSave_32x32.bmp"; }
        }

        /// <summary>
        /// A semicolon-separated list whose names match the keys read by UserId and UserToken.
        /// </summary>
        public override string GetSettingKeys()
        {
            return "UserId;UserToken";
        }

        private ShoppingManager GetShoppingManager()
        {
            // A new manager is built on every call, so the current setting values are read each
            // time.
            return new ShoppingManager(BaseUrl, AppId, UserId, UserToken);
        }

        /// <summary>
        /// ShoppingException and other failures are not caught here and propagate to the caller.
        /// </summary>
        protected override string UploadOrder(Order order)
        {
            var basket = Basket.FromOrder(order);
            var manager = GetShoppingManager();

            var result = manager.UploadBasket(basket);
            return result.ToString();
        }
    }
}
