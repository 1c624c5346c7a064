namespace TalleRex.EnterpriseServer.Base.SchedulingGroups
{
    /// <summary>
    /// Represents a ConnectWise member inside a scheduling group with a distribution factor
    /// (used to weight round-robin / fairness calculations).
    /// </summary>
    public class SchedulingGroupMember
    {
        /// <summary>
        /// Stored as a string, so compare it as text, not as a number.
        /// </summary>
        public string ConnectWiseMemberId { get; set; }
        /// <summary>
        /// A weight relative to the other members of the group; this class does not enforce any
        /// range.
        /// </summary>
        public double DistributionFactor { get; set; }
    }
}
