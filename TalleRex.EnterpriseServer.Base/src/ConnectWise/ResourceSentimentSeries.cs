using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A resource's count of negative-sentiment notes.
    /// </summary>
    public class ResourceSentimentSeries
    {
        public string ResourceId { get; set; }
        public string ResourceName { get; set; }
        public double NegativeSentimentCount { get; set; }
    }
}
