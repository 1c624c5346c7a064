using System;
using Microsoft.AspNetCore.Http;

namespace TalleRex.Base.MvcWebApi
{
    /// <summary>
    /// Decides how much of a failed action's exception its caller is told.
    /// </summary>
    public interface IFailureResponsePolicy
    {
        FailureDisclosure Evaluate(HttpContext httpContext, Exception exception, string action);
    }

    public class FailureDisclosure
    {
        /// <summary>The exception's type, text and trace go in the response.</summary>
        public bool ShowDetails { get; set; }

        /// <summary>The message goes in the response.</summary>
        public bool ShowMessage { get; set; }

        /// <summary>The message to show instead of the exception's own.</summary>
        public string Message { get; set; }

        /// <summary>The reference under which the failure was recorded.</summary>
        public string AuditReference { get; set; }
    }
}
