/*
 * Lists whitelisted IP addresses as strings beside a boolean Error flag.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.IpBan
{
    [Serializable]
    public class IpBanWhitelistResponse
    {
        public List<string> WhitelistedIpAddresses { get; set; }

        public bool Error { get; set; }
    }
}
