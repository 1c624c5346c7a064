/*
 * Declares the Newtonsoft.Json shape of one page of per-user Copilot usage detail: a "value" array
 * of user rows and an "@odata.nextLink" link to the next page. Every date in a row is kept as a
 * string, so no date parsing happens during deserialization.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Copilot
{
    /// <summary>
    /// Response strongly typed class for CopilotUsageUserDetails
    /// </summary>
    public class CopilotUsageUserDetails
    {
        [JsonProperty("value")]
        public CopilotUsageUserDetailItem[] Items { get; set; }

        /// <summary>
        /// Follows the OData paging convention: the service includes a next link while more rows
        /// remain, so a caller fetches pages until this is null.
        /// </summary>
        [JsonProperty("@odata.nextLink")]
        public string NextLink { get; set; }
    }
    /// <summary>
    /// Collection item strongly typed class for CopilotUsageUserDetailItem
    /// </summary>
    public class CopilotUsageUserDetailItem
    {
        [JsonProperty("reportRefreshDate")]
        public string ReportRefreshDate { get; set; }

        [JsonProperty("userPrincipalName")]
        public string UserPrincipalName { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Each per-app activity date below is independent, and a field absent from the payload
        /// stays null.
        /// </summary>
        [JsonProperty("lastActivityDate")]
        public string LastActivityDate { get; set; }

        [JsonProperty("copilotChatLastActivityDate")]
        public string CopilotChatLastActivityDate { get; set; }

        [JsonProperty("microsoftTeamsCopilotLastActivityDate")]
        public string MicrosoftTeamsCopilotLastActivityDate { get; set; }

        [JsonProperty("wordCopilotLastActivityDate")]
        public string WordCopilotLastActivityDate { get; set; }

        [JsonProperty("excelCopilotLastActivityDate")]
        public string ExcelCopilotLastActivityDate { get; set; }

        [JsonProperty("powerPointCopilotLastActivityDate")]
        public string PowerPointCopilotLastActivityDate { get; set; }

        [JsonProperty("outlookCopilotLastActivityDate")]
        public string OutlookCopilotLastActivityDate { get; set; }

        [JsonProperty("oneNoteCopilotLastActivityDate")]
        public string OneNoteCopilotLastActivityDate { get; set; }

        [JsonProperty("loopCopilotLastActivityDate")]
        public string LoopCopilotLastActivityDate { get; set; }
    }
}
