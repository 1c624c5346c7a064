/*
 * Error body shapes for API failures. JsonProperty attributes bind the lowercase JSON keys code,
 * message, errors, resource and field to these properties during Newtonsoft.Json deserialization.
 * Each error entry names the resource and field it concerns.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiException
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Per-item details; it stays null if the body has no errors key.
        /// </summary>
        [JsonProperty("errors")]
        public ConnectWiseApiExceptionError[] Errors { get; set; }
    }

    public class ConnectWiseApiExceptionError
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("resource")]
        public string Resource { get; set; }

        [JsonProperty("field")]
        public string Field { get; set; }
    }
}
