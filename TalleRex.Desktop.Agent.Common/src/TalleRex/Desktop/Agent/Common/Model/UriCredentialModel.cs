namespace TalleRex.Desktop.Agent.Common.Model
{
    /// <summary>
    /// A user's credentials together with the server address they are for.
    /// </summary>
    public class UriCredentialModel : CredentialModel
    {
        public UriCredentialModel(string uri, string username, string password) : base(username, password)
        {
            Uri = uri;
        }

        public string Uri { get; set; }
    }
}
