namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class UsersEntity
    {
        // Encrypted in the table; read inside OpenCryptoKey (ConnectWiseController).
        public string ConnectWiseCompanyId { get; set; }
    }
}
