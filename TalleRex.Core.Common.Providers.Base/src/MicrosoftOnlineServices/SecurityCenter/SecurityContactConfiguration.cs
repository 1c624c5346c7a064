/*
 * Lists security contact emails with flags for notifications and for also notifying admins.
 */
using System.Collections.Generic;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.SecurityCenter
{
    public class SecurityContactConfiguration
    {
        public List<string> SecurityContactEmails { get; set; }
        public bool AreNotificationsOn { get; set; }
        public bool SendToAdminOn { get; set; }
    }
}
