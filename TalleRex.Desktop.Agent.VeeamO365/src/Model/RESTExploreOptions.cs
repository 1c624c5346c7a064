using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// Which point in time of a job's backup to explore.
    /// </summary>
    [DataContract]
    public class RESTExploreOptions
    {
        [DataMember(Name = "datetime", EmitDefaultValue = false)]
        public DateTime? DateTime { get; set; }
    }
}
