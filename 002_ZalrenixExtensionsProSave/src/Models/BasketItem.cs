/*
 * One basket line; each Publish name is the form field that Publisher emits, so item 2's Quantity
 * is posted as content[2][qty].
 */
namespace Zalrenix.Extensions.ProSave.Models
{
    public class BasketItem
    {
        [Publish("ean")]
        public string EanNumber { get; set; }

        [Publish("name")]
        public string Text { get; set; }

        [Publish("qty")]
        public int Quantity { get; set; }

        [Publish("unit")]
        public string Unit { get; set; }

        /// <summary>
        /// Holds hundredths, as produced by Basket.FromOrder, and is published as a plain integer
        /// string.
        /// </summary>
        [Publish("netPricePerUnit")]
        public int NetPricePerUnit { get; set; }

        [Publish("sourceID")]
        public string SourceId { get; set; }

        [Publish("vendorName")]
        public string VendorName { get; set; }
    }
}
