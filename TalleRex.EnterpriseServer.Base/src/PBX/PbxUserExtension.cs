using System;

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// A Renvedor extension linked to an organization user.
    /// </summary>
    public class PbxUserExtension
    {
        public int Id { get; set; }
        public int PbxTenantId { get; set; }
        public int AccountId { get; set; }
        public int RenvedorExtensionId { get; set; }
        public string ExtensionNumber { get; set; }
        public string ExtensionName { get; set; }
        public bool IsTeamsAuth { get; set; }
        public DateTime CreatedDateUtc { get; set; }
        // The extension's outbound number and external caller id, as the Renvedor PBX reports them (GetUserExtensions).
        public string OutboundNumber { get; set; }
        public string ExternalCallerId { get; set; }
    }
}
