using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// A link of a HAL resource ("_links").
    /// </summary>
    [DataContract]
    public class RESTLinkHAL
    {
        [DataMember(Name = "href", EmitDefaultValue = false)]
        public string Href { get; set; }

        [DataMember(Name = "method", EmitDefaultValue = false)]
        public string Method { get; set; }

        [DataMember(Name = "templated", EmitDefaultValue = false)]
        public bool? Templated { get; set; }
    }

    /// <summary>
    /// The links of a HAL resource by relation name.
    /// </summary>
    public class RESTLinkHALDictionary : Dictionary<string, RESTLinkHAL>
    {
    }
}
