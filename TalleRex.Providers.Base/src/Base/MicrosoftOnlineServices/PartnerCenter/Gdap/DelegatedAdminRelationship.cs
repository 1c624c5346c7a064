/*
 * GDAP delegated admin relationship as received from outside, plus a StatusType property that
 * converts the Status string into the enum each time it is read.
 */
using System;
using StringComparison = System.StringComparison;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap
{
    public class DelegatedAdminRelationship
    {
        #region externalProps

        public string Id { get; set; }
        public GdapCustomer Customer { get; set; }
        public AccessDetails AccessDetails { get; set; }
        public DateTime? ActivatedDateTime { get; set; }
        public DateTime? CreatedDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public DateTime? LastModifiedDateTime { get; set; }
        public string DisplayName { get; set; }
        public string Duration { get; set; }
        public string Status { get; set; }
        public string DataEtag { get; set; }
        public bool? ComplianceStatus { get; set; }
        #endregion
        #region internalProps
        /// <summary>
        /// Parses Status case-insensitively on every read. When Status is null or names no enum
        /// member, TryParse fails and the enum's zero value is returned, so a failed parse cannot
        /// be told apart from a status whose value is zero.
        /// </summary>
        public DelegatedAdminRelationshipStatus StatusType
        {
            get
            {
                DelegatedAdminRelationshipStatus statusType;
                Enum.TryParse(Status, true, out statusType);
                return statusType;
            }
        }
        #endregion
    }
}
