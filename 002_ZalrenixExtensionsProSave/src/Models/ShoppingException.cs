/*
 * Raised when a basket upload cannot be set up or is refused.
 */
using System;

namespace Zalrenix.Extensions.ProSave.Models
{
    public class ShoppingException : Exception
    {
        public ShoppingException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
