/*
 * Holds either result data (code 0) or an error code and message, and converts to and from the
 * "code;text" string that ExtensionManager returns.
 */
using System;

namespace Zalrenix.Extensions
{
    public struct ExtensionResponse
    {
        public string Data;
        public int ErrorCode;
        public string ErrorMessage;

        public static ExtensionResponse CreateResult(string data) => new ExtensionResponse
        {
            ErrorCode = 0,
            Data = data
        };

        public static ExtensionResponse CreateError(int code, string message) => new ExtensionResponse
        {
            ErrorCode = code,
            ErrorMessage = message
        };

        public static ExtensionResponse Parse(string value)
        {
            // Only the first ';' separates the fields, so "0;a;b" parses to data "a;b"; text with
            // no ';' or a non-integer code throws ArgumentException.
            var index = value.IndexOf(';');
            if (index < 0)
                throw new ArgumentException("Invalid value", nameof(value));

            var codeStr = value.Substring(0, index);
            var message = value.Substring(index + 1, value.Length - index - 1);

            if (!int.TryParse(codeStr, out int code))
                throw new ArgumentException("Invalid code", nameof(value));

            return code == 0 ? CreateResult(message) : CreateError(code, message);
        }

        /// <summary>
        /// The code decides which field is written: 0 writes Data, any other code writes
        /// ErrorMessage.
        /// </summary>
        public override string ToString() => $"{ErrorCode};{(ErrorCode == 0 ? Data : ErrorMessage)}";
    }
}
