/*
 * Kinds of risky item, 0 to 4 in declared order; Incident is the default.
 */
namespace TalleRex.EnterpriseServer.Base.Bot
{
    public enum RiskyType
    {
        Incident,
        SignIn,
        User,
        Detection,
        EmailTicket
    }
}
