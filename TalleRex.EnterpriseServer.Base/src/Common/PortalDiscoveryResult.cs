/*
 * Describes a discovered service by id, server name and host names; the text members start empty,
 * not null.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Common;

    public class PortalDiscoveryResult
    {
        public int ServiceId { get; set; }
        public string ServerName { get; set; } = string.Empty;
        public string[] Hostnames { get; set; } = Array.Empty<string>();
    }
