using System;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // ExchangeAccounts columns the User Roles evaluator and writer read and set (TalleRex.EnterpriseServer.DataBase: CreatedDate datetime; the
        // flags bit NOT NULL DEFAULT 0, Migration 3019's MFA exclusion reason nvarchar(1024) NULL and its date NULL;
        // DeviceProfileOverride int NULL).
        public DateTime CreatedDate { get; set; }
        public bool ExcludeFromMFACompliance { get; set; }
        public string ExclusionReasonMFACompliance { get; set; }
        public DateTime? ExclusionReasonMFAComplianceUpdatedOn { get; set; }
        public bool AutoRenewPassword { get; set; }
        public bool? ExcludedFromIUReport { get; set; }
        public bool ExcludeFromMailchimpSync { get; set; }
        public int? DeviceProfileOverride { get; set; }
    }
}
