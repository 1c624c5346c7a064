// Stand-in for Microsoft.Exchange.WebServices (EWS Managed API): the service object, its OAuth
// credentials and the folder type that 015's EWS mailbox export (RequestsLimiter,
// ProcessEwsMailboxOptions, FolderWithMessageCounter) holds. The service only keeps the
// credentials its caller hands it; no EWS request is made by this build.
namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>A connection to an Exchange mailbox server, carrying the credentials its requests present.</summary>
    public class ExchangeService
    {
        public ExchangeCredentials Credentials { get; set; }
    }

    /// <summary>A bearer token presented as the credentials of an EWS connection.</summary>
    public sealed class OAuthCredentials : ExchangeCredentials
    {
        public OAuthCredentials(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    /// <summary>A mailbox folder as an EWS response gives it.</summary>
    public class Folder
    {
    }
}
