namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // SHA-512 of the user principal name (ConnectWiseController looks accounts up by it).
        public byte[] UserPrincipalNameHash { get; set; }
        // Set on accounts that are peers of another account; ConnectWiseController prefers them.
        public int? PeerId { get; set; }
    }
}
