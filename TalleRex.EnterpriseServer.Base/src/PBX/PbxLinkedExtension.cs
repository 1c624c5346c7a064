namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// A linked extension with the user it is linked to.
    /// </summary>
    public class PbxLinkedExtension
    {
        public int Id { get; set; }
        public int PbxTenantId { get; set; }
        public int AccountId { get; set; }
        public int RenvedorExtensionId { get; set; }
        public string ExtensionNumber { get; set; }
        public string ExtensionName { get; set; }
        public bool IsTeamsAuth { get; set; }
        public string LinkedDisplayName { get; set; }
        public string LinkedUserPrincipalName { get; set; }
    }
}
