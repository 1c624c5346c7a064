using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// A user of an organization. Ids are strings.
    /// </summary>
    [DataContract]
    public class RESTUser
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "displayName", EmitDefaultValue = false)]
        public string DisplayName { get; set; }

        [DataMember(Name = "_links", EmitDefaultValue = false)]
        public Dictionary<string, RESTLinkHAL> Links { get; set; }
    }
}
