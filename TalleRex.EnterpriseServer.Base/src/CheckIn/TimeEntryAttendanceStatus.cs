namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    // Attendance outcome used by check-in flows.
    public enum TimeEntryAttendanceStatus
    {
        /// <summary>
        /// Explicit values keep stored or serialized numbers stable if members are reordered.
        /// </summary>
        OnTime = 0,
        Late = 1
    }
}
