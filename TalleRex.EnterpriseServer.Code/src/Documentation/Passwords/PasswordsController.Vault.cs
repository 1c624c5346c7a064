namespace TalleRex.EnterpriseServer.Code.Documentation.Passwords
{
    public partial class PasswordsController
    {
        // The vault part of DeletePassword, for a password the caller already holds.
        private void DeleteUSerPassword(TalleRex.EnterpriseServer.Base.Documentation.Passwords.Password password)
        {
            var (objectName, version) = GetPasswordObjectNameAndVersion(password.Id);
            DeletePasswordFromVault(objectName, version, true);
        }
    }
}
