using System;

namespace TalleRex.Providers.Base.ResultObjects
{
    /// <summary>
    /// The outcome of one license action (add, remove or change) on one account.
    /// </summary>
    [Serializable]
    public class ChangeO365LicenseResultObject : ResultObject
    {
        public int AccountId { get; set; }

        public string DisplayName { get; set; }

        public string UserPrincipalName { get; set; }

        /// <summary>
        /// "Add license", "Remove license" or "Change license".
        /// </summary>
        public string ActionType { get; set; }

        public string LicenseOfferId { get; set; }

        public string LicenseName { get; set; }

        public string NewLicenseName { get; set; }

        public DateTime DateTime { get; set; }

        /// <summary>
        /// Why the change failed; null on success.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
