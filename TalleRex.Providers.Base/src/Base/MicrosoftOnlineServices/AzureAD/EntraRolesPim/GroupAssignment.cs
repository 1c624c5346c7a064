namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.EntraRolesPim
{
    /// <summary>
    /// One PIM for groups membership or ownership assignment, either the eligibility or the
    /// active assignment of a principal onto a group.
    /// </summary>
    public class GroupAssignment
    {
        /// <summary>
        /// Eligibility schedule instance or active assignment schedule instance ID.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Object ID of the assigned user, group or service principal.
        /// </summary>
        public string UserPrincipalId { get; set; }
        /// <summary>
        /// The name fields default to null when they are not resolved.
        /// </summary>
        public string UserPrincipalName { get; set; } = null;
        public string GroupId { get; set; }
        public string GroupDisplayName { get; set; } = null;

        /// <summary>
        /// Assignment start. Null for permanent eligibility.
        /// </summary>
        public DateTimeOffset? StartDateTime { get; set; }

        /// <summary>
        /// Assignment end. Null for permanent assignments.
        /// </summary>
        public DateTimeOffset? EndDateTime { get; set; }

        /// <summary>
        /// PIM assignment type as reported by Microsoft Graph.
        /// </summary>
        public AssignmentType AssignmentType { get; set; }

        /// <summary>
        /// Active assignment schedule instance ID. Null when the user is only eligible.
        /// </summary>
        public string AssignmentScheduleId { get; set; } = null;

        /// <summary>
        /// Eligibility schedule instance ID. Null when the user holds an active assignment instead.
        /// </summary>
        public string EligibilityScheduleId { get; set; } = null;
    }
}
