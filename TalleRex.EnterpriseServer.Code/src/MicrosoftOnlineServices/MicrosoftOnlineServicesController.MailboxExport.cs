/*
 * Keeps Intune Enrollment Status Page assignments in step between Microsoft Graph and the
 * database, exports an Exchange Online mailbox or archive mailbox to a PST file, and tracks
 * finished exports with marker files in the organization's archiving folder.
 * ExportExchangeOnlineMailbox wraps RunExportExchangeOnlineMailbox in a loop that deletes a
 * corrupted PST and retries once from scratch. RunExportExchangeOnlineMailbox repeats Graph export
 * passes until the progress file is gone. FindCompletedMailboxArchive, MarkMailboxArchiveCompleted
 * and RemoveCompletedMailboxArchiveMarkers share one marker naming scheme with StoreFileTime. The
 * ESP page methods at the end run single proxy calls inside named tasks.
 */
using System.Management.Automation;
using Aspose.Email;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.ResultObjects;
using WellKnownFolderName = Microsoft.Exchange.WebServices.Data.WellKnownFolderName;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <inheritdoc />
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Создание Assignment ESP ствязкой к группе
        /// </summary>
        /// <param name="orgItemId">Id организации</param>
        /// <param name="espOrgProfileId">Id ESP профиля организации</param>
        /// <param name="groupId">Id группы из Entra ID</param>
        /// <returns>Созданный Assignment</returns>
        public async Task<IntuneEspProfileAssignment> CreateEspAssignment(int orgItemId, int espOrgProfileId, string groupId)
        {
            // The whole body is wrapped, so a missing profile, a failed organization check, a
            // Graph error and a database error all reach the same logging path and are rethrown.
            try
            {
                // The context is disposed asynchronously when the try block ends, after the save.
                await using var db = _dbContextFactory.Create();

                // Загружаем ESP профиль
                var espOrgProfileEntity = await db.IntuneEspOrganizationProfile
                    .AsNoTracking()
                    .Include(op => op.EspProfile)
                    .FirstOrDefaultAsync(op => op.Id == espOrgProfileId);
                
                // A missing profile is thrown as a plain Exception, which the catch below logs
                // under a task before rethrowing it.
                if (espOrgProfileEntity == null)
                {
                    throw new Exception($"ESP org profile {espOrgProfileId} not found");
                }
                // The check runs before any Graph or database write, so anything it throws stops
                // the method before something is created.
                CheckEspOrgProfileBelongsToOrganization(espOrgProfileEntity, orgItemId);
                // Создаем Assignment в Graph, если профиль создан в Graph
                if (!string.IsNullOrEmpty(espOrgProfileEntity.GraphId))
                {
                    // orgSettings is filled by the out parameter of GetMicrosoftOnlineService. A
                    // profile without a GraphId skips this block and gets only the database row.
                    var orgSettings = default(OrganizationO365Settings);
                    var microsoftOnlineServiceUtils = _microsoftOnlineServiceUtils.Value;
                    var microsoftOnlineServices = microsoftOnlineServiceUtils
                        .GetMicrosoftOnlineService(out orgSettings, orgItemId);
                    
                    // The Graph assignment is created before the row is added. If this call
                    // throws, no row is written. The type string is the Graph OData type for a
                    // group assignment target.
                    await microsoftOnlineServices.CreateEnrollmentStatusPageAssignmentAsync(
                        orgSettings,
                        espOrgProfileEntity.GraphId,
                        new IntuneEnrollmentStatusPageAssignment
                        {
                            Target = new IntuneWindowsAutopilotProfileAssignmentTarget
                            {
                                Type = "#microsoft.graph.groupAssignmentTarget",
                                GroupId = groupId
                            }
                        });
                }
                
                // Создаем Assignment в БД
                var assignmentEntity = new IntuneEspProfileAssignmentEntity
                {
                    EspOrganizationProfileId = espOrgProfileId,
                    GroupId = groupId
                };

                // The row stores only the local profile id and the group id. No Graph assignment
                // id is kept, so DeleteEspAssignment must find the Graph side by group.
                await db.IntuneEspProfileAssignment.AddAsync(assignmentEntity);
                await db.SaveChangesAsync();

                // Mapping happens after SaveChangesAsync so that any key generated by the database
                // is already on the entity.
                return EsMapper.ToIntuneEspProfileAssignment(assignmentEntity);
            }
            catch (Exception ex)
            {
                // A task is started only on failure, to record the message and the error.
                // WriteError returns the exception that is then thrown.
                using (_taskManager.StartTask(MicrosoftOnlineServices, nameof(CreateEspAssignment), espOrgProfileId))
                {
                    _taskManager.Write($"Error creating ESP assignment for org profile {espOrgProfileId}, group {groupId}");
                    throw _taskManager.WriteError(ex);
                }
            }
        }
        /// <summary>
        /// Удаление Assignment ESP
        /// </summary>
        /// <param name="orgItemId">Id организации</param>
        /// <param name="espOrgProfileId">Id ESP профиля организации</param>
        /// <param name="assignmentId">Id Assignment в БД</param>
        /// <returns>Task</returns>
        public async Task DeleteEspAssignment(int orgItemId, int espOrgProfileId, int assignmentId)
        {
            // As in CreateEspAssignment, every failure is logged under a task and rethrown.
            try
            {
                await using var db = _dbContextFactory.Create();

                // The query is tracked, unlike the one in CreateEspAssignment, because Remove
                // below needs a tracked entity. Filtering on both ids means an assignment id that
                // belongs to a different profile is reported as not found.
                var assignment = await db.IntuneEspProfileAssignment
                    .Include(a => a.EspOrganizationProfile)
                    .ThenInclude(op => op.EspProfile)
                    .FirstOrDefaultAsync(a => a.Id == assignmentId && a.EspOrganizationProfileId == espOrgProfileId);

                if (assignment == null)
                {
                    throw new Exception($"ESP assignment {assignmentId} not found");
                }
                // The organization check runs before anything is deleted in Graph or in the
                // database.
                CheckEspOrgProfileBelongsToOrganization(assignment.EspOrganizationProfile, orgItemId);
                // Удаляем Assignment из Graph
                var espProfileGraphId = assignment.EspOrganizationProfile?.GraphId;
                // Only profiles that exist in Graph have a remote assignment to remove. Otherwise
                // only the database row is deleted.
                if (!string.IsNullOrEmpty(espProfileGraphId))
                {
                    var orgSettings = default(OrganizationO365Settings);
                    var microsoftOnlineServiceUtils = _microsoftOnlineServiceUtils.Value;
                    // As in CreateEspAssignment, orgSettings comes from the out parameter.
                    var microsoftOnlineServices = microsoftOnlineServiceUtils
                        .GetMicrosoftOnlineService(out orgSettings, orgItemId);
                    
                    // Получаем список assignments для профиля
                    var assignments = await microsoftOnlineServices.GetEnrollmentStatusPageAssignmentsAsync(
                        orgSettings,
                        espProfileGraphId);
                    
                    // Находим assignment по groupId
                    var graphAssignment = assignments?.FirstOrDefault(a => a.Target?.GroupId == assignment.GroupId);
                    // The Graph assignment is matched by GroupId, and only the first match is
                    // deleted. When none matches, the method still goes on to remove the local
                    // row.
                    if (graphAssignment != null)
                    {
                        await microsoftOnlineServices.DeleteEnrollmentStatusPageAssignmentAsync(
                            orgSettings,
                            espProfileGraphId,
                            graphAssignment.Id);
                    }
                }
                
                // Удаляем Assignment из БД
                db.IntuneEspProfileAssignment.Remove(assignment);
                // The row is removed only after the Graph step succeeded. A Graph exception skips
                // this line and leaves the row in place.
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, nameof(DeleteEspAssignment), assignmentId))
                {
                    _taskManager.Write($"Error deleting ESP assignment {assignmentId}");
                    throw _taskManager.WriteError(ex);
                }
            }
        }
        /// <summary>
        /// Создать экспотр mailbox по и вернуть список ошибок файлов
        /// </summary>
        /// <param name="itemId">Id organization</param>
        /// <param name="mailboxSmtpAddress">Exchange online mailbox Smtp adress</param>
        /// <param name="badItemsNumber">Number item that could not be archiving</param>
        /// <param name="storeFilePath">stor file path that was already archived</param>
        /// <param name="archivingFromScratch">Archiving from scratch</param>
        /// <returns>error list</returns>
        public ResultObject ExportExchangeOnlineMailbox(int itemId,
            string mailboxSmtpAddress,
            out int badItemsNumber,
            Action<string, LogActionSeverity> logAction,
            ExchangeOnlineMailboxType mailboxType,
            string storeFilePath,
            bool archivingFromScratch)
        {
            // The out value is set first so that it is defined on every return and throw path.
            badItemsNumber = 0;
            // A null path becomes an empty string, and surrounding spaces are removed before it is
            // used as a file name.
            storeFilePath = storeFilePath?.Trim() ?? "";

            // On detected corruption delete the PST and retry the archive once from scratch.
            int corruptionRetriesLeft = 1;
            // The loop runs at most twice. For example, if the first pass throws a corruption
            // error, the counter drops from 1 to 0, the PST is deleted and a second pass starts
            // from scratch. If that pass is corrupted too, the filter fails and one of the later
            // corruption catches returns an error result.
            while (true)
            {
                // A fresh result on each pass keeps errors from a discarded pass out of the
                // returned result.
                var result = new ResultObject { IsSuccess = true };
                try
                {
                    // storeFilePath is passed by ref, so the path chosen or created during the
                    // export is what gets reported and, on corruption, deleted.
                    badItemsNumber = RunExportExchangeOnlineMailbox(itemId, mailboxSmtpAddress, logAction,
                        mailboxType, ref storeFilePath, archivingFromScratch, result);
                    // AdditionalInfo carries the final PST path back to the caller.
                    result.AdditionalInfo = storeFilePath;
                    return result;
                }
                catch (OperationCanceledException)
                {
                    // Let task cancellation propagate.
                    throw;
                }
                catch (Exception ex) when (IsCorruption(ex) && corruptionRetriesLeft > 0)
                {
                    // The retry is used up before cleanup, so a second corruption cannot loop
                    // again.
                    corruptionRetriesLeft--;
                    logAction?.Invoke(
                        "PST file '" + storeFilePath + "' is corrupted. Deleting it and retrying the archive from scratch.",
                        LogActionSeverity.Warning);
                    // Cleanup is best effort, and its failures are only logged. The retry goes
                    // ahead either way.
                    TryDeleteCorruptedPst(itemId, storeFilePath, logAction);
                    // The path is cleared so the next pass chooses a new PST instead of resuming
                    // the deleted one.
                    storeFilePath = "";
                    archivingFromScratch = true;
                }
                catch (PstFileCorruptedException cx)
                {
                    // This catch is reached only when the retry is used up. It follows the
                    // filtered catch because the order of catch clauses decides which one applies.
                    logAction?.Invoke(cx.Message, LogActionSeverity.Error);
                    result.AddError(cx.Message, cx);
                    return result;
                }
                catch (Exception ex) when (IsCorruption(ex))
                {
                    // Corruption detected from other exception types is wrapped in
                    // PstFileCorruptedException, so callers always see one error type for a
                    // corrupt PST.
                    var corruption = new PstFileCorruptedException(ex);
                    logAction?.Invoke(corruption.Message, LogActionSeverity.Error);
                    result.AddError(corruption.Message, corruption);
                    return result;
                }
                catch (Exception ex)
                {
                    // Other failures do not propagate. They are returned as an unsuccessful result
                    // with the exception attached.
                    result.AddError(ex.Message, ex);
                    return result;
                }
            }
        }

        /// <summary>
        /// Ищет уже выгруженный архив ящика, завершённый не ранее CompletedArchiveMaxAge назад.
        /// </summary>
        public string FindCompletedMailboxArchive(int itemId, string mailboxSmtpAddress,
            ExchangeOnlineMailboxType mailboxType)
        {
            // The proxy and the archiving folder path both come from the organization. Either
            // lookup throws if it cannot be resolved.
            var (mos, folder) = GetDeletedUsersDataFolder(itemId);
            // Only markers for this mailbox and mailbox type match the pattern, so a mailbox and
            // its archive mailbox never return each other's PST.
            var markers = mos.GetFiles(folder, CompletedArchiveMarkerPattern(mailboxSmtpAddress, mailboxType));

            // The cutoff is local time because StoreFileTime parses the file-name stamp without a
            // time zone. For example, with a maximum age of two days, a PST stamped three days ago
            // is skipped.
            var cutoff = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime - CompletedArchiveMaxAge;
            // The names share a prefix and carry a zero-padded yyyyMMdd-HHmmss stamp, so sorting
            // them descending as text puts the newest archive first.
            foreach (var marker in markers.OrderByDescending(m => m, StringComparer.OrdinalIgnoreCase))
            {
                // A marker is the PST path plus CompletedArchiveMarkerSuffix, so cutting the
                // suffix off gives back the PST path.
                var pstPath = marker.Substring(0, marker.Length - CompletedArchiveMarkerSuffix.Length);
                var fileTime = StoreFileTime(pstPath);
                // Names whose stamp cannot be parsed are skipped just like stale ones.
                if (fileTime == null || fileTime < cutoff) continue;
                // A marker left behind after its PST was removed is ignored.
                if (!mos.FileExists(new FileNameContainer(pstPath))) continue;
                // A ".process" file next to the PST excludes it. It is the same companion file
                // that TryDeleteCorruptedPst removes together with the PST.
                if (mos.FileExists(new FileNameContainer(pstPath + ".process"))) continue;
                return pstPath;
            }
            // null means no usable completed archive exists.
            return null;
        }

        /// <summary>
        /// Помечает уже выгруженный архив ящика как завершенный.
        /// </summary>
        public void MarkMailboxArchiveCompleted(int itemId, string storeFilePath)
        {
            // The marker is an empty file named after the PST path. The folder half of the tuple
            // is not needed because the path is already complete.
            GetDeletedUsersDataFolder(itemId).Item1.FileCreate(
                new FileNameContainer(storeFilePath + CompletedArchiveMarkerSuffix));
        }

        /// <summary>
        /// Deletes every marker for the mailbox and mailbox type, whatever its age. The PST files
        /// themselves are left alone.
        /// </summary>
        public void RemoveCompletedMailboxArchiveMarkers(int itemId, string mailboxSmtpAddress,
            ExchangeOnlineMailboxType mailboxType)
        {
            var (mos, folder) = GetDeletedUsersDataFolder(itemId);
            foreach (var marker in mos.GetFiles(folder, CompletedArchiveMarkerPattern(mailboxSmtpAddress, mailboxType)))
                mos.FileDelete(new FileNameContainer(marker));
        }

        /// <summary>
        /// The eight and six ? placeholders line up with the yyyyMMdd and HHmmss parts that
        /// StoreFileTime parses. Archive mailboxes add ".arc" before ".pst", so the two types get
        /// separate patterns.
        /// </summary>
        private static string CompletedArchiveMarkerPattern(string mailboxSmtpAddress, ExchangeOnlineMailboxType mailboxType)
        {
            var archiveSuffix = mailboxType == ExchangeOnlineMailboxType.ArchiveMailbox ? ".arc" : "";
            // For a normal mailbox this gives msol-{address}-????????-??????.pst followed by the
            // marker suffix.
            return $"msol-{mailboxSmtpAddress}-????????-??????{archiveSuffix}.pst{CompletedArchiveMarkerSuffix}";
        }

        /// <summary>
        /// Only the file name is examined. The regex captures the stamp directly before an optional
        /// ".arc" and the final ".pst" and ignores case. A name without a stamp, or with an
        /// impossible one such as month 13, yields null.
        /// </summary>
        private static DateTime? StoreFileTime(string storeFilePath)
        {
            var match = Regex.Match(Path.GetFileName(storeFilePath), @"-(\d{8}-\d{6})(\.arc)?\.pst$",
                RegexOptions.IgnoreCase);
            return match.Success &&
                   DateTime.TryParseExact(match.Groups[1].Value, "yyyyMMdd-HHmmss", CultureInfo.InvariantCulture,
                       DateTimeStyles.None, out var time)
                ? time
                : null;
        }

        /// <summary>
        /// Throws ItemNotFoundException for an unknown organization and BasePanelException when no
        /// archiving folder can be obtained. GetOrCreateSpaceFolder may create the folder on first
        /// use.
        /// </summary>
        private (MicrosoftOnlineServicesProxy mos, string folderUncPath) GetDeletedUsersDataFolder(int itemId)
        {
            var org = _organizationController.Value.GetOrganization(itemId)
                      ?? throw new ItemNotFoundException("Organization not found");
            var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);

            var archivingFolder = _organizationController.Value.GetOrCreateSpaceFolder(org, null, FolderType.Archiving, null)
                                  ?? throw new BasePanelException("Can't get Archiving folder for " + org.OrganizationId + ". Make sure quota enabled and Hosted Organization service exist.");
            return (mos, archivingFolder.UncPath);
        }

        /// <summary>
        /// Both the explicit exception type and any exception that
        /// PstFileCorruptedException.IsPstCorruption recognises count as corruption.
        /// </summary>
        private static bool IsCorruption(Exception exception)
        {
            return exception is PstFileCorruptedException || PstFileCorruptedException.IsPstCorruption(exception);
        }

        /// <summary>
        /// Removes a corrupted (unreadable) PST from the archive location: its file,
        /// the ".process" data file and the DB record.
        /// Best effort - a failed cleanup is only logged as a warning.
        /// </summary>
        private void TryDeleteCorruptedPst(int itemId, string storeFilePath,
            Action<string, LogActionSeverity> logAction)
        {
            // An empty path means there is no PST to remove, for example when corruption hit
            // before a path was set.
            if (string.IsNullOrEmpty(storeFilePath))
            {
                return;
            }

            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                // An unknown organization ends cleanup silently, without even a warning.
                if (organization == null)
                {
                    return;
                }

                var mos = GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId), itemId);
                var processFilePath = storeFilePath + ".process";
                // The database record is removed only when the PST file was actually there and was
                // deleted first.
                if (mos.FileExists(new FileNameContainer(storeFilePath)))
                {
                    mos.FileDelete(new FileNameContainer(storeFilePath));
                    RemoveArchiveFromDb(storeFilePath);
                }

                // The ".process" file is checked separately, so it is removed even when the PST
                // itself was already gone.
                if (mos.FileExists(new FileNameContainer(processFilePath)))
                {
                    mos.FileDelete(new FileNameContainer(processFilePath));
                }
            }
            catch (Exception cleanupException)
            {
                // Any cleanup failure becomes a warning, so it never hides the corruption that
                // triggered the retry.
                logAction?.Invoke(
                    "Failed to delete corrupted PST '" + storeFilePath + "': " + cleanupException.Message,
                    LogActionSeverity.Warning);
            }
        }

        private int RunExportExchangeOnlineMailbox(int itemId,
            string mailboxSmtpAddress,
            Action<string, LogActionSeverity> logAction,
            ExchangeOnlineMailboxType mailboxType,
            ref string storeFilePath,
            bool archivingFromScratch,
            ResultObject result)
        {
            // Stays 0 if the loop makes no successful pass, although a throwing pass propagates
            // instead.
            var badItemsNumber = 0;
            var organization = _organizationController.Value.GetOrganization(itemId);
            // Thrown rather than returned, so ExportExchangeOnlineMailbox turns it into an error
            // result.
            if (organization == null)
            {
                throw new ItemNotFoundException("Organization not found");
            }
            var mos = GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId), itemId);
            // The license is checked through the proxy and then loaded locally from the embedded
            // resource, and both happen before any export pass.
            mos.CheckAsposeEmailLicense();
            InitialAsposeEmailLicense();
            // A normal mailbox is exported from the message folder root. Every other mailbox type
            // uses the archive message folder root.
            var exchangeOnlineMailboxFolder = mailboxType == ExchangeOnlineMailboxType.Mailbox
                ? WellKnownFolderName.MsgFolderRoot
                : WellKnownFolderName.ArchiveMsgFolderRoot;
            // May create or replace storeFilePath through ref, for example when
            // archivingFromScratch is set or the path is empty. It returns the progress file that
            // marks an unfinished export.
            var processInfoFile = GetFilesPathForArchiving(mailboxSmtpAddress, ref storeFilePath, organization,
                mos, exchangeOnlineMailboxFolder, archivingFromScratch);

            //use file option until all items will not be archived from mailbox
            bool isSuccess;
            // Each pass relies on the progress file. The loop ends only when a pass leaves no
            // progress file behind.
            do
            {
                // Gives the task manager a chance to stop the work between passes. Cancellation is
                // rethrown by ExportExchangeOnlineMailbox instead of being retried.
                _taskManager.InterruptionPoint();
                // A new list on each pass collects item-level errors reported by the exporter
                // without ending the pass.
                var exceptions = new List<Exception>();
                try
                {
                    var exportMailboxOptions = new MailboxArchiving.ExportMailboxOptions
                    {
                        MailboxSmtpAddress = mailboxSmtpAddress,
                        PstFileName = storeFilePath,
                        ProcessInfoFileName = processInfoFile,
                        Exceptions = exceptions,
                        MailboxType = mailboxType,
                        LogAction = logAction,
                        TotalItemNumber = TotalItemNumber(),
                        NextItemsNumber = NextItemsNumber()
                    };
                    // The indicator is reset before each pass and set to its maximum after a pass,
                    // whatever NextItemsNumber reported during it.
                    _taskManager.IndicatorCurrent = 0;
                    badItemsNumber = ExportMailboxWithGraphExport(itemId, mos, exportMailboxOptions, logAction, NextItemsNumber(), TotalItemNumber());
                    _taskManager.IndicatorCurrent = _taskManager.IndicatorMaximum;
                    // The progress file still existing means items remain, so another pass
                    // follows.
                    isSuccess = !mos.FileExists(new FileNameContainer(processInfoFile));
                }
                finally
                {
                    // Runs in finally, so errors collected before a throwing pass are still copied
                    // into the result.
                    foreach (var exception in exceptions)
                    {
                        result.AddError(exception.Message, exception);
                    }
                }

            } while (!isSuccess);
            // The archive size is updated only after the final pass, using the final PST path.
            _organizationController.Value.UpdateExchangeAccountArchiveSize(itemId, mailboxSmtpAddress, storeFilePath);
            return badItemsNumber;
        }

        /// <summary>
        /// A new Graph exporter is built for each call from the organization's tenant settings and
        /// stored application secret.
        /// </summary>
        private int ExportMailboxWithGraphExport(int itemId, MicrosoftOnlineServicesProxy mos,
            MailboxArchiving.ExportMailboxOptions options,
            Action<string, LogActionSeverity> logAction,
            Action<int> nextNumberAction, Action<int> totalNumberAction)
        {
            var orgSettings = _microsoftOnlineServiceUtils.Value.GetO365Settings(itemId);
            // The null-forgiving operator does not guard anything: an organization without a
            // TenantId throws InvalidOperationException here. The "D" format gives the hyphenated
            // GUID form.
            var tenantId = orgSettings.TenantId!.Value.ToString("D", CultureInfo.InvariantCulture);
            var clientId = orgSettings.TenantApplicationClientId;
            // The secret is looked up by the tenant application client id for this organization.
            var clientSecret = _passwordsController.Value.GetApplicationSecret(itemId, clientId);
            var graphExport = new MailboxArchiveServiceGraphExport(tenantId, clientId, clientSecret, 4, mos, _taskManager);
            return graphExport.ExportMailboxToPst(options, logAction, nextNumberAction, totalNumberAction);
        }

        /// <summary>
        /// Reported counts above the indicator maximum are clamped. For example, with a maximum of
        /// 100, a report of 150 sets the indicator to 100, while 40 sets it to 40.
        /// </summary>
        private Action<int> NextItemsNumber()
        {
            return i =>
            {
                try
                {
                    // Every exception is swallowed, so a progress update can never abort the
                    // export.
                    _taskManager.IndicatorCurrent = _taskManager.IndicatorMaximum > i ? i : _taskManager.IndicatorMaximum;
                }
                catch
                {
                    //ignore all exception
                }
            };
        }
        /// <summary>
        /// Loads the Aspose.Email license from a resource embedded in this assembly. A missing
        /// resource throws ApplicationException, and an invalid license surfaces from SetLicense
        /// unchanged.
        /// </summary>
        public static void InitialAsposeEmailLicense()
        {
            var assembly = Assembly.GetExecutingAssembly();
            const string resourceName = "TalleRex.EnterpriseServer.Code.Aspose.Email.lic";
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream != null)
                {
                    try
                    {
                        var license = new License();
                        license.SetLicense(stream);
                    }
                    catch
                    {
                        // Rethrows with the original stack trace, so this catch changes nothing
                        // about the exception.
                        throw;
                    }
                    return;
                }
                else
                {
                    throw new ApplicationException("Aspose.Email license not exists");
                }
            }
        }

        /// <summary>
        /// Runs the Graph call inside a task named by the given code. When no service proxy is
        /// returned, the method returns null instead of throwing.
        /// </summary>
        public IntuneEnrollmentStatusPage[] GetEnrollmentStatusPages(int itemId)
        {
            IntuneEnrollmentStatusPage[] result = null;
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_ENROLLMENT_STATUS_PAGES", () =>
            {
                var microsoftOnlineServices =
                    _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var orgSettings, itemId);
                if (microsoftOnlineServices != null)
                {
                    result = microsoftOnlineServices.GetEnrollmentStatusPages(orgSettings);
                }
            });
            return result;
        }

        /// <summary>
        /// Follows the same pattern as GetEnrollmentStatusPages and returns the created page, or
        /// null when there is no proxy.
        /// </summary>
        public IntuneEnrollmentStatusPage CreateEnrollmentStatusPage(int itemId,
            IntuneEnrollmentStatusPage profile)
        {
            IntuneEnrollmentStatusPage result = null;
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "CREATE_ENROLLMENT_STATUS_PAGE", () =>
            {
                var microsoftOnlineServices =
                    _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var orgSettings, itemId);
                if (microsoftOnlineServices != null)
                {
                    result = microsoftOnlineServices.CreateEnrollmentStatusPage(orgSettings, profile);
                }
            });
            return result;
        }

        /// <summary>
        /// Returns the updated page, or null when no service proxy is available.
        /// </summary>
        public IntuneEnrollmentStatusPage UpdateEnrollmentStatusPage(int itemId,
            IntuneEnrollmentStatusPage profile)
        {
            IntuneEnrollmentStatusPage result = null;
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "UPDATE_ENROLLMENT_STATUS_PAGE", () =>
            {
                var microsoftOnlineServices =
                    _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var orgSettings, itemId);
                if (microsoftOnlineServices != null)
                {
                    result = microsoftOnlineServices.UpdateEnrollmentStatusPage(orgSettings, profile);
                }
            });
            return result;
        }

        /// <summary>
        /// The null-conditional call makes the delete a silent no-op when no proxy is returned.
        /// </summary>
        public void DeleteEnrollmentStatusPage(int itemId, string profileId)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "DELETE_ENROLLMENT_STATUS_PAGE", () =>
            {
                var microsoftOnlineServices =
                    _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var orgSettings, itemId);
                microsoftOnlineServices?.DeleteEnrollmentStatusPage(orgSettings, profileId);
            });
        }

        /// <summary>
        /// profileId is the Graph id of the page. Returns null when there is no proxy.
        /// </summary>
        public IntuneEnrollmentStatusPageAssignment[] GetEnrollmentStatusPageAssignments(int itemId,
            string profileId)
        {
            IntuneEnrollmentStatusPageAssignment[] result = null;
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_ENROLLMENT_STATUS_PAGE_ASSIGNMENTS", () =>
            {
                var microsoftOnlineServices =
                    _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var orgSettings, itemId);
                if (microsoftOnlineServices != null)
                {
                    result = microsoftOnlineServices.GetEnrollmentStatusPageAssignments(orgSettings, profileId);
                }
            });
            return result;
        }

        /// <summary>
        /// Uses the synchronous proxy call, while CreateEspAssignment uses the async variant and
        /// also writes a database row. This method touches only Graph.
        /// </summary>
        public IntuneEnrollmentStatusPageAssignment CreateEnrollmentStatusPageAssignment(int itemId,
            string profileId, IntuneEnrollmentStatusPageAssignment assignment)
        {
            IntuneEnrollmentStatusPageAssignment result = null;
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "CREATE_ENROLLMENT_STATUS_PAGE_ASSIGNMENT", () =>
            {
                var microsoftOnlineServices =
                    _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var orgSettings, itemId);
                if (microsoftOnlineServices != null)
                {
                    result = microsoftOnlineServices.CreateEnrollmentStatusPageAssignment(orgSettings, profileId,
                        assignment);
                }
            });
            return result;
        }

        /// <summary>
        /// Removes only the Graph assignment. Any matching database row is left in place, unlike
        /// DeleteEspAssignment.
        /// </summary>
        public void DeleteEnrollmentStatusPageAssignment(int itemId, string profileId, string assignmentId)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "DELETE_ENROLLMENT_STATUS_PAGE_ASSIGNMENT", () =>
            {
                var microsoftOnlineServices =
                    _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var orgSettings, itemId);
                microsoftOnlineServices?.DeleteEnrollmentStatusPageAssignment(orgSettings, profileId, assignmentId);
            });
        }
    }
}
