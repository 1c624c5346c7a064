using System;

namespace TalleRex.Base.BaseProxy.Base.Models
{
    /// <summary>
    /// A caller presented a token the server will not honour. The enterprise server's error policy
    /// counts it as an expected failure (no audit reference), not a fault.
    /// </summary>
    public class InvalidTokenException : Exception
    {
        public InvalidTokenException(string message)
            : base(message)
        {
        }
    }
}
