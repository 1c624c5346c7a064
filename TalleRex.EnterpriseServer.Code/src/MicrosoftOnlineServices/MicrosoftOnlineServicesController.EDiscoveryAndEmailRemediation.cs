using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using Newtonsoft.Json;
using NodaTime;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.PublicLinks;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission;
using EntraAccessGroupAvailability = TalleRex.EnterpriseServer.Base.Connectors.EntraAccessGroupAvailability;
using EntraGroupInfo = TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupInfo;
using TenantAppPermissionsScope = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
	{
		#region Search

		// Searches the requested archives chunk by chunk into a result PST in the organization's PST
		// library space. The progress (the counters and the archive index) is stored on the request row
		// after every chunk. When the search finishes with matches, the result is added as a new archive
		// of the account and the user is mailed a temporary download link; the request is deleted in any
		// case.
		private void RunEDiscoverySearchCore(int searchRequestId, PstEDiscoverySearchRequestsEntity request)
		{
			SetRequestStatus(searchRequestId, PstEDiscoverySearchStatus.Running);

			OrganizationO365Settings settings;
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, request.OrgItemId);
			var organization = _organizationController.Value.GetOrganization(request.OrgItemId);

			// The result PST is written into the organization's PST library space
			var resultFolder = _organizationController.Value.GetOrCreateSpaceFolder(organization, null,
				FolderType.PstLibrary, null);
			// The name depends on the request only, so a resumed request keeps writing into the same result
			var resultFileName = $"EDiscovery-{request.AccountId}-{searchRequestId}.pst";
			var resultPstPathInShell = Path.Combine(resultFolder.UncPath, GetEDiscoveryPolicyResultFolderName(),
				resultFileName);

			var archiveIds = JsonConvert.DeserializeObject<int[]>(request.ArchiveIds) ?? [];
			var filters = JsonConvert.DeserializeObject<PstSearchFilters>(request.Filters)
				?? new PstSearchFilters();

			// The counters and the archive index continue from the progress stored on the request row
			var totalItemsScanned = request.ItemsScanned;
			var totalItemsMatched = request.ItemsMatched;

			string downloadedLocalCopy = null;

			try
			{
				// The loop starts at the archive index stored on the request row, so a resumed
				// request skips the archives it already finished. With an empty or "null"
				// ArchiveIds value there is nothing to loop over, the match count stays at its
				// stored value, and the request is still mailed about and deleted.
				for (var archiveIndex = request.CurrentArchiveIndex; archiveIndex < archiveIds.Length; archiveIndex++)
				{
					_taskManager.InterruptionPoint();

					var entry = _organizationController.Value.GetExchangeAccountArchivesById(request.AccountId,
						archiveIds[archiveIndex]);
					var sourcePath = entry.ArchivePath;

					// An archive kept in Azure storage is downloaded next to the search result first and
					// deleted after its search
					downloadedLocalCopy = null;
					if (entry.IsAzureBlobLocation)
					{
						sourcePath = Path.Combine(resultFolder.UncPath, entry.FileName);
						DownloadArchiveToLocal(mos, request.OrgItemId, request.AccountId, archiveIds[archiveIndex],
							sourcePath);
						downloadedLocalCopy = sourcePath;
					}

					// The checkpoint file sits next to the archive being searched, e.g. "a.pst"
					// gets "a.pst.ediscovery-checkpoint". Each chunk call picks up from it, so one
					// archive can be searched across many time-limited calls.
					var checkpointPath = sourcePath + ".ediscovery-checkpoint";
					var archiveComplete = false;

					// The search leaves an archive only when a chunk reports IsComplete. Each call
					// is held to SearchChunkTimeBudgetSeconds, so a large archive takes several
					// passes of this loop.
					while (!archiveComplete)
					{
						_taskManager.InterruptionPoint();

						var chunk = mos.SearchPstArchiveChunk(new FileNameContainer(sourcePath),
							new FileNameContainer(resultPstPathInShell), new FileNameContainer(checkpointPath),
							filters, SearchChunkTimeBudgetSeconds);

						totalItemsScanned += chunk.ItemsScannedDelta;
						totalItemsMatched += chunk.ItemsMatchedDelta;
						archiveComplete = chunk.IsComplete;

						// A null index keeps the stored archive index where it is while the
						// archive is still in progress. Only a completed archive moves the stored
						// index on, so a resumed request searches the current archive again
						// through its checkpoint.
						UpdateProgress(searchRequestId, totalItemsScanned, totalItemsMatched, null);
					}

					if (downloadedLocalCopy != null)
					{
						mos.FileDelete(new FileNameContainer(downloadedLocalCopy));
						// Reset after the delete so that a later failure does not make the catch
						// block try to remove this copy a second time.
						downloadedLocalCopy = null;
					}
					// The stored progress moves on to the next archive
					UpdateProgress(searchRequestId, totalItemsScanned, totalItemsMatched, archiveIndex + 1);
				}

				// No download link for a search without a single match
				string downloadLink = null;
				var publishFailed = false;
				// totalItemsMatched includes the matches carried over from the stored progress,
				// not only those found in this run.
				if (totalItemsMatched > 0)
				{
					downloadLink = PublishResultAndCreateLink(request, resultPstPathInShell);
					// publishFailed is only ever set when there were matches. A search without
					// matches is mailed with a null link and publishFailed left false.
					publishFailed = downloadLink == null;
				}

				SendSearchResultMail(request, downloadLink, totalItemsMatched, publishFailed);
				return;
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown without the cleanup below, so a downloaded copy and the
				// partial result stay in place. The finally block still runs, so the request row
				// is deleted on cancellation as well.
				throw;
			}
			catch (Exception e)
			{
				// A failed search leaves neither a downloaded copy nor a partial result behind
				_taskManager.WriteError(e);

				if (downloadedLocalCopy != null)
				{
					TryDeleteLocalCopy(mos, downloadedLocalCopy);
				}

				TryDeleteLocalCopy(mos, resultPstPathInShell);
				return;
			}
			finally
			{
				// The request has been handled, whatever the outcome
				DeleteSearchRequest(searchRequestId);
			}
		}

		// Copies an archive stored in Azure storage through its SAS URI to a local path, streamed chunk
		// by chunk
		private void DownloadArchiveToLocal(MicrosoftOnlineServicesProxy mos, int orgItemId, int accountId,
			int archiveId, string localPath)
		{
			var downloadUri = _organizationController.Value.GetArchiveFileSasUri(orgItemId, accountId, archiveId);
			// Without a URI there is nothing to download, and the exception sends the whole search
			// into the failure path of RunEDiscoverySearchCore.
			if (downloadUri == null)
			{
				throw new BasePanelException(
					$"Could not resolve a download URI for archive {archiveId} (account {accountId}).");
			}

			var client = _httpClientFactory.CreateClient();
			// With ResponseHeadersRead the call returns once the headers arrive, and the body is
			// read from the stream below instead of being buffered whole in memory.
			using var response = client.GetAsync(downloadUri,
					HttpCompletionOption.ResponseHeadersRead)
				.GetAwaiter().GetResult();
			response.EnsureSuccessStatusCode();

			using var archiveStream = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult();
			var buffer = new byte[BlobDownloadChunkSizeBytes];
			// The first write starts the file afresh and every later chunk is appended. The order
			// of the chunks written is the order of the stream.
			var append = false;
			int bytesRead;
			while ((bytesRead = archiveStream.Read(buffer, 0, buffer.Length)) > 0)
			{
				// The buffer is reused, so a short read (usually the last one) is copied out at
				// its exact length. A 1000-byte read into a larger buffer sends a 1000-byte array,
				// so no stale bytes from an earlier read are written.
				var chunk = bytesRead == buffer.Length ? buffer : buffer.Take(bytesRead).ToArray();
				mos.WriteLocalFileChunk(new FileNameContainer(localPath), chunk, append);
				append = true;
			}
		}

		private void TryDeleteLocalCopy(MicrosoftOnlineServicesProxy mos, string localPath)
		{
			try
			{
				if (mos.FileExists(new FileNameContainer(localPath)))
				{
					mos.FileDelete(new FileNameContainer(localPath));
				}
			}
			catch (Exception e)
			{
				// A cleanup failure is only logged as a warning, so it never replaces the error
				// that led to the cleanup.
				_taskManager.WriteWarning(
					$"EDiscoverySearch: failed to clean up temp file '{localPath}'. {e.Message}");
			}
		}

		// Adds the search result as a new archive of the search's account and creates a temporary
		// public download link for it; returns null when no link could be created
		private string PublishResultAndCreateLink(PstEDiscoverySearchRequestsEntity request, string resultPstPath)
		{
			var archiveName = "eDiscovery Search Result - "
				+ _clock.GetCurrentInstant().ToDateTimeUtc().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)
				+ ".pst";
			// The size is read from the result file on disk before the archive row is added, so
			// the new archive records the size of the finished PST.
			var archiveSize = _organizationController.Value.GetLocalArchiveFileSize(request.OrgItemId, resultPstPath);
			// The new archive id is narrowed to int because the link data stores ArchiveId as an
			// int.
			var archiveId = (int)_organizationController.Value.AddExchangeAccountArchive(
				new ExchangeAccountArchive
				{
					AccountId = request.AccountId,
					Name = archiveName,
					ArchivePath = resultPstPath,
					Date = _clock.GetCurrentInstant().ToDateTimeUtc(),
					Type = ExchangeAccountArchiveTypes.EDiscoverySearchResult,
					Size = archiveSize ?? 0
				});

			try
			{
				var portalUrl = ResolveEDiscoveryPortalUrl();
				// The archive stays added even when no link is made. Returning null here makes the
				// mail report a failed publish.
				if (string.IsNullOrWhiteSpace(portalUrl))
				{
					return null;
				}

				var link = new PublicLink<EDiscoveryDownloadLinkData>
				{
					UserId = request.CreatedBy,
					Link = GenerateLinkToken(),
					LinkType = PublicLinkType.EDiscoveryDownload,
					CreatedDate = DateTimeOffset.UtcNow,
					ExpirationDate = DateTimeOffset.UtcNow.AddHours(GetEDiscoveryPolicyLinkExpirationHours()),
					Data = new EDiscoveryDownloadLinkData
					{
						OrgItemId = request.OrgItemId,
						AccountId = request.AccountId,
						ArchiveId = archiveId
					}
				};
				_publicLinksController.Value.CreatePublicLink(link);

				// The trailing slash is trimmed again so the path never holds a double slash; a
				// portal URL of "portal/" gives "portal/x/<token>".
				return portalUrl.TrimEnd('/') + "/x/" + link.Link;
			}
			catch (Exception e)
			{
				// The result archive is already added, so a failed download link creation does not
				// fail the whole eDiscovery search request
				_taskManager.WriteError(e);
				return null;
			}
		}
		
		#region Public eDiscovery links (download)

		// The link itself authorizes a download: a valid, not expired eDiscovery download link names
		// the result archive to download, and nothing else is reachable through it. Any error is
		// logged and reported as a missing target.
		public string GetEDiscoverySearchResultFileName(string linkCode, string ipAddress)
		{
			var target = ResolveEDiscoveryDownloadTarget(linkCode, ipAddress);
			if (!target.HasValue)
			{
				// A null result gives no hint whether the link was unknown, of the wrong type or
				// expired.
				return null;
			}

			try
			{
				return _organizationController.Value.GetExchangeAccountArchivesById(target.Value.AccountId,
					target.Value.ArchiveId).FileName;
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e);
				return null;
			}
		}

		public byte[] GetEDiscoverySearchResultChunk(string linkCode, string ipAddress, long offset, int length)
		{
			var target = ResolveEDiscoveryDownloadTarget(linkCode, ipAddress);
			if (!target.HasValue)
			{
				return [];
			}

			try
			{
				// An empty array stands for both an unknown link and a failed read, so a caller
				// cannot tell a finished file from a refused one.
				return _organizationController.Value.GetArchiveFileBinaryChunkById(target.Value.PackageId,
					target.Value.OrgItemId, target.Value.AccountId, target.Value.ArchiveId, offset, length);
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e);
				return [];
			}
		}

		#endregion

		private void SendSearchResultMail(PstEDiscoverySearchRequestsEntity request, string downloadLink,
			int matchedCount, bool publishFailed)
		{
			// Without a recipient no mail is sent at all, not even the notice of a failed publish.
			if (string.IsNullOrWhiteSpace(request.SendReportTo))
			{
				return;
			}

			try
			{
				var user = _userController.Value.GetUserInternally(request.CreatedBy);
				var templateHashtable = new PstEDiscoverySearchResultLetter
				{
					DownloadLink = downloadLink,
					LinkExpirationHours = GetEDiscoveryPolicyLinkExpirationHours(),
					MatchedCount = matchedCount,
					PublishFailed = publishFailed
				}.GetTemplateHashtable(_userController.Value, _organizationController.Value);

				_mailHelper.Value.SendMessageBasedOnTemplate(user, "PstEDiscoverySearchResultLetter",
					request.SendReportTo, templateHashtable);
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e);
			}
		}
		
		#endregion

		// How long the public link of a finished search stays downloadable is a value of the eDiscovery
		// policy settings; it falls back to a week
		private int GetEDiscoveryPolicyLinkExpirationHours()
		{
			// When the setting is absent the default is 168 hours, which is 7 days. The same value
			// is used for the link's expiry and for the hours shown in the mail.
			return _userController.Value.GetUserSettings(SecurityContext.AdminId, SecurityContext.AdminId, UserSettings.EDISCOVERY_POLICY).GetInt(
				UserSettings.EDISCOVERY_POLICY_LINK_EXPIRATION_HOURS, 168);
		}

		// The folder of the PST library space that the search results of the policy are written into
		private string GetEDiscoveryPolicyResultFolderName()
		{
			var folderName = _userController.Value
				.GetUserSettings(SecurityContext.AdminId, SecurityContext.AdminId, UserSettings.EDISCOVERY_POLICY)[UserSettings.EDISCOVERY_POLICY_RESULT_FOLDER_NAME];
			// A blank setting falls back to "ediscovery-results", so the result path always has a
			// folder segment.
			return string.IsNullOrWhiteSpace(folderName) ? "ediscovery-results" : folderName;
		}

		// The portal URL of the download links lives in the system settings; returns null when it is
		// not set or cannot be read
		private string ResolveEDiscoveryPortalUrl()
		{
			try
			{
				return _systemController.Value.GetSystemSettings("AccountSettings")
					?["PortalUrl"]?.TrimEnd('/');
			}
			catch (Exception e)
			{
				_taskManager.WriteWarning($"EDiscoverySearch: could not resolve portal URL. {e.Message}");
				return null;
			}
		}

		private static string GenerateLinkToken()
		{
			// URL-safe random token; it has to resist guessing
			return Convert.ToBase64String(RandomNumberGenerator.GetBytes(192))
				.Replace('+', '-').Replace('/', '-').Replace('=', '-');
		}

		// A context is opened per update only, never held across a whole search
		private void SetRequestStatus(int searchRequestId, PstEDiscoverySearchStatus status)
		{
			using (var context = _dbContextFactory.Create())
			{
				// First throws when the row is gone. That error reaches the caller here, unlike in
				// DeleteSearchRequest.
				var request = context.PstEDiscoverySearchRequests.First(r => r.Id == searchRequestId);
				request.Status = (int)status;
				context.PstEDiscoverySearchRequests.Update(request);
				context.SaveChanges();
			}
		}

		private void UpdateProgress(int searchRequestId, int itemsScanned, int itemsMatched, int? currentArchiveIndex)
		{
			using var context = _dbContextFactory.Create();
			// The stored counters are overwritten with running totals, not incremented, so writing
			// the same totals twice changes nothing.
			var request = context.PstEDiscoverySearchRequests.First(r => r.Id == searchRequestId);
			request.ItemsScanned = itemsScanned;
			request.ItemsMatched = itemsMatched;
			if (currentArchiveIndex.HasValue)
			{
				request.CurrentArchiveIndex = currentArchiveIndex.Value;
			}
			context.PstEDiscoverySearchRequests.Update(request);
			context.SaveChanges();
		}

		// Resolves an eDiscovery download link (valid type, not expired) to the package, organization,
		// account and archive of the search result, and returns null on any failure, so a bad or
		// expired token is simply not downloadable
		private (int PackageId, int OrgItemId, int AccountId, int ArchiveId)? ResolveEDiscoveryDownloadTarget(
			string linkCode, string ipAddress)
		{
			try
			{
				var link = _publicLinksController.Value.GetPublicLinkDataByLink<EDiscoveryDownloadLinkData>(
					linkCode, ipAddress);
				// The type and expiry are checked again on every call, both for the file name and
				// for each chunk. A link that expires during a download stops returning data at
				// the next chunk.
				if (link?.Data == null || link.LinkType != PublicLinkType.EDiscoveryDownload
					|| link.ExpirationDate < DateTimeOffset.UtcNow)
				{
					return null;
				}

				var organization = _organizationController.Value.GetOrganization(link.Data.OrgItemId);
				// The package id is taken from the organization as it is now, not from the link
				// data, which stores only the organization, account and archive.
				return (organization.PackageId, link.Data.OrgItemId,
					link.Data.AccountId, link.Data.ArchiveId);
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e);
				return null;
			}
		}

		private void DeleteSearchRequest(int searchRequestId)
		{
			try
			{
				using var context = _dbContextFactory.Create();
				// FirstOrDefault lets an already deleted row pass quietly, since this runs from a
				// finally block after any outcome.
				var request = context.PstEDiscoverySearchRequests.FirstOrDefault(r => r.Id == searchRequestId);
				if (request != null)
				{
					context.PstEDiscoverySearchRequests.Remove(request);
					context.SaveChanges();
				}
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e);
			}
		}

		#region Emails

		/// <summary>
		/// Unlike TryGetMissingGraphRoles, this lets a failure to read the granted roles reach the
		/// caller.
		/// </summary>
		public string[] GetMissingEmailRemediationPermissions(int itemId, bool write) =>
			GetMissingGraphRoles(itemId, write ? EmailRemediationWriteGraphRoles : EmailRemediationReadGraphRoles);

		// The message naming the missing roles of an email remediation operation and what to do
		public static string EmailRemediationPermissionsMessage(IEnumerable<string> missingPermissions,
			bool write) => $"TalleRex's application in this tenant has not been granted "
			+ $"{string.Join(", ", missingPermissions)}, which {(write
				? "removing or restoring email" : "reading analyzed email")} through Microsoft Graph needs. "
			+ "It is a permission added in Epic 17325: it is granted by the Office 365 Tenant "
			+ "ClientKey Regeneration task, or in Azure Settings with tenant admin consent (tenants "
			+ "that deny GDAP or have no policy-match GDAP relationship); a tenant on the read-only "
			+ "permission scope never gets the write permission.";

		public AnalyzedEmailsResult GetAnalyzedEmails(int itemId, string networkMessageId, DateTime startUtc,
			DateTime endUtc)
		{
			using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_ANALYZED_EMAILS", itemId))
			{
				try
				{
					_taskManager.Write("NetworkMessageId: {0}", networkMessageId);

					var missingPermissions = TryGetMissingEmailPermissions(itemId, write: false);
					if (missingPermissions.Length > 0)
					{
						return new AnalyzedEmailsResult
						{
							PermissionMissing = true,
							Error = EmailRemediationPermissionsMessage(missingPermissions, write: false)
						};
					}

					var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
					// A usable service is not enough on its own: a tenant id must also be set
					// before any Graph call is made.
					if (mos == null || settings?.TenantId.HasValue != true)
					{
						return new AnalyzedEmailsResult
						{
							Error = "The organization has no Microsoft 365 tenant configured."
						};
					}

					return mos.GetAnalyzedEmails(settings, networkMessageId, startUtc, endUtc);
				}
				catch (Exception exc)
				{
					_taskManager.WriteError(exc, $"Reading analyzed emails failed for organization {itemId}.");
					return new AnalyzedEmailsResult
					{
						Error = "Reading analyzed emails failed: " + exc.Message
					};
				}
			}
		}

		public EmailRemediationOutcome RemediateAnalyzedEmails(int itemId, EmailRemediationRequest request)
		{
			using (_taskManager.StartTask(MicrosoftOnlineServices, "REMEDIATE_ANALYZED_EMAILS", itemId))
			{
				try
				{
					// Request.Items must not be null here. If it is, the error lands in the catch
					// and is reported as a failed remediation.
					_taskManager.Write("Action: {0}, pairs: {1}", request.Action, request.Items.Count.ToString());

					var missingPermissions = TryGetMissingEmailPermissions(itemId, write: true);
					if (missingPermissions.Length > 0)
					{
						return new EmailRemediationOutcome
						{
							PermissionMissing = true,
							Error = EmailRemediationPermissionsMessage(missingPermissions, write: true)
						};
					}

					var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
					if (mos == null || settings?.TenantId.HasValue != true)
					{
						return new EmailRemediationOutcome
						{
							Error = "The organization has no Microsoft 365 tenant configured."
						};
					}

					var outcome = mos.RemediateAnalyzedEmails(settings, request);
					_taskManager.Write("Accepted: {0}, status: {1}, Action Center: {2}", outcome.Accepted.ToString(),
						outcome.StatusCode.ToString(), outcome.ActionCenterLink ?? string.Empty);
					return outcome;
				}
				catch (Exception exc)
				{
					_taskManager.WriteError(exc, $"Remediating analyzed emails failed for organization {itemId}.");
					return new EmailRemediationOutcome
					{
						Error = "Starting the remediation failed: " + exc.Message
					};
				}
			}
		}

		// The permission pre-check of the remediation operations: the missing (empty on a failed
		// read) subset of the roles the operation needs; the caller turns it into the portal and
		// API message, so the operation fails gracefully with a readable reason instead of a Graph
		// authorization error deep inside
		private string[] TryGetMissingEmailPermissions(int itemId, bool write)
		{
			// Read operations are checked against the read role set and remove or restore
			// operations against the write role set.
			return TryGetMissingGraphRoles(itemId,
				write ? EmailRemediationWriteGraphRoles : EmailRemediationReadGraphRoles);
		}

		private string[] TryGetMissingGraphRoles(int itemId, string[] roles)
		{
			try
			{
				return GetMissingGraphRoles(itemId, roles);
			}
			catch (Exception exc)
			{
				_taskManager.WriteError(exc,
					$"The granted Graph roles of organization {itemId} could not be read; continuing without the permission pre-check.");
				// An empty result means "nothing missing", so when the roles cannot be read the
				// operation still goes ahead and any denial comes from Graph itself.
				return [];
			}
		}

		public string[] GetMissingEmailSubmissionPermissions(int itemId) =>
			GetMissingGraphRoles(itemId, EmailSubmissionGraphRoles);

		public static string EmailSubmissionPermissionsMessage(IEnumerable<string> missingPermissions) =>
			$"TalleRex's application in this tenant has not been granted "
			+ $"{string.Join(", ", missingPermissions)}, which reporting a message to Microsoft through "
			+ "Microsoft Graph needs. It is a permission added in Epic 17325: it is granted by the Office 365 "
			+ "Tenant ClientKey Regeneration task, or in Azure Settings with tenant admin consent (tenants "
			+ "that deny GDAP or have no policy-match GDAP relationship); a tenant on the read-only permission "
			+ "scope never gets it.";

		public EmailThreatSubmissionOutcome SubmitEmailThreat(int itemId, EmailThreatSubmissionRequest request)
		{
			using (_taskManager.StartTask(MicrosoftOnlineServices, "SUBMIT_EMAIL_THREAT", itemId))
			{
				try
				{
					_taskManager.Write("Mailbox: {0}, category: {1}", request.Mailbox ?? string.Empty,
						request.Category ?? string.Empty);

					var missingPermissions = TryGetMissingGraphRoles(itemId, EmailSubmissionGraphRoles);
					if (missingPermissions.Length > 0)
					{
						return new EmailThreatSubmissionOutcome
						{
							PermissionMissing = true,
							Error = EmailSubmissionPermissionsMessage(missingPermissions)
						};
					}

					var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
					if (mos == null || settings?.TenantId.HasValue != true)
					{
						return new EmailThreatSubmissionOutcome { Error = "The organization has no Microsoft 365 tenant configured." };
					}

					var outcome = mos.SubmitEmailThreat(settings, request);
					_taskManager.Write("Submitted: {0}, message found: {1}, status: {2}, submission id: {3}",
						outcome.Submitted.ToString(), outcome.MessageFound.ToString(), outcome.StatusCode.ToString(),
						outcome.SubmissionId ?? string.Empty);
					return outcome;
				}
				catch (Exception exc)
				{
					_taskManager.WriteError(exc, $"Reporting a message to Microsoft failed for organization {itemId}.");
					return new EmailThreatSubmissionOutcome { Error = "Reporting the message to Microsoft failed: " + exc.Message };
				}
			}
		}
		#endregion

		#region Entra access groups

		// A read-only tenant application without user management fails here without a Graph round
		// trip; the permission scope is only checked on request
		public (EntraAccessGroupAvailability, string) CheckEntraAccessGroupAvailability(int itemId,
			bool verifyPermissions)
		{
			if (!_organizationController.Value.IsO365SettingsSetUp(itemId))
			{
				return (EntraAccessGroupAvailability.TenantMissing,
					"This organization has no Microsoft 365 tenant connected in TalleRex, so there is no Entra "
					+ "tenant to manage groups in. Connect the tenant under the organization's Microsoft 365 "
					+ "settings first.");
			}

			// The same service lookup fills settings, so settings are only read once this check
			// has passed.
			if (_microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId) == null)
			{
				return (EntraAccessGroupAvailability.TenantMissing,
					"The organization's hosting package has no Microsoft Online service, so TalleRex cannot "
					+ "reach its Entra tenant.");
			}

			// Read-only mode blocks group changes only when user management is not also allowed
			// for the tenant application.
			if (settings.AppPermissionsReadOnly && !settings.AppPermissionsAllowUserManagement)
			{
				return (EntraAccessGroupAvailability.ReadOnlyTenant,
					"TalleRex's application in this tenant is in read-only mode without user management, so it "
					+ "may not change group membership. Allow user management for the tenant application, or "
					+ "manage the access group in Entra by hand.");
			}

			// Without verification, Available only means the tenant is connected and not
			// read-only; the permission scope itself has not been checked.
			if (!verifyPermissions)
			{
				return (EntraAccessGroupAvailability.Available, string.Empty);
			}

			var scope = GetApiPermissionsScope(itemId);
			// Only these two scopes count as able to write group membership. Every other scope
			// value ends in WrongPermissionScope.
			if (scope is TenantAppPermissionsScope.FullReadWrite or TenantAppPermissionsScope.EmailGroupsReadWrite)
			{
				return (EntraAccessGroupAvailability.Available, string.Empty);
			}

			return (EntraAccessGroupAvailability.WrongPermissionScope,
				$"TalleRex's application in this tenant has '{scope}' permissions, which do not include writing "
				+ "group membership (Group.ReadWrite.All). Re-apply the tenant application's permissions, then "
				+ "try again.");
		}

		/// <summary>
		/// The settings come from RequireMicrosoftOnlineService, so this call does not perform the
		/// availability checks above.
		/// </summary>
		public EntraGroupInfo[] GetEntraSecurityGroupsForAccess(int itemId) =>
			RequireMicrosoftOnlineService(itemId, out var settings)
				.GetEntraSecurityGroupsForAccess(settings);
		#endregion
	}
}
