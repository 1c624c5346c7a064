namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// What the chat assistant may do for the user behind an email (BotController.GetUserPermissions).
    /// </summary>
    public class UserPermissions
    {
        public OrgUser OrgUser { get; set; }
        public CynedexAuth.PeerUser Peer { get; set; }
    }

    /// <summary>
    /// The organization account a bot user maps to: its bot admin/debug flags and whether it belongs
    /// to the partner's own organization.
    /// </summary>
    public class OrgUser
    {
        public int AccountId { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsBotDebugEnabled { get; set; }
        public bool FromPartnerOrg { get; set; }
        public int OrgItemId { get; set; }
        public int? PartnerOrgItemId { get; set; }
    }
}
