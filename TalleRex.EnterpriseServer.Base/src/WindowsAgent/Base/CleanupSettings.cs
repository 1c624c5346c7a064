/*
 * Disk-cleanup options: a TaskSchedule plus one boolean per file category.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public class CleanupSettings
    {
        /// <summary>
        /// TaskSchedule is stored as given; this class supplies no default schedule and does not
        /// check it against the flags below.
        /// </summary>
        public TaskSchedule TaskSchedule { get; set; }

        /// <summary>
        /// Every flag below is a plain auto-property that defaults to false. No flag depends on
        /// another, so any combination can be set, including all false.
        /// </summary>
        public bool TemporarySetupFiles { get; set; }

        public bool OldChkdskFiles { get; set; }

        public bool SetupLogFiles { get; set; }

        public bool WindowsUpdateCleanup { get; set; }

        public bool MicrosoftDefenderAntivirus { get; set; }

        public bool DiagnosticDataViewerDatabaseFiles { get; set; }

        public bool DownloadedProgramFiles { get; set; }

        public bool TemporaryInternetFiles { get; set; }

        public bool SystemErrorMemoryDumpFiles { get; set; }

        public bool SystemErrorMinidumpFiles { get; set; }

        public bool WindowsErrorReports { get; set; }

        public bool BranchCache { get; set; }

        public bool DirectXShaderCache { get; set; }

        public bool DeliveryOptimizationFiles { get; set; }

        public bool LanguageResourcesFiles { get; set; }

        public bool RecycleBin { get; set; }

        public bool RetailDemoOfflineContent { get; set; }

        public bool TemporaryFiles { get; set; }

        public bool Thumbnails { get; set; }

        public bool UserFileHistory { get; set; }

        public bool CatalogFilesForContentIndexer { get; set; }

        public bool Downloads { get; set; }

        public bool OfflineFiles { get; set; }

        public bool WindowsUpgradeLogFiles { get; set; }
    }
}
