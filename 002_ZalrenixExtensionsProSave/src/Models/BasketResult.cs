/*
 * The JSON reply to a basket upload, deserialized by ShoppingManager: a return code, a message,
 * and the products the service rejected.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zalrenix.Extensions.ProSave.Models
{
    public class BasketResult
    {
        public int ReturnValue { get; set; }

        public string ReturnMessage { get; set; }

        public List<ProductResult> FailedProducts { get; set; }

        /// <summary>
        /// Is true only when the list is present and non-empty, so a reply without that field
        /// counts as having no failures.
        /// </summary>
        public bool HasFailedProducts
        {
            get { return this.FailedProducts != null && this.FailedProducts.Any(); }
        }

        public class ProductResult
        {
            public string Ean { get; set; }

            public string Name { get; set; }

            public string Unit { get; set; }

            /// <summary>
            /// Quantity and price come back as strings here, unlike the integer fields on
            /// BasketItem.
            /// </summary>
            public string Qty { get; set; }

            public string NetPricePerUnit { get; set; }

            public string SourceId { get; set; }

            public string VendorName { get; set; }

            public string ImportMessage { get; set; }
        }
    }
}
