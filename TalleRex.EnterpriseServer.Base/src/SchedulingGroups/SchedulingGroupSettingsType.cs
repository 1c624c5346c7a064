/*
 * Scheduling group setting kinds: InitialTriage 0, Escalation 1, Lunch 2.
 */
namespace TalleRex.EnterpriseServer.Base.SchedulingGroups
{
    public enum SchedulingGroupSettingsType
    {
        InitialTriage = 0,
        Escalation,
        Lunch,
    }
}
