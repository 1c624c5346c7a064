/*
 * Copies cloud-files checkup results into the rows of an organization's report letter, one row per
 * item in the same order.
 */
namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
	using TalleRex.CoreEnterpriseServer.Base.ExchangeServer;
	using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
	using System.Collections.Generic;
	using System.Linq;

	public static class OrganizationCloudFilesCheckupReportLetterExtension
	{
		public static OrganizationCloudFilesCheckupReportLetter GetModel(UserInfo user, string organizationName, List<CloudFilesReportItem> list)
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
						ExceedMaximumLength = i.ExceedMaximumLength
					}).ToList()
				};
		}
	}
}
