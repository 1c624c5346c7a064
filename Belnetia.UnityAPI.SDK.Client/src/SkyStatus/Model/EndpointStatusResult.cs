/*
 * One batch of EndpointInfo records with its Count, plus continuation data in both token and URI
 * form, on top of the UnityAPIResponse fields.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class EndpointStatusResult : UnityAPIResponse
    {
        public string ContinuationToken { get; set; }
        public string ContinuationURI { get; set; }
        public int Count { get; set; }
        public IEnumerable<EndpointInfo> QueryResults { get; set; }
    }
}
