namespace TalleRex.EnterpriseServer.Base.Bot.CynedexAuth
{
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

    public class PermissionsAllowed
    {
        public bool AllPermissionsAllowed { get; set; }
    }

    /// <summary>
    /// Either all customers, or only those linked to the listed ConnectWise companies (none when
    /// the list is empty or null).
    /// </summary>
    public class CustomersAllowed
    {
        public bool AllCustomersAllowed { get; set; }
        public string[] ConnectWiseCompanies { get; set; }
    }
}
