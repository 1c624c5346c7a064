using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// Options of a job start; none is required.
    /// </summary>
    [DataContract]
    public class RESTStartJobOptions
    {

    }
}
