using System;
using System.Linq;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// The exceptions built from business error codes: each carries the code (as its text) and a
    /// message, the caller's or the code's name.
    /// </summary>
    public static partial class BusinessErrorCodes
    {
        public static BusinessErrorException Exception(int code)
        {
            return Exception(code, null);
        }

        public static BusinessErrorException Exception(int code, string message)
        {
            return new BusinessErrorException(new BusinessError { Code = code.ToString(), Message = message ?? ToText(code) });
        }

        /// <summary>
        /// Throws the code's exception, or, with throwExcetion false, returns it for the caller to throw.
        /// </summary>
        public static BusinessErrorException Throw(int code, bool throwExcetion = true)
        {
            var exception = Exception(code);
            if (throwExcetion)
                throw exception;
            return exception;
        }

        public static BusinessErrorException Throw(params string[] messages)
        {
            return new BusinessErrorException(messages.Select(m => new BusinessError { Message = m }).ToArray());
        }

        public static string ToText(int code)
        {
            return GetName(code);
        }

        public static string Localize(int code)
        {
            return ToText(code);
        }

        /// <summary>The numeric code a business error carries as its text; 0 when it carries none.</summary>
        public static int GetIndex(string code)
        {
            return int.TryParse(code, out var index) ? index : 0;
        }

        public static bool HasCode(BusinessErrorException exception, int code)
        {
            return exception.Errors.Any(e => GetIndex(e.Code) == code);
        }

        /// <summary>The first numeric code of a business error exception; 0 for any other exception.</summary>
        public static int GetCode(Exception exception)
        {
            return exception is BusinessErrorException businessError
                ? businessError.Errors.Select(e => GetIndex(e.Code)).FirstOrDefault(c => c != 0)
                : 0;
        }

        public static string GetMessage(Exception exception)
        {
            return exception is BusinessErrorException businessError
                ? string.Join(" ", businessError.Errors.Select(e => e.Message ?? e.Code))
                : exception.Message;
        }
    }
}
