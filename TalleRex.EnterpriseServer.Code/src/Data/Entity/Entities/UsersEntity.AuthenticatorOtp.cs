namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class UsersEntity
    {
        // The encrypted authenticator-app (TOTP) secret, nvarchar(max) NULL (Migration 4389/4446).
        public string AuthenticatorOtpSecret { get; set; }
    }
}
