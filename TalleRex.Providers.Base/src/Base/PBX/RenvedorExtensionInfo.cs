namespace TalleRex.Providers.Base.PBX
{
    /// <summary>
    /// An extension as the Renvedor PBX reports it.
    /// </summary>
    public class RenvedorExtensionInfo
    {
        public int RenvedorExtensionId { get; set; }
        public string ExtensionNumber { get; set; }
        public string ExtensionName { get; set; }
        public bool IsTeamsAuth { get; set; }
        public string TeamsUserAzureObjectId { get; set; }
        public string OutboundNumber { get; set; }
        public string AuthenticationCallerId { get; set; }
        public string ExternalCallerId { get; set; }
    }
}
