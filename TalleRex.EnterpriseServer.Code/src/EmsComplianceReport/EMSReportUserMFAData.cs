/*
 * Describes one user for the MFA report: identity and contact details, MFA state and methods,
 * roles, and whether the user is excluded from the MFA check, with a reason.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSReportUserMFAData
    {
        public EMSReportUserMFAData() {
            // Roles start as an empty list. MfaMethods has no default and stays null until set.
            AzureRoles = new List<string>();
        }
        public int AccountId { get; set; }
        public string UserPrincipalName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Computed on each read. With FirstName "Ann" and LastName null the result is "Ann " with
        /// a trailing space, and with both names null it is a single space.
        /// </summary>
        public string FullName => $"{FirstName} {LastName}";
        public string MobileNumber { get; set; }
        public string OfficeNumber { get; set; }
        public string Location { get; set; }
        public string MfaState { get; set; }
        public string MfaCapable { get; set; }
        public string[] MfaMethods { get; set; }
        public string UserPreferredMfaMethod { get; set; }
        public string EntraAdLevel { get; set; }
        public List<string> AzureRoles { get; set; }
        /// <summary>
        /// The exclusion flag and its reason are separate fields, and nothing here ties them
        /// together.
        /// </summary>
        public bool ExcludeFromMFACompliance { get; set; }
        public string ExclusionReasonMFACompliance { get; set; }
    }
}
