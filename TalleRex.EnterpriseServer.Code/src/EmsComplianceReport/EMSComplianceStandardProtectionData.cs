namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    /// <summary>
    /// Holds the Standard Protection state used for the StandardProtection report columns.
    /// </summary>
    public class EMSComplianceStandardProtectionData
    {
        /// <summary>
        /// Gets or sets the value indicating whether Microsoft 365 Standard Protection is configured.
        /// </summary>
        public bool IsConfigured { get; set; }
    }
}
