using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// A run of a job. Status is the server's word for it (Stopped, Running, Success, Failed, Warning, NotConfigured, Disconnected, Queued).
    /// </summary>
    [DataContract]
    public class RESTJobSession
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public Guid? Id { get; set; }

        [DataMember(Name = "details", EmitDefaultValue = false)]
        public string Details { get; set; }

        [DataMember(Name = "creationTime", EmitDefaultValue = false)]
        public DateTime? CreationTime { get; set; }

        [DataMember(Name = "endTime", EmitDefaultValue = false)]
        public DateTime? EndTime { get; set; }

        [DataMember(Name = "status", EmitDefaultValue = false)]
        public string Status { get; set; }

        [DataMember(Name = "jobType", EmitDefaultValue = false)]
        public RESTJobSessionType? JobType { get; set; }

        [DataMember(Name = "_links", EmitDefaultValue = false)]
        public Dictionary<string, RESTLinkHAL> Links { get; set; }
    }
}
