/*
 * Template model that lists checkup items for one organization, with a user exposed as "user" and
 * the items looped as "Item".
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
    using System.Collections.Generic;
    using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
    using CoreTemplates.Attributes;

    public class OrganizationCloudFilesCheckupReportLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string OrganizationName { get; set; }

        [ForeachStatement(Variable = "Item")]
        public IEnumerable<OrganizationCloudFilesCheckupReportItem> Items { get; set; }
    }

    /// <summary>
    /// One file or folder entry with types, names, a URL and a UNC path, plus flags for special
    /// characters and for exceeding the maximum length.
    /// </summary>
    public class OrganizationCloudFilesCheckupReportItem
    {
        public string FolderType { get; set; }

        public string Type { get; set; }

        public string FileName { get; set; }

        public string FolderName { get; set; }

        public string Url { get; set; }

        public string UncPath { get; set; }

        public bool ContainsSpecialChars { get; set; }

        /// <summary>
        /// Nullable, so a row can leave the length result unset instead of reporting false.
        /// </summary>
        public bool? ExceedMaximumLength { get; set; }
    }
}
