/*
 * Exception carrying a numeric error code, default 1, which ExtensionManager copies into its error
 * response.
 */
using System;

namespace Zalrenix.Extensions
{
    public class ExtensionError : Exception
    {
        public ExtensionError(string message, Exception innerException = null, int errorCode = 1) : base(message, innerException) =>  ErrorCode = errorCode;

        public int ErrorCode { get; private set; }
    }
}
