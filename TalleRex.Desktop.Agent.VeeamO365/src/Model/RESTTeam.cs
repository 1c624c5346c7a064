using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// A team of an organization. Its id is a Guid.
    /// </summary>
    [DataContract]
    public class RESTTeam
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public Guid? Id { get; set; }

        [DataMember(Name = "displayName", EmitDefaultValue = false)]
        public string DisplayName { get; set; }

        [DataMember(Name = "mail", EmitDefaultValue = false)]
        public string Mail { get; set; }

        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(Name = "_links", EmitDefaultValue = false)]
        public Dictionary<string, RESTLinkHAL> Links { get; set; }
    }
}
