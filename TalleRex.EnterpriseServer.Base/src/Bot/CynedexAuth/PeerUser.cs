namespace TalleRex.EnterpriseServer.Base.Bot.CynedexAuth
{
    using TalleRex.EnterpriseServer.Base.Bot;

    /// <summary>
    /// The caller a bot token is issued for: whether it comes from the partner's own organization,
    /// which permissions it has and which customers it may reach (BotController.BuildBotAdminPeer).
    /// </summary>
    public class PeerUser
    {
        public bool FromPartnerOrg { get; set; }
        public PermissionsAllowed PermissionsAllowed { get; set; }
        public CustomersAllowed CustomersAllowed { get; set; }
    }
}
