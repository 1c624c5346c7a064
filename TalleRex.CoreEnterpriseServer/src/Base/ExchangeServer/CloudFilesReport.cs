/*
 * Per-organization report data listing cloud file items with their location, storage space, naming
 * checks and a free-text reason.
 */
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.ExchangeServer
{
    public class CloudFilesReport
    {
        public int OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public string MailTo { get; set; }

        public bool EnableCustomerNotification { get; set; }

        public List<CloudFilesReportItem> Items { get; set; }
    }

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

        /// <summary>
        /// Nullable, so a third state can be recorded besides true and false.
        /// </summary>
        public bool? ExceedMaximumLength { get; set; }

        public string Reason {get; set;} 
    }
}
