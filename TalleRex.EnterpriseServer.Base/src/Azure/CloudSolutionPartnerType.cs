namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// Explicit values so the stored number survives reordering.
    /// </summary>
    public enum CloudSolutionPartnerType
    {
        Direct = 0,
        InDirect = 1,
        CSP = 2,
        // AzureSubscriptionsController's spelling.
        Indirect = InDirect,
        // Office365LicensesController leaves MPN partners out of the policy repair.
        Mpn = 3,
        // MosO365CredentialRegenerateTask regenerates this partner type's tenant app credentials (the others are updated).
        Lanvalia = 4
    }
}
