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
    }
}
