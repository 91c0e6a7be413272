/*
 * Pairs an error code with a message, built directly or from an exception, and formats both as
 * "code: message".
 */
using System;

namespace BriteNo.Commands
{
    public class Error : IError
    {
        public Error(string code, string message)
        {
            Code = code;
            Message = message;
        }

        public string Code { get; }
        public string Message { get; }

        /// <summary>
        /// The exception's type name becomes the code, e.g. "SocketException".
        /// </summary>
        public static Error FromException(Exception ex)
        {
            // Keeps only the type name and message; the stack trace and inner exceptions are not
            // carried.
            return new Error(ex.GetType().Name, ex.Message);
        }

        public override string ToString() => $"{Code}: {Message}";
    }
}
