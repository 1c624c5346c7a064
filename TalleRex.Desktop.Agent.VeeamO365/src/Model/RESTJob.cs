using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// A backup job of an organization.
    /// </summary>
    [DataContract]
    public class RESTJob
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public Guid? Id { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(Name = "isEnabled", EmitDefaultValue = false)]
        public bool? IsEnabled { get; set; }

        [DataMember(Name = "lastRun", EmitDefaultValue = false)]
        public DateTime? LastRun { get; set; }

        [DataMember(Name = "lastStatus", EmitDefaultValue = false)]
        public string LastStatus { get; set; }

        [DataMember(Name = "_links", EmitDefaultValue = false)]
        public Dictionary<string, RESTLinkHAL> Links { get; set; }
    }
}
