/*
 * Mail template model for an app consent approval request, listing the customer, the app, the
 * requested permissions, the requester and an approval link.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AzureAppConsentApprovalRequestLetter : StatementModel
    {
        /// <summary>
        /// Each PropertyName matches its C# name exactly, but as a string it does not follow a
        /// rename of the property.
        /// </summary>
        [Statement(PropertyName = "User")]
        public UserInfo User { get; set; }

        [Statement(PropertyName = "CustomerName")]
        public string CustomerName { get; set; }

        [Statement(PropertyName = "AppName")]
        public string AppName { get; set; }

        [Statement(PropertyName = "AppId")]
        public string AppId { get; set; }

        [Statement(PropertyName = "RequestedPermissions")]
        public string RequestedPermissions { get; set; }

        [Statement(PropertyName = "RequestingUser")]
        public string RequestingUser { get; set; }

        [Statement(PropertyName = "ApprovalLink")]
        public string ApprovalLink { get; set; }
    }
}
