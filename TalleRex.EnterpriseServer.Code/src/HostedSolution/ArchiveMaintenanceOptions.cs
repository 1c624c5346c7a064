namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    /// <summary>
    /// Options of the ArchiveMaintenance task: removal of empty archives, removal of
    /// archives older than a configured date, import of archives from blob storage or from
    /// storage, and cleanup of archives stuck in processing status.
    /// </summary>
    public class ArchiveMaintenanceOptions
    {
        /// <summary>Remove archives without content.</summary>
        public bool RemoveEmptyArchives { get; set; }

        /// <summary>Remove archives older than the configured date.</summary>
        public bool RemoveArchivesOlderThan { get; set; }

        /// <summary>Import archives of exchange servers from the configured blob folder.</summary>
        public bool ImportArchivesFromBlob { get; set; }

        /// <summary>Import archives of exchange servers from storage.</summary>
        public bool ImportArchivesFromStorage { get; set; }

        /// <summary>Remove archives still marked processing after the configured number of days.</summary>
        public bool RemoveProcessingArchives { get; set; }

        /// <summary>Number of days since archives hanged in the processing status.</summary>
        public int RemoveProcessingArchivesOlderThanDays { get; set; }
    }
}
