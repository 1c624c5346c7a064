/*
 * Builds and sends the daily Azure backup report for a given date, then raises reseller tickets
 * for failed or warned backup items. A single pass over each backup user's report rows fills three
 * things at once: the overall letter, a flat list of failures, and failure lists keyed by user and
 * by PackageId. Only after all users are read does it send mail, in a fixed order: the overall
 * letter first, then one letter per user with that user's failures, then one ticket per failing
 * package. Any error before the ticket stage is logged and rethrown, so later stages are skipped.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.Providers.Base.Common;
using System.Data;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using System.Linq;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Users;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices {
	public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController {


		/// <summary>
		/// Returns early and sends nothing when no user has report rows for the date. Per-package
		/// ticket errors are logged and swallowed; every other exception propagates to the caller
		/// after logging.
		/// </summary>
		public async Task SendAzureBackupNotificationLettersAsync(DateTime date) {
			try {
				AzureBackupReportNotificationsLetter letter = new AzureBackupReportNotificationsLetter();
				// ToShortDateString formats with the current thread culture, so the date text in
				// the letter depends on the server's culture settings.
				letter.Date = date.ToShortDateString();

				// FailureItem accumulators: per-user for the client digest, per-PackageId for the
				// reseller monitoring ticket, and overall for the main letter. Gathered in one
				// pass over report rows.
				List<BackupReportFailureItem> failureItems = new List<BackupReportFailureItem>();
				// Both maps share the same BackupReportFailureItem instances as failureItems; an
				// item is not copied per grouping.
				Dictionary<int, List<BackupReportFailureItem>> failuresByPackage = new();
				Dictionary<int, List<BackupReportFailureItem>> failuresByUser = new();

				// Get Azure backups users list
				List<UserInfo> users = _azureDataProvider.GetAzureBackupUsers().OrderBy(o => o.UserName).ToList();
				// Ordering by UserName fixes the order of users in the overall letter and the
				// order in which client emails go out.
				foreach (UserInfo user in users) {
					_taskManager.Write($"Generating report for user {user.UserName}.");
					AzureBackupReportNotificationsLetterUser letterUser = new AzureBackupReportNotificationsLetterUser {Id = user.UserId, Name = user.UserName};

					// Get last records for this user
					DataTable dt = _azureDataProvider.GetBackupReportObjectsByDate(letterUser.Id, date, null, null, BackupReportMetric.TotalBackupItems);
					foreach (DataRow dr in dt.Rows) {
						// The integer Result column is cast to BackupReportObjectResult, turned
						// into its name, and parsed by that name as the flag enum. A name with no
						// matching flag member throws ArgumentException, which the outer catch
						// logs and rethrows, aborting the whole run.
						BackupReportObjectResultFlag result = (BackupReportObjectResultFlag)Enum.Parse(typeof(BackupReportObjectResultFlag), (BackupReportObjectResult)((int)dr["Result"]) + "");
						// Add user item
						letterUser.Records.Add(new AzureBackupReportNotificationsLetterUserItem {
							Name = dr["Name"].ToString(),
							TypeId = (AzureProtectedItemType)((int)dr["Type"]),
							TypeName = dr["TypeStr"].ToString(),
							Result = dr["ResultStr"].ToString(),
							Reason = dr["CategoryStr"].ToString(),
							RestorePointsCount = dr["RestorePointsCountStr"].ToString(),
							DiskRestorePointsCount = dr["DiskRestorePointsCountStr"].ToString(),
							Status = dr["StatusStr"].ToString(),
							ResultFlag = result,
							// Dpm Cloud RP
							DpmCloudRecoveryPointLatest = dr["DpmCloudRecoveryPointLatest"].ToString(),
							DpmCloudRecoveryPointOldest = dr["DpmCloudRecoveryPointOldest"].ToString(),
							DpmCloudRecoveryPointTotal = dr["DpmCloudRecoveryPointTotal"].ToString(),
							// Dpm Online RP
							DpmDiskRecoveryPointLatest = dr["DpmDiskRecoveryPointLatest"].ToString(),
							DpmDiskRecoveryPointOldest = dr["DpmDiskRecoveryPointOldest"].ToString(),
							DpmDiskRecoveryPointTotal = dr["DpmDiskRecoveryPointTotal"].ToString(),
							// Dpm Online RP
							DpmDiskStorageUsed = dr["DpmDiskStorageUsedStr"].ToString(),
							DpmTotalDiskStorageSize = dr["DpmTotalDiskStorageSizeStr"].ToString(),
							// VM
							VmLastBackupStatus = dr["VmLastBackupStatusStr"].ToString(),
							VmLastBackupTime = dr["VmLastBackupTime"].ToString(),
							// Backup Agent
							BackupAgentLastBackupStatus = dr["BackupAgentLastBackupStatusStr"].ToString(),
							BackupAgentLastBackupTime = dr["BackupAgentLastBackupTime"].ToString(),
							BackupAgentRecoveryPointLatest = dr["BackupAgentRecoveryPointLatest"].ToString(),
							BackupAgentRecoveryPointOldest = dr["BackupAgentRecoveryPointOldest"].ToString(),
							BackupAgentRecoveryPointTotal = dr["BackupAgentRecoveryPointTotal"].ToString(),
							// Replication
							ReplicationItemLastHeartbeat = dr["ReplicationItemLastHeartbeat"].ToString(),
							ReplicationItemReplicationHealth = dr["ReplicationItemReplicationHealthStr"].ToString(),
							ReplicationItemRpoInSeconds = dr["ReplicationItemRpoInSeconds"].ToString(),
							ReplicationItemLastRpoCalculatedTime = dr["ReplicationItemLastRpoCalculatedTime"].ToString(),
							ReplicationItemErrorMessage = dr["ReplicationItemErrorMessage"].ToString(),
							ReplicationItemPossibleCauses = dr["ReplicationItemPossibleCauses"].ToString(),
							ReplicationItemRecommendedAction = dr["ReplicationItemRecommendedAction"].ToString(),
							// SQL
							SqlLocation = dr["SqlLocation"].ToString(),
							SqlLastBackupTime = dr["SqlLastBackupTime"].ToString(),
							SqlEarliestRestoreDate = dr["SqlEarliestRestoreDate"].ToString(),
							SqRetentionDays = dr["SqlRetentionDays"].ToString(),
							SqlStatus = dr["SqlStatusStr"].ToString(),
							// Storage
							StorageProtectionStatus = dr["StorageProtectionStatusStr"].ToString(),
							StorageProvisioningStatus = dr["StorageProvisioningStatusStr"].ToString(),
							StorageRestorableDaysCount = dr["StorageRestorableDaysCount"].ToString(),
							StorageRestorableFrom = dr["StorageRestorableFromStr"].ToString(),
							StorageRestorableTo = dr["StorageRestorableToStr"].ToString(),
							// Azure File Share
							AzureFileShareLastBackupStatus = dr["AzureFileShareLastBackupStatusStr"].ToString(),
							AzureFileShareLastBackupTime = dr["AzureFileShareLastBackupTime"].ToString(),
							AzureFileShareIsArchiveEnabled = dr["AzureFileShareIsArchiveEnabled"].ToString(),
							AzureFileShareRecoveryPointOldest = dr["AzureFileShareRecoveryPointOldest"].ToString(),
							AzureFileShareRecoveryPointTotal = dr["AzureFileShareRecoveryPointTotal"].ToString(),
							// Microsoft 365
							M365UnitType = dr["M365UnitTypeStr"].ToString(),
							M365ProtectionStatus = dr["M365ProtectionStatus"].ToString(),
							M365Email = dr["M365Email"].ToString(),
							M365CreatedDateTime = dr["M365CreatedDateTime"].ToString(),
							M365LastModifiedDateTime = dr["M365LastModifiedDateTime"].ToString(),
							M365Error = dr["M365Error"].ToString(),
							M365LastRestorePoint = dr["M365LastRestorePointDateTime"].ToString(),
							M365OldestRestorePoint = dr["M365OldestRestorePointDateTime"].ToString(),
						});

						// A row counts as a failure when either the Error or the Warning bit is
						// set; a result carrying neither bit is shown in the letter but produces
						// no failure item or ticket.
						if ((result & BackupReportObjectResultFlag.Error) != 0 || (result & BackupReportObjectResultFlag.Warning) != 0) {
							// PackageId is used directly when the column holds a boxed int,
							// otherwise it is converted. A DBNull there makes Convert.ToInt32
							// throw, which ends the run.
							BackupReportFailureItem item = new BackupReportFailureItem {
								PackageId = dr["PackageId"] is int v ? v : Convert.ToInt32(dr["PackageId"]),
								ObjectName = dr["Name"].ToString(),
								ObjectType = dr["TypeStr"].ToString(),
								Reason = dr["CategoryStr"].ToString(),
								Result = dr["ResultStr"].ToString()
							};
							failureItems.Add(item);

							// Creates each package's list on first use, so a package with three
							// failing rows across two users ends up as one entry holding three
							// items.
							if (!failuresByPackage.TryGetValue(item.PackageId, out var pkgList)) {
								pkgList = new List<BackupReportFailureItem>();
								failuresByPackage[item.PackageId] = pkgList;
							}
							pkgList.Add(item);

							// Keyed by the user id, so every failure for the current user lands in
							// one list that the client email loop looks up later.
							if (!failuresByUser.TryGetValue(letterUser.Id, out var userList)) {
								userList = new List<BackupReportFailureItem>();
								failuresByUser[letterUser.Id] = userList;
							}
							userList.Add(item);
						}
					}

					// Skip users without records
					if ((letterUser.Records?.Count ?? 0) > 0) {
						// Add user to letter
						letter.Users.Add(letterUser);
					}
				}

				// Nothing to report
				if (!letter.Users.Any()) {
					// Failures can only come from rows that also became records, so returning here
					// never drops a collected failure or ticket.
					return;
				}

				// Send overall letter
				await PrepareModelAndSendEmailAsync(letter, 1, failureItems);

				// Send client emails
				foreach (AzureBackupReportNotificationsLetterUser user in letter.Users) {
					// A user whose rows all succeeded has no entry in failuresByUser and is sent
					// an empty failure list rather than being skipped.
					var userFailures = failuresByUser.TryGetValue(user.Id, out var userList) ? userList : new List<BackupReportFailureItem>();
					// Each client receives the copy returned by letter.CloneForUser for its own
					// id. An exception from any send escapes to the outer catch, so later users
					// and all tickets are not processed.
					await PrepareModelAndSendEmailAsync(letter.CloneForUser(user.Id), user.Id, userFailures);
				}

				// Reseller monitoring tickets — one per distinct failing PackageId.
				foreach (var kvp in failuresByPackage) {
					// Each package has its own try block, so a lookup or ticket failure for one
					// package is logged and the remaining packages are still processed.
					try {
						// Only the first organization returned for the package is used for the
						// ticket.
						var org = _organizationController.Value.GetOrganizations(kvp.Key, false).FirstOrDefault();
						if (org == null) {
							_taskManager.WriteWarning($"SendAzureBackupNotificationLettersAsync: PackageId={kvp.Key} did not resolve to an Organization — skipping ConnectWise ticket for {kvp.Value.Count} failed item(s).");
							continue;
						}

						// Called once per distinct failing PackageId with all of that package's
						// items. Dictionary enumeration order is not guaranteed, so tickets may be
						// raised in any package order.
						await _connectWiseController.EnsureBackupFailureTicketAsync(
							org.Id,
							BackupFailureCategory.AzureBackup,
							kvp.Value);
					} catch (Exception ex) {
						_taskManager.WriteError(ex);
					}
				}
			} catch (Exception ex) {
				_taskManager.WriteError(ex);
				// A bare throw keeps the original stack trace and lets the caller see the failure
				// after it has been written to the task log.
				throw;
			}
		}
	}
}
