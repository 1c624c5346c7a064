using TalleRex.Providers.Base.Common;
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// The application (service principal) sign-in activity payload from
    /// https://learn.microsoft.com/en-us/graph/api/reportroot-list-servicePrincipalSignInActivities?view=graph-rest-beta -
    /// one item per application.
    /// </summary>
    public class AppSignInActivities
    {
        /// <summary>
        /// The JSON names bind the raw Graph page. Items is null when "value" is absent.
        /// </summary>
        [JsonProperty("value")]
        public AppSignInActivityItem[] Items { get; set; }
        /// <summary>
        /// Null on the last page.
        /// </summary>
        [JsonProperty("@odata.nextLink")]
        public string NextLink { get; set; }
    }

    public class AppSignInActivityItem
    {
        [JsonProperty("appId")]
        public string AppId { get; set; }
        [JsonProperty("lastSignInActivity")]
        public AppSignInActivityStamp LastSignInActivity { get; set; }
        [JsonProperty("delegatedClientSignInActivity")]
        public AppSignInActivityStamp DelegatedClientSignInActivity { get; set; }
        [JsonProperty("applicationAuthenticationClientSignInActivity")]
        public AppSignInActivityStamp ApplicationAuthenticationClientSignInActivity { get; set; }
    }

    /// <summary>
    /// LastSignInDateTime is null when no sign-in is recorded.
    /// </summary>
    public class AppSignInActivityStamp
    {
        [JsonProperty("lastSignInDateTime")]
        public System.DateTime? LastSignInDateTime { get; set; }
    }

    /// <summary>
    /// A page of application sign-in activity items with the token for the next page.
    /// </summary>
    public class AppSignInActivitiesPage
    {
        /// <summary>
        /// The paged projection keeps a continuation token in place of the raw next link.
        /// </summary>
        public AppSignInActivityItem[] Items { get; set; }
        public string NextPageToken { get; set; }
    }
}
