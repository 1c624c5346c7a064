/*
 * Maps cloud files checkup report items into the letter model for one user and organization. Each
 * item is copied field by field. FileName is filled only when ItemType equals "FILE" exactly,
 * since string equality is ordinal and case-sensitive; other types get an empty file name but keep
 * their FolderName. The item list is materialized at once, so the source is enumerated a single
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class OrganizationCloudFilesCheckupReportLetterExtension
    {
        public static OrganizationCloudFilesCheckupReportLetter GetModel(UserInfo user, string organizationName, IEnumerable<CloudFilesReportItem> list)
        {
            return new OrganizationCloudFilesCheckupReportLetter()
            {
                User = user,
                OrganizationName = organizationName,
                Items = list.Select(i => new OrganizationCloudFilesCheckupReportItem()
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
