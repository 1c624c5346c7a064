namespace TalleRex.EnterpriseServer.Base.SchedulingGroups
{
    /// <summary>
    /// Minimal representation of a scheduling group (id, name, type and subgroup flag).
    /// </summary>
    public class SchedulingGroupLite
    {
        /// <summary>
        /// Both groups and subgroups share this identity and flag; IsSubgroup tells them apart.
        /// </summary>
        public int SchedulingGroupId { get; set; }
        public string Name { get; set; }
        public SchedulingGroupSettingsType Type { get; set; }
        public bool IsSubgroup { get; set; }
    }
}
