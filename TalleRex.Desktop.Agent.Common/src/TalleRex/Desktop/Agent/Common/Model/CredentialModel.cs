namespace TalleRex.Desktop.Agent.Common.Model
{
    /// <summary>
    /// A user name and password pair, as kept in the credential store.
    /// </summary>
    public class CredentialModel
    {
        public CredentialModel()
        {
        }

        public CredentialModel(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; set; }
        public string Password { get; set; }
    }
}
