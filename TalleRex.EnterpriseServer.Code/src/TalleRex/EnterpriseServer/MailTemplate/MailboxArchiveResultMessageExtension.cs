/*
 * Builds the letter reporting a mailbox archive result: it copies the mailbox address, type and
 * result text, then lists the account's newest archive with a download link, its size and its
 * creation time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer.MailTemplate
{
	public static class MailboxArchiveResultMessageExtension
	{
		public static MailboxArchiveResultMessage GetModel(string smtpMailboxAddress, string mailboxType, string resultInfo,
			int itemId, int accountId, string archivesLink)
		{
			var model = new MailboxArchiveResultMessage
			{
				SmtpMailboxAddress = smtpMailboxAddress,
				MailboxType = mailboxType,
				ResultInfo = resultInfo
			};
			var uri = new Uri(archivesLink);
			var archives = OrganizationController.GetExchangeAccountArchives(itemId, accountId);

			// Only the most recent archive by Date is kept; with no archives the list stays empty.
			archives = archives.OrderByDescending(a => a.Date).Take(1)
				.ToList();

            archives.ForEach(a =>
			{
				// The link keeps only the scheme, host and port of archivesLink and points at the
				// download handler, with the stored path escaped as a query value.
				a.ArchivePath = uri.GetLeftPart(UriPartial.Authority) + "/Handlers/DownloadHandler.ashx?filePath=" +
				                Uri.EscapeDataString(a.ArchivePath);
			});

			// Size is shown in whole megabytes: 5,242,880 bytes gives "5 Mb", and a null size
			// gives "0 Mb".
			model.Archives = archives
				.Select(a => new ArchiveRecordItem
				{
					ArchivePath = a.ArchivePath,
					Name = a.Name,
					Size = $"{a.Size.GetValueOrDefault() / 1024d / 1024d:N0} Mb",
					Created = $"{a.Date:g} (UTC)",
				})
				.ToList();

			return model;
		}
	}
}
