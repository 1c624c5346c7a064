namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// Outcome of comparing the imported alert rules with the TalleRex records, one value per rule.
    /// </summary>
    public enum AzureAlertRuleChangeType
    {
        /// <summary>
        /// New alert rule was detected on the Azure portal that we didn't know about and was imported.
        /// </summary>
        Imported,

        /// <summary>
        /// Alert rule in TalleRex reflected this rule, but it was renamed on the Azure portal.
        /// This will be the name recorded after the import.
        /// </summary>
        Updated,

        /// <summary>
        /// An alert rule was found in TalleRex, but it no longer exists on the Azure portal and
        /// a CP user confirmed that the rule should be deleted in TalleRex also.
        /// </summary>
        NoLongerInAzure,

        /// <summary>
        /// Newly encountered alert rule according to TalleRex records, but this rule already exists with a different name.
        /// This could happen if alert rules were renamed locally rather than on the Azure portal.
        /// This is only a warning for a CP user to update the alert rule name locally.
        /// </summary>
        Skipped,

        /// <summary>
        /// The name TalleRex.EnterpriseServer.Code's alert rule sync gives an imported rule.
        /// </summary>
        Added = Imported,

        /// <summary>
        /// The name TalleRex.EnterpriseServer.Code's alert rule sync gives a rule gone from the Azure portal.
        /// </summary>
        RemovedInAzure = NoLongerInAzure,
    }
}
