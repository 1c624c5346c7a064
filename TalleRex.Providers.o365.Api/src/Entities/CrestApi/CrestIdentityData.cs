using Newtonsoft.Json;
using System;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{

    /// <summary>
    /// Non-nullable Guids, so absent ids read as all-zero rather than null.
    /// </summary>
    public class CrestIdentityData
    {
        [JsonProperty("tid")]
        public Guid Tid { get; set; }

        [JsonProperty("etid")]
        public Guid Etid { get; set; }

        /// <summary>
        /// Object Id of AAD object related to a customer of a partner account
        /// </summary>
        [JsonProperty("eoid")]
        public Guid Eoid { get; set; }
    }

    #region Identity example
    /* 
    "identity": { 
	    "provider": "AAD", 
	    "type": "tenant", 
	    "data": { 
		    "tid": "{aad-tenant-id}",  
	    } 
    } 
    */
    #endregion
}
