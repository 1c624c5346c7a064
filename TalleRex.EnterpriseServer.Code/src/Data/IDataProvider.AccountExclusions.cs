namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>The account's MFA-compliance exclusion, its reason and who set it (procedure UpdateExchangeAccountExclusionReasonData, Migration 3019; it stamps the date).</summary>
        void UpdateExchangeAccountExclusionReasonData(int accountId, bool excludeFromMFACompliance, string exclusionReasonMFACompliance, int? exclusionReasonMFAComplianceUpdatedBy);

        /// <summary>ExchangeAccounts.ExcludeFromMFAEnforcement (procedure UpdateExchangeAccountExcludeFromMFAEnforcement, Migration 3108).</summary>
        void UpdateExchangeAccountExcludeFromMFAEnforcement(int accountId, bool excludeFromMFAEnforcement);

        /// <summary>ExchangeAccounts.ExcludeFromBlockLegacyAuthentication (procedure of that name, Migration 3213).</summary>
        void UpdateExchangeAccountExcludeFromBlockLegacyAuthentication(int accountId, bool excludeFromBlockLegacyAuthentication);

        /// <summary>ExchangeAccounts.IgnoreOversizedMailboxCondition (procedure of that name, Migration 4193).</summary>
        void UpdateExchangeAccountIgnoreOversizedMailboxCondition(int accountId, bool ignoreOversizedMailboxCondition);
    }
}
