namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum DeviceTicketSource
    {
        /// <summary>
        /// Diagnosis = 0 is the default ticket source.
        /// </summary>
        Diagnosis = 0,
        WindowsUpdateSla = 1,
        WindowsNotActivated = 2,
        EndOfServicing = 3,
        // ConnectWiseController.GetAllDiagnosisTicketsAsync (another version) shows device ticket records as these.
        Alert = 4,
        Security = 5,
        General = 6,
    }
}
