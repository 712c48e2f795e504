/*
 * Converts a host order into a basket and flattens that basket into string key/value pairs for a
 * form post. FromOrder sorts the order lines by number. It files each number as either a 13-digit
 * EAN or a source id, and it turns quantity and unit price into whole hundredths. ToDictionary
 * writes three header fields into a fresh dictionary. It then lets a Publisher add each item's
 * marked properties under an indexed "content[n]" prefix in that same dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Zalrenix.Extensions.Models;
using Order = Zalrenix.Extensions.Models.Order;

namespace Zalrenix.Extensions.ProSave.Models
{
    public class Basket
    {
        private readonly List<BasketItem> items = new List<BasketItem>();

        public string HostContainerId { get; set; }

        public string HostContainerName { get; set; }

        public string PurchaseRef { get; set; }

        public IList<BasketItem> Items
        {
            get { return this.items; }
        }

        public static Basket FromOrder(Order order)
        {
            var basket = new Basket
                {
                    HostContainerId = order.Id,
                    HostContainerName = order.Title
                };

            // Lines are sorted by their Number string with the default string comparer, so "10"
            // comes before "9".
            foreach (var line in order.OrderLines.OrderBy(l => l.Number))
            {
                var number = line.Number;
                // Exactly one of EanNumber and SourceId gets the number and the other gets an
                // empty string. For example, "5701234567890" fills EanNumber and "A-12" fills
                // SourceId. Empty values are later left out of the post.
                var isEanNumber = IsEanNumber(number);
                var eanNumber = isEanNumber ? number : string.Empty;
                var sourceId = isEanNumber ? string.Empty : number;

                basket.Items.Add(new BasketItem
                    {
                        EanNumber = eanNumber,
                        Text = line.Text,
                        Unit = line.UnitName,
                        Quantity = DoubleToInt(line.Quantity),
                        NetPricePerUnit = DoubleToInt(line.NetUnitPrice),
                        SourceId = sourceId, 
                        VendorName = line.SupplierName
                    });
            }

            return basket;
        }

        /// <summary>
        /// Scales by 100 and rounds to the nearest integer, so 19.99 becomes 1999 even though 19.99
        /// * 100 is slightly below 1999 in double arithmetic. Values beyond the Int32 range make
        /// Convert throw.
        /// </summary>
        private static int DoubleToInt(double value)
        {
            return System.Convert.ToInt32(value * 100);
        }

        private static bool IsEanNumber(string number)
        {
            // Only the shape is tested: all characters are digits and there are exactly 13 of
            // them.
            return number.All(char.IsDigit) && number.Length == 13;
        }

        public Dictionary<string, string> ToDictionary()
        {
            var dictionary = new Dictionary<string, string>();
            // The publisher writes into this same dictionary instance, so the item keys end up
            // next to the header keys.
            var publisher = new Publisher(dictionary);

            dictionary["hostContainerID"] = this.HostContainerId;
            dictionary["hostContainerName"] = this.HostContainerName;
            dictionary["purchaseRef"] = this.PurchaseRef;

            var index = 0;
            foreach (var item in this.Items)
            {
                // The first item's EAN, for example, ends up under the key "content[0][ean]".
                publisher.AddObject(string.Format("content[{0}]", index), item);
                index++;
            }

            return dictionary;
        }
    }
}
