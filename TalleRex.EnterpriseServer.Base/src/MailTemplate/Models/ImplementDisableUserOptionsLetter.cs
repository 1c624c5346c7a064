/*
 * Mail model for the outcome of disabling a user: the account, any business errors, and one flag
 * per disable option applied.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class ImplementDisableUserOptionsLetter : StatementModel
    {
        public bool IsFail { get; set; }
        /// <summary>
        /// Derived from IsFail on each read: true gives "Failed" and false gives "Success"; the
        /// Errors list is not consulted.
        /// </summary>
        public string Result => IsFail ? "Failed" : "Success";
        public OrganizationUser Account { get; set; }
        public List<BusinessError> Errors { get; set; }

        public bool RemoveAllMobileDevices { get; set; }
        public bool RemoveAllRules { get; set; }
        public bool ResetPassword { get; set; }
        public bool RemoveFromAllGroups { get; set; }
        public bool HideFromGlobalAddressList { get; set; }
        public bool DisableOneDriveSharing { get; set; }
        public bool RevokeAllSessions { get; set; }
    }
}
#pragma warning restore 1591
