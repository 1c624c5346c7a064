using Newtonsoft.Json;
using System;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    /// <summary>
    /// Common envelope fields every service object carries.
    /// </summary>
    public class CrestBaseObject
    {
        /// <summary>
        /// always optional
        /// </summary>
        [JsonProperty("id")]
        public Guid? Id { get; set; }
        /// <summary>
        /// example: "Customer"
        /// </summary>
        [JsonProperty("object_type")]
        public string ObjectType { get; set; }
        /// <summary>
        /// optional
        /// </summary>
        [JsonProperty("etag")]
        public string Etag { get; set; }
    }
}
