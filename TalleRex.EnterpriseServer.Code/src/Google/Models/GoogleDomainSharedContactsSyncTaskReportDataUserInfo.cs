/*
 * Records one account's contact details and its sync status and error, keyed by account id and
 * principal name.
 */
namespace TalleRex.EnterpriseServer.Code.Google.Models
{
    public class GoogleDomainSharedContactsSyncTaskReportDataUserInfo
    {
        public int AccountId { get; set; }
        public string UserPrincipalName { get; set; }

        public string PrimaryEmailAddress { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobileNumber { get; set; }
        public string Location { get; set; }

        public string Status { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// A null part becomes empty but the space stays. For example, FirstName "Ann" with
        /// LastName null gives "Ann ".
        /// </summary>
        public string FullName => FirstName + " " + LastName;
    }
}
