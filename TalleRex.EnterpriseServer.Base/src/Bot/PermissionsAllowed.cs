namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// What a bot token's caller (CynedexAuth.PeerUser) may do.
    /// </summary>
    public class PermissionsAllowed
    {
        public bool AllPermissionsAllowed { get; set; }
        public global::System.Collections.Generic.List<Users.PeerRoles.PeerRoleModule> Permissions { get; set; }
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
