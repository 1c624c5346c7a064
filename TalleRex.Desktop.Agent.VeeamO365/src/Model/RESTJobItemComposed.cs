using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An item a job backs up or excludes: Type tells which of User, Group, Site or Team is set.
    /// </summary>
    [DataContract]
    public class RESTJobItemComposed
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public RESTJobBackupItemType? Type { get; set; }

        [DataMember(Name = "user", EmitDefaultValue = false)]
        public RESTUser User { get; set; }

        [DataMember(Name = "group", EmitDefaultValue = false)]
        public RESTGroup Group { get; set; }

        [DataMember(Name = "site", EmitDefaultValue = false)]
        public RESTJobSite Site { get; set; }

        [DataMember(Name = "team", EmitDefaultValue = false)]
        public RESTTeam Team { get; set; }
    }
}
