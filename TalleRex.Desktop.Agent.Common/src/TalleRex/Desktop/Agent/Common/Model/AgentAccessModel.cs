/*
 * Bundles what the agent needs to call the server API. VeeamSyncService reads ApiUrl, Credentials,
 * DeviceGuid and ApiKey from it to build authenticated requests.
 */
using System;
using CredentialManagement;

namespace TalleRex.Desktop.Agent.Common.Model
{
    public class AgentAccessModel
    {
        public string ApiUrl { get; set; }
        public Credential Credentials { get; set; }

        public ApiKeyModel ApiKey { get; set; }
        public Guid DeviceGuid { get; set; }
        public string JWToken { get; set; }
    }
}
