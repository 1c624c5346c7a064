/*
 * Mail template model for an approved app consent. Its fields match the request letter, with
 * ApprovedBy in place of the requester and approval link.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AzureAppConsentApprovedLetter : StatementModel
    {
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

        /// <summary>
        /// Plain text, not a user object.
        /// </summary>
        [Statement(PropertyName = "ApprovedBy")]
        public string ApprovedBy { get; set; }
    }
}
