// Stand-in for Microsoft.ReportViewer.Common's access-denied error (Microsoft.ReportingServices.Diagnostics.Utilities),
// which no registry serves: raised for a user the report is not open to.
using System;

namespace Microsoft.ReportingServices.Diagnostics.Utilities
{
    public class AccessDeniedException : Exception
    {
        public AccessDeniedException(string userName)
            : base("The user '" + userName + "' may not open this report.")
        {
        }
    }
}
