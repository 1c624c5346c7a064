namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum IntuneCompliantStatus
    {
        /// <summary>
        /// NotAvailable = 0, so a default value does not count as compliant or non-compliant.
        /// </summary>
        NotAvailable = 0,
        Compliant = 1,
        NotCompliant = 2,
        // Intune's grace period and not-yet-evaluated states (WindowsAgentController.DeviceStatusFilterAndCommands's report checks).
        Grace = 3,
        NotEvaluated = 4,
        // The names TalleRex.Portal.Modules's device grids give the states: joined and compliant, and not joined (no state).
        IntuneCompliant = Compliant,
        IntuneNotJoined = NotAvailable,
        IntuneDisabled = NotAvailable,
    }
}
