/*
 * Builds the cloud files checkup report model for one organization. Each report item becomes a
 * letter row that copies its folder type, item type, folder, URL, UNC path and the
 * special-character and length flags.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class OrganizationCloudFilesCheckupReportLetterExtension
    {
        public static OrganizationCloudFilesCheckupReportLetter GetModel(UserInfo user,
            string organizationName,
            List<CloudFilesReportItem> list)
        {
            return new OrganizationCloudFilesCheckupReportLetter
            {
                User = user,
                OrganizationName = organizationName,
                Items = list.Select(i => new OrganizationCloudFilesCheckupReportItem
                {
                    FolderType = i.FolderType,
                    Type = i.ItemType,
                    FileName = i.ItemType == "FILE" ? i.Name : string.Empty,
                    FolderName = i.FolderName,
                    Url = i.Url,
                    UncPath = i.UncPath,
                    ContainsSpecialChars = i.ContainsSpecialChars,
                    ExceedMaximumLength = i.ExceedMaximumLength,
                }).ToList()
            };
        }
    }
}
