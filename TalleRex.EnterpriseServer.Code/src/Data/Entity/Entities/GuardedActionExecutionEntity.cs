using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of GuardedActionExecution: one run of a guarded action against a target. Status holds a
    /// GuardedActionExecutionStatus; the constants below are the names the service gives those values.
    /// </summary>
    public partial class GuardedActionExecutionEntity
    {
        public const byte Running = (byte)GuardedActions.GuardedActionExecutionStatus.Started;
        public const byte Succeeded = (byte)GuardedActions.GuardedActionExecutionStatus.Succeeded;
        public const byte Failed = (byte)GuardedActions.GuardedActionExecutionStatus.Failed;
        // Undone by a reversing action.
        public const byte Compensated = (byte)GuardedActions.GuardedActionExecutionStatus.Reverted;
        // No longer holds its target (restored, or never completed): kept on the long window like a success.
        public const byte Released = (byte)GuardedActions.GuardedActionExecutionStatus.Expired;

        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string Action { get; set; }
        public string Target { get; set; }
        public string TargetHash { get; set; }
        public byte Status { get; set; }
        public string Channel { get; set; }
        public int CallerUserId { get; set; }
        public string CallerName { get; set; }
        public string CallerClientId { get; set; }
        public byte Tier { get; set; }
        public int? ApprovalId { get; set; }
        public int? CwTicketId { get; set; }
        public string BeforeState { get; set; }
        public string Result { get; set; }
        public DateTime CreatedDateUtc { get; set; }
        public DateTime? CompletedDateUtc { get; set; }
    }
}
