/*
 * Equipment whose text is its description and whose reference number is the digits of its product
 * number, or its id when that number has no digits.
 */
using System.Linq;

namespace SeeImport.Models.Caddy
{
    public class Equipment : Subject
    {
        public override string Text
        {
            get
            {
                return Description;
            }
        }

        public string Description
        {
            get
            {
                return GetStringPropertyValue("Description");
            }
        }

        public bool HasProductNumber
        {
            get
            {
                // A value made only of non-digits, such as dashes, counts as no product number.
                return !string.IsNullOrEmpty(UnformattedProductNumber);
            }
        }

        public string ProductNumber
        {
            get
            {
                return GetStringPropertyValue("EANnumber");
            }
        }

        public string UnformattedProductNumber
        {
            get
            {
                var value = ProductNumber;

                if (string.IsNullOrEmpty(value))
                    return string.Empty;
                else
                    return new string(value.Where(c => char.IsDigit(c)).ToArray());
            }
        }

        public string ReferenceNumber
        {
            get
            {
                // Falls back to Id, which is null when the id attribute was absent.
                return (HasProductNumber ? UnformattedProductNumber : Id);
            }
        }
    }
}
