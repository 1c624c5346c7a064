/*
 * Ticket diagnostics depth: Automatic 0 (the default), Standard 1, Full 2.
 */
namespace TalleRex.EnterpriseServer.Base.SchedulingGroups
{
    public enum TicketDiagnosticsLevel
    {
        Automatic = 0,
        Standard,
        Full,
    }
}
