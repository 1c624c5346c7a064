using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// The job sessions changed since the "from" mark, and the mark to ask from next time.
    /// </summary>
    [DataContract]
    public class JobSessionChangesGetResponse
    {
        [DataMember(Name = "results", EmitDefaultValue = false)]
        public List<RESTJobSession> Results { get; set; }

        [DataMember(Name = "nextFrom", EmitDefaultValue = false)]
        public string NextFrom { get; set; }
    }
}
