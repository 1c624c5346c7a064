namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// What one automatic diagnosis does about the device's help-desk ticket (DiagnosisTicketText.Decide).
/// </summary>
public enum DiagnosisTicketAction
{
    Create,
    Append,
    Skip,
    CloseAndCreate
}

/// <summary>
/// The state the help desk reports for the ticket a device's open link names.
/// </summary>
public enum DiagnosisTicketLiveState
{
    Open,
    Closed,
    NotFound,
    Unavailable
}
