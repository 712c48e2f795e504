/*
 * Flattens an object's marked properties into a caller-owned dictionary, writing keys of the form
 * "prefix[name]" in place. Only the attribute name decides the key, so the property name itself
 * never appears in the output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Zalrenix.Extensions.ProSave.Models
{
    internal class Publisher
    {
        private readonly Dictionary<string, string> dictionary;

        public Publisher(Dictionary<string, string> dictionary)
        {
            this.dictionary = dictionary;
        }

        public void AddObject(string prefix, object obj)
        {
            // Only public instance properties that carry PublishAttribute are written; all others
            // are skipped.
            foreach (var info in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attribute = info.GetCustomAttribute<PublishAttribute>();
                if (attribute == null)
                    continue;

                var value = info.GetValue(obj);
                // A null value adds no key at all, and an existing key is left untouched.
                if (value == null)
                    continue;

                var key = string.Format("{0}[{1}]", prefix, attribute.Name);
                // An existing entry with the same key is overwritten.
                this.dictionary[key] = ValueAsString(value);
            }
        }

        private static string ValueAsString(object value)
        {
            // Doubles and floats use a comma decimal separator with no grouping, so 1234.5 becomes
            // "1234,5". Anything else, including BasketItem's integers, uses plain ToString.
            if (value is double || value is float)
            {
                var format = new NumberFormatInfo
                    {
                        NumberDecimalSeparator = @",",
                        NumberGroupSeparator = string.Empty
                    };

                return Convert.ToDouble(value).ToString(format);
            }

            return value.ToString();
        }
    }
}
