/*
 * Exception type with only the two standard constructors and no extra data.
 */
using System;

namespace TalleRex.Core.Web
{
    public class UnauthorizedServer : Exception
    {
        public UnauthorizedServer() { }
        public UnauthorizedServer(string message) : base(message) { }
    }
}
