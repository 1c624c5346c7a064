namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// An extension linked to no user, with the user its Teams identity matches (if any).
    /// </summary>
    public class PbxUnlinkedExtension
    {
        public int RenvedorExtensionId { get; set; }
        public string ExtensionNumber { get; set; }
        public string ExtensionName { get; set; }
        public bool IsTeamsAuth { get; set; }
        public string TeamsUserAzureObjectId { get; set; }
        public int? MatchedAccountId { get; set; }
        public string MatchedDisplayName { get; set; }
        public string MatchedUserPrincipalName { get; set; }
    }
}
