/*
 * Exception that carries a URL alongside its message. The constructor sets Url once, and it is
 * read-only afterwards.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.ExternalLogin
{
    public class ExternalLoginNeedRedirectionException : Exception
    {
        public ExternalLoginNeedRedirectionException(string message, string url) : base(message)
        {
            Url = url;
        }

        public string Url { get; }
    }
}
