using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// An authorization code to exchange for a token.
    /// </summary>
    [DataContract]
    public class RESTAuthCode
    {
        [DataMember(Name = "code", EmitDefaultValue = false)]
        public string Code { get; set; }
    }
}
