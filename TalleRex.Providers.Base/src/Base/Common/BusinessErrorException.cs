using System;
using System.Linq;

namespace TalleRex.Providers.Base.Common
{
    /// <summary>
    /// An error the enterprise server shows its caller: the business errors it carries, each a
    /// code and a message; BusinessErrorCodes.Exception builds it from a numeric code.
    /// </summary>
    [Serializable]
    public class BusinessErrorException : Exception
    {
        public BusinessErrorException(params BusinessError[] errors)
            : base(string.Join(" ", (errors ?? new BusinessError[0]).Select(e => e.Message ?? e.Code)))
        {
            Errors = errors ?? new BusinessError[0];
        }

        public BusinessError[] Errors { get; }
    }
}
