/*
 * Plain data record for one model endpoint: a Guid, API URL, DeployemntName, a key tagged
 * SecretField and a flag.
 */
using System;
using TalleRex.EnterpriseServer.Base.Common;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.AgentModel;

public class AgentModelEndpoint
{
    public Guid Id { get; set; }

    public string ApiUrl { get; set; } = string.Empty;

    public string DeployemntName { get; set; } = string.Empty;

    [SecretField]
    public string ApiKey { get; set; } = string.Empty;

    /// <summary>
    /// Json.NET leaves this flag out of its output while it is false, the default value.
    /// </summary>
    [JsonProperty( DefaultValueHandling = DefaultValueHandling.Ignore )]
    public bool UseExistingApiKey { get; set; } = false;
}
