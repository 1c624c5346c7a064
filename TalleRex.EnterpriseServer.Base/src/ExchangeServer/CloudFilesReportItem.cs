namespace TalleRex.EnterpriseServer.Base.ExchangeServer
{

    /// <summary>
    /// One row of a cloud-files report; ExceedMaximumLength is nullable, so null is a third state
    /// besides true and false.
    /// </summary>
    public class CloudFilesReportItem
    {
        public string FolderType { get; set; }
        public string ItemType { get; set; }
        public string Name { get; set; }
        public string FolderName { get; set; }
        public string Url { get; set; }
        public string UncPath { get; set; }
        public int StorageSpaceId { get; set; }
        public bool ContainsSpecialChars { get; set; }
        public bool? ExceedMaximumLength { get; set; }
        public string Reason { get; set; }

        /// <summary>
        /// The special characters found in the name, as the checkup report lists them.
        /// </summary>
        public string SpecialChars { get; set; }
    }
}
