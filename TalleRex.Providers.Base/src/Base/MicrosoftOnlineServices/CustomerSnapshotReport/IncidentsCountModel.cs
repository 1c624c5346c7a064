namespace TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport
{
    /// <summary>
    /// Unresolved Microsoft Defender incidents and the security recommendations by severity.
    /// </summary>
    public class IncidentsCountModel
    {
        public int UnresolvedCount { get; set; }

        public int HighSeverityCount { get; set; }

        public int MediumSeverityCount { get; set; }

        public int LowSeverityCount { get; set; }
    }
}
