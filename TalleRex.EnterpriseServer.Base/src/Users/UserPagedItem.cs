/*
 * One row of a paged user listing. It holds the user's own fields and, after them, the owner's
 * name, role and email, plus package count and company details, all flattened into a single
 * serializable object.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    [Serializable]
    public class UserPagedItem
    {
        public int UserID { get; set; }
        public int RoleID { get; set; }
        public int StatusID { get; set; }
        public string SubscriberNumber { get; set; }
        public int LoginStatusID { get; set; }
        public int FailedLogins { get; set; }
        public int OwnerID { get; set; }
        /// <summary>
        /// Both timestamps are nullable, so a row may carry no creation or change time.
        /// </summary>
        public DateTime? Created { get; set; }
        public DateTime? Changed { get; set; }
        public string Comments { get; set; }
        public bool IsPeer { get; set; }
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public string OwnerUsername { get; set; }
        public string OwnerFirstName { get; set; }
        public string OwnerLastName { get; set; }
        /// <summary>
        /// Nullable, like the package count below, so a row can hold no value here.
        /// </summary>
        public int? OwnerRoleID { get; set; }
        public string OwnerFullName { get; set; }
        public string OwnerEmail { get; set; }
        public int? PackagesNumber { get; set; }
        public string CompanyName { get; set; }
        public bool EcommerceEnabled { get; set; }

        public string PAMIdentity { get; set; }

        public string ConnectWiseCompanyId { get; set; }

        /// <summary>
        /// A plain bool, so a row always reports true or false.
        /// </summary>
        public bool HasAuthenticatorOtpSecret { get; set; }
    }
}
