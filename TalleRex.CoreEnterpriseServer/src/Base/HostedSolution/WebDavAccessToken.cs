using System;

namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// One row per issued token; the Guid in AccessToken, not Id, is what a request presents.
    /// </summary>
    public class WebDavAccessToken
    {
        //Database primary key
        public int Id { get; set; }

        // URL to the WebDav file/folder for which token is created.
        public string FilePath { get; set; }

        // Authorization data to be used for auth with WebDav provider. This property is just transfer of provided
        // authorization data, it is used in IIS module only to check if rights were granted.
        public string AuthData { get; set; }

        // Access token identifier
        public Guid AccessToken { get; set; }

        // Date and time of token expiration
        public DateTime ExpirationDate { get; set; }

        // Security account Id parameter combined with ItemId can be used to granulary authorize user own
        //set of tokens
        public int AccountId { get; set; }

        /// <summary>
        /// ID of the object to which WebDAV token is assigned
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// ScreenConnectAllowed is true if the request was made with UI access
        /// ScreenConnectAllowed is false if the request was made with without UI access
        /// ScreenConnectAllowed is null if the request was made with anonymous user.
        /// </summary>
        public bool? ScreenConnectAllowed { get; set; }
    }
}
