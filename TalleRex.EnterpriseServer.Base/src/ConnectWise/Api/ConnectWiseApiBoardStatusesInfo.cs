/*
 * Two small lookup records: service priorities with a sort order, and board statuses with a closed
 * flag and an optional escalation status.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    // Priority (service/priority)
    public class ConnectWiseApiServicePriority
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int SortOrder { get; set; }
    }

    /// <summary>
    /// Lighter status shape than ConnectWiseApiBoardStatus; it is the element type of
    /// ConnectWiseApiBoardData.Statuses.
    /// </summary>
    public class ConnectWiseApiBoardStatusInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool ClosedStatus { get; set; }

        /// <summary>
        /// Nullable; the status may carry no escalation value.
        /// </summary>
        public string? EscalationStatus { get; set; }
    }
}
