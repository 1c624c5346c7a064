/*
 * Serializable holder for a host name and a port number.
 */
using System;

namespace TalleRex.Portal.Code.Models
{
    [Serializable]
    public class EmailSecurityDestinationModel
    {
        public string Host { get; set; }
        public int Port { get; set; }
    }
}
