namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// Implicit values start at 0 with Anonymous; reordering changes every number.
    /// </summary>
    public enum BotUserRole
    {
        Anonymous,
        AuthenticatedGuest,
        AuthenticatedCustomerUser,
        AuthenticatedEmployeeUser,
        AuthenticatedCustomerAdmin,
        AuthenticatedEmployeeAdmin,
        Unknown = Anonymous // the portal's bot endpoint answers it to a call without the bot's API key
    }
}
