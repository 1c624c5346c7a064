using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// The Teams (Entra) application a PBX tenant signs in with, and whether its consent is complete.
    /// </summary>
    public class PbxTeamsAppInfo
    {
        public int PbxTenantId { get; set; }
        public string AzureTenantId { get; set; }
        public string ApplicationClientId { get; set; }
        public string DisplayName { get; set; }
        public DateTime? SecretExpirationUtc { get; set; }
        public PbxTeamsAppComplianceStatus ComplianceStatus { get; set; }
        public List<string> MissingPermissions { get; set; }
    }
}
