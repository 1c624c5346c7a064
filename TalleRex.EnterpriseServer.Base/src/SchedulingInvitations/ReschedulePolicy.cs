/*
 * Holds rescheduling limits (buffer minutes, maximum days, daily cap percent) and whether to add
 * customer and internal notes and a rescheduling link with a message.
 */
namespace TalleRex.EnterpriseServer.Base.SchedulingInvitations
{
    public class ReschedulePolicy
    {
        public int BufferMinutes { get; set; }
        public int MaxDays { get; set; }
        public int DailyCapPercent { get; set; }
        public bool AddCustomerNote { get; set; }
        public bool IncludeReschedulingLink { get; set; }
        public string ReschedulingMessage { get; set; }
        public bool AddInternalNote { get; set; }
    }
}
