/*
 * Supplies Danish and English number format providers, each built once from a specific culture.
 * Node serializes quantities with the Danish one, so they carry a comma decimal separator.
 */
using System;
using System.Globalization;

namespace SeeImport.Models
{
    public static class Formatting
    {
        /// <summary>
        /// Dansk talformatering. 1.000,00
        /// </summary>
        public static IFormatProvider DanishNumberFormat => danishCulture.NumberFormat;

        /// <summary>
        /// Engelsk talformatering. 1,000.00
        /// </summary>
        public static IFormatProvider EnglishNumberFormat => englishCulture.NumberFormat;

        /// <summary>
        /// Initialized before first use and shared by every read of the properties.
        /// </summary>
        private static CultureInfo danishCulture = CultureInfo.CreateSpecificCulture("da");
        private static CultureInfo englishCulture = CultureInfo.CreateSpecificCulture("en");
    }
}
