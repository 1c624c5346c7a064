namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// The data a security ticket's bus message carries to the bot (as JSON in its MessageData): the ticket,
    /// the risk it was opened for (its id and kind) and the organization.
    /// </summary>
    public class SecurityBusMessageData
    {
        public string TicketId { get; set; }
        public string RiskyId { get; set; }
        public RiskyType RiskyType { get; set; }
        public string OrgItemId { get; set; }
    }
}
