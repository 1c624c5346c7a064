using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An object a job session processed, and how that went.
    /// </summary>
    [DataContract]
    public class RESTJobSessionObject
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public RESTJobSessionObjectType? Type { get; set; }

        [DataMember(Name = "status", EmitDefaultValue = false)]
        public RESTJobSessionObjectStatus? Status { get; set; }
    }
}
