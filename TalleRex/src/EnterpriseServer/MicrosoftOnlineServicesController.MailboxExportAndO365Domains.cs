/*
 * Exports an Exchange Online mailbox to a PST file and manages an organization's Office 365
 * domains. Each method loads the organization by itemId, finds the Microsoft Online Services
 * provider from the package's service id, loads the tenant's O365 settings, calls the provider,
 * and copies the outcome into the database through UpdateDomainMosSettings. Most methods run
 * inside a task opened by StartResultTask or StartTask and closed in a finally block. Failed
 * results are passed to CompleteResultTask; successful runs call it with no argument. The export
 * resumes an interrupted backup when a ".process" marker exists and retries while impersonation
 * rights propagate. ChangeO365DomainType and SyncOrgDomainsWithO365Domains call GetO365Domain and
 * GetO365AllTenantDomains, which open a second task inside their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.DNS;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.Base.StorageSpaces;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.Core.Common.Tasks.Enums;
using TalleRex.DomainNames.Errors;
using TalleRex.Extensions;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Code.Common;
using TalleRex.CoreEnterpriseServer.Code.Models.Office365;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.CoreEnterpriseServer.Code.HostedSolution;
using TalleRex.CoreEnterpriseServer.Code.Quotas;
using SecurityContext = TalleRex.CoreEnterpriseServer.Code.SecurityContext;

namespace TalleRex.EnterpriseServer
{
    public partial class MicrosoftOnlineServicesController : BaseDbContextController, IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Problems do not reach the caller as exceptions. They are added as errors to the returned
        /// result, which starts out as a success. badItemsNumber receives the count returned by
        /// ExportMailboxToPst on the last attempt that completed.
        /// </summary>
        public ResultObject ExportExchangeOnlineMailbox(int itemId, string mailboxSmtpAddress, out int badItemsNumber, Action<string, EnterpriseServer.Code.MicrosoftOnlineServices.Managers.ExchangeOnlineMailboxManager.LogActionSeverity> logAction, string storeFilePath = null)
        {
            // An out parameter must be assigned before any exit, so a failure before the export
            // leaves it at 0.
            badItemsNumber = 0;

            var result = new ResultObject { IsSuccess = true };

            // A null or whitespace-only path becomes "" (for example "  " becomes ""), which sends
            // control into the archiving-folder branch below.
            storeFilePath = storeFilePath?.Trim() ?? "";

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                // Thrown here so that the outer catch turns it into an error on the result.
                if (org == null) throw new NullReferenceException("Organization not found");

                var mosId = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(mosId);

                // Stays true when the caller supplies a path, so a caller-supplied path always
                // adds a new archive row.
                var isNewBackup = true;

                // Archiving folder
                if (string.IsNullOrEmpty(storeFilePath))
                {
                    var archivingFolder = _organizationController.Value.GetOrCreateSpaceFolder(org, null, FolderType.Archiving);
                    if (archivingFolder == null) throw new Exception("Can't get Archiving folder for " + org.OrganizationId +
                                                                        ". Make sure quota enabled and Hosted Organization service exist.");

                    var exportPstFilePattern = "msol-" + mailboxSmtpAddress + "-*.pst.process";
                    // Uses local time to the second, giving names such as
                    // msol-<address>-yyyyMMdd-HHmmss.pst. A new file is created only when no
                    // marker is found.
                    var exportPstFileName = $"msol-{mailboxSmtpAddress}-{DateTime.Now:yyyyMMdd-HHmmss}.pst";

                    _taskManager.Value.Write($"folder.Name '{archivingFolder.Name}'");
                    _taskManager.Value.Write($"folder.UncPath '{archivingFolder.UncPath}'");
                    _taskManager.Value.Write($"processFilePattern '{exportPstFilePattern}'");

                    // A matching marker means an earlier export of this mailbox did not finish, so
                    // that export is resumed instead of starting a new one.
                    isNewBackup = !mos.FilesExists(archivingFolder.UncPath, exportPstFilePattern);

                    var exportFilesInProcess = mos.GetFiles(archivingFolder.UncPath, exportPstFilePattern);

                    // When resuming, the first marker returned by GetFiles gives the PST path with
                    // ".process" removed, for example "...-120000.pst.process" becomes
                    // "...-120000.pst". If there are several markers, GetFiles order decides which
                    // one is used.
                    storeFilePath = !isNewBackup ? exportFilesInProcess.First().Replace(".process", "") ?? "" : Path.Combine(archivingFolder.UncPath, exportPstFileName);

                    // If specified file not found - new backup (specified file removed)
                    if (!isNewBackup && !mos.FileExists(new FileNameContainer(storeFilePath)))
                    {
                        // The marker exists but its PST is gone, so a fresh file name is used as
                        // for a new backup.
                        isNewBackup = true;
                        storeFilePath = Path.Combine(archivingFolder.UncPath, exportPstFileName);

                        // Every stale marker is deleted, so the next run does not try to resume a
                        // file that no longer exists.
                        foreach (var fileInProcess in exportFilesInProcess)
                        {
                            mos.FileDelete(new FileNameContainer(fileInProcess));
                        }
                    }

                    _taskManager.Value.Write($"storeFilePath '{storeFilePath}'");
                }

                // For example "\\srv\arch\x.pst" becomes "\\srv\arch\x.pst.process". This path is
                // handed to ExportMailboxToPst as its last argument.
                var processFilePath = storeFilePath + ".process";
                _taskManager.Value.Write($"processFilePath '{processFilePath}'");

                // The account is looked up by using the SMTP address as the account name. Its id
                // and UPN are needed only for the archive row below.
                var exchangeAccount = _exchangeServerController.Value.GetAccountByAccountName(mailboxSmtpAddress);

                // A resumed export adds no second row for the same file.
                if (isNewBackup)
                {
                    // Adding backup to database as process if not yet
                    _dataProvider.Value.AddExchangeAccountArchive(
                        exchangeAccount.AccountId,
                        $"msol-{exchangeAccount.UserPrincipalName}",
                        storeFilePath,
                        DateTime.UtcNow,
                        ExchangeAccountArchiveTypes.Byme,
                        0);
                }

                // Getting Office365Settings
                var o365Settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);

                // Add Tenant Admin to ApplicationImpersonation role member (need it to impersonate tenant admin)
                if (!mos.OrgAdminImpersonationAssignmentIfNotYet(o365Settings))
                {
                    // A failure here is only logged. The export still runs, and a missing
                    // impersonation right then shows up as the permission error handled by the
                    // retry loop.
                    _taskManager.Value.Write($"Fail adding Tenant Admin '{o365Settings.Username}' to ApplicationImpersonation role");
                }

                // attemps counts tries and waitFor caps the retries. The loop runs while attemps
                // <= 3, so there are at most four tries with three 60-second waits. On the fourth
                // permission failure 4 > 3, so the exception is rethrown.
                int attemps = 0;
                bool finish = false;
                int waitFor = 3;
                do
                {
                    attemps++;
                    bool needToWait = false;
                    // A fresh list for each attempt means errors collected during a retried
                    // attempt are dropped rather than reported.
                    List<Exception> exceptions = new List<Exception>();
                    try
                    {
                        // A new manager is built for each attempt.
                        var exchOnlineMailboxMan = new EnterpriseServer.Code.MicrosoftOnlineServices.Managers.ExchangeOnlineMailboxManager(mos, _securityContext, _systemController);

                        // Non-fatal problems are added to the exceptions list rather than thrown.
                        // The two callbacks drive the task's progress indicator.
                        badItemsNumber = exchOnlineMailboxMan.ExportMailboxToPst(o365Settings.Username, o365Settings.Password, mailboxSmtpAddress, storeFilePath, exceptions,
                            logAction,
                            ((maxItems) =>
                            {
                                // Resets the indicator to 0 of maxItems. Errors are swallowed so
                                // that progress reporting can never abort the export.
                                try
                                {
                                    _taskManager.Value.IndicatorMaximum = maxItems;
                                    _taskManager.Value.IndicatorCurrent = 0;
                                }
                                catch
                                {
                                    // ignored
                                }
                            }),
                            ((currentItem) =>
                            {
                                try
                                {
                                    // Adds rather than assigns, so currentItem is an increment:
                                    // reports of 5 and then 3 show 8.
                                    _taskManager.Value.IndicatorCurrent += currentItem;
                                }
                                catch
                                {
                                    // ignored
                                }
                            }),
                            processFilePath);
                        // Set only when ExportMailboxToPst returned without throwing. This ends
                        // the loop, and the finally block then reports the collected errors.
                        finish = true; // For break loop
                    }
                    catch (Exception ex)
                    {
                        // Only this permission message, matched as a substring, is retried, and
                        // only while attemps <= 3. Any other exception goes straight to the outer
                        // catch.
                        if (!ex.Message.Contains("The account does not have permission to impersonate the requested user") || attemps > waitFor)
                        {
                            throw;
                        }

                        // Marks this attempt as retried so that the finally block does not report
                        // its partial error list.
                        needToWait = true;
                        // Waiting before repeat while MOS sync impersonation rights
                        Thread.Sleep(60000);
                    }
                    finally
                    {
                        // Both operands are bool, so the non-short-circuit | gives the same result
                        // as ||. Errors are written after a finished attempt or before a rethrow.
                        // In the rethrow case the outer catch then adds the thrown exception as
                        // well.
                        if (!needToWait | finish)
                        {
                            // Write all exceptions
                            foreach (var exception in exceptions)
                            {
                                result.AddError(exception.Message, exception);
                            }
                        }
                    }
                } while (attemps <= waitFor && !finish);
            }
            catch (Exception ex)
            {
                // Catches setup failures and the exception rethrown from the final attempt, so the
                // method returns a result instead of throwing.
                result.AddError(ex.Message, ex);
            }

            return result;
        }

        /// <summary>
        /// Unlike the export, this has no catch: a missing organization or a provider error
        /// propagates to the caller. The settings passed to the provider have their password
        /// already decrypted.
        /// </summary>
        public bool O365UserHasMailbox(int itemId, string userPrincipalName)
        {
            var org = _organizationController.Value.GetOrganization(itemId, false);
            if (org == null) throw new NullReferenceException("Organization not found");
            var mosId = GetMosServiceId(org.PackageId);
            var mos = GetMicrosoftOnlineServices(mosId);

            var o365Settings = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);

            return mos.O365UserHasMailbox(o365Settings, userPrincipalName);
        }

        /// <summary>
        /// Works in two passes. It sets each user's never-expire flag, then applies the policy to
        /// each tenant domain. A MaxPasswordAge of 0 sets never-expire to true; a value such as 90
        /// sets it to false.
        /// </summary>
        public ResultObject SetO365PasswordPolicy(int itemId, OrganizationPasswordSettings pswSettings)
        {
            // Start transaction
            ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_O365_PASSWORD_POLICY");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    // The error key is empty. Returning from inside the try still runs the finally
                    // block, which completes the task.
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var mosId = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(mosId);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                // GetOrganizationO365Settings returns the password as stored, so it is decrypted
                // in place before the provider calls.
                o365Settings.Password = CryptoUtils.Decrypt(o365Settings.Password, _systemController);

                // Setting password never expire for all users
                foreach (var user in _organizationController.Value.GetOrganizationO365Users(itemId))
                {
                    if (IsGeneralTenantAdmin(user.UserPrincipalName)) // Skip admin. Password never expire is boolean field - no harm.
                        continue;

                    // Called for every non-admin user on each run, whether or not the flag already
                    // matches.
                    mos.SetO365UserPasswordNeverExpire(user.UserPrincipalName, o365Settings, pswSettings.MaxPasswordAge == 0);
                }

                // Set General policy for domains - policies apply automatically for each new user.
                foreach (var domain in _organizationController.Value.GetOrganizationO365Domains(itemId))
                {
                    // Runs after the user loop, so an exception from any user call skips every
                    // domain policy. The catch records it.
                    mos.SetO365PasswordPolicy(domain.DomainName, o365Settings, pswSettings);
                }
            }
            catch (Exception ex)
            {
                // The error is added to the result and also written to the task log.
                result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_PASSWORD_POLICY", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Complete transaction
                if (!result.IsSuccess)
                {
                    // Runs on every exit, including the early returns inside try. A failed result
                    // is handed to the task; a successful run completes it with no argument.
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the quota, adds the domain at the tenant, then stores the returned type and
        /// verification state for the local domain record.
        /// </summary>
        public O365DomainInfoResult AddO365Domain(int itemId, int domainId)
        {
            // Start transaction
            var result = _taskManager.Value.StartResultTask<O365DomainInfoResult>("MICROSOFT_ONLINE_SERVICES", "ADD_O365_DOMAIN");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // Check if the quota has been reached      
                if (_packageController.Value.GetPackageQuota(org.PackageId, "Mos.Office365Domains").QuotaExhausted)
                {
                    // Returns before contacting the provider. The finally block still completes
                    // the task.
                    result.AddError("Office 365 domains quota has been reached", null);
                    return result;
                }

                var mosId = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(mosId);
                var domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                // Add Office 365 domain
                result = mos.AddO365Domain(o365Settings, domain.DomainName);

                // result now holds the provider's own result object, so a provider failure returns
                // its errors and skips the database update.
                if (!result.IsSuccess)
                {
                    return result;
                }

                // Add Office 365 to database
                var o365Domain = result.Value;
                // The provider's Authentication value fills the type argument and Status fills the
                // verified flag, matching the argument order of the other UpdateDomainMosSettings
                // calls.
                _dataProvider.Value.UpdateDomainMosSettings(itemId, domain.DomainId, o365Domain.Authentication, o365Domain.Status);
            }
            catch (Exception ex)
            {
                // Catches failures from the lookups, the provider call or the update. The error is
                // recorded on whichever result object result currently refers to.
                result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_O365_DOMAIN", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Complete transaction
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Changes only the locally stored type; the tenant is not modified. The existing verified
        /// state is kept, or it is refreshed from the tenant when not yet set.
        /// </summary>
        public ResultObject ChangeO365DomainType(int itemId, int domainId, MosDomainTypes type)
        {
            // Start transaction
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "CHANGE_O365_DOMAIN_TYPE");

            try
            {
                // The domain is read before the organization check, so a lookup failure here lands
                // in the catch.
                var domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
                if (_organizationController.Value.GetOrganization(itemId) == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // The || short-circuits: an already verified domain skips the tenant query.
                // Otherwise GetO365Domain runs, and a null result from it makes ?.Status == true
                // false.
                _dataProvider.Value.UpdateDomainMosSettings(itemId, domain.DomainId, type, domain.MosIsVerified || GetO365Domain(itemId, domainId)?.Status == true);

                if (type == MosDomainTypes.Primary)
                {
                    // Making a domain Primary resynchronizes mailbox email addresses, so they
                    // follow the new primary domain.
                    _office365SyncController.Value.SynchronizeMailboxEmailAddresses(itemId);
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_CHANGE_O365_DOMAIN_TYPE", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Complete transaction
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Removes the domain from the tenant first. Only after that succeeds is the local record
        /// reset to type None and unverified.
        /// </summary>
        public ResultObject RemoveO365Domain(int itemId, int domainId)
        {
            // Start transaction
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "REMOVE_O365_DOMAIN");

            try
            {
                var domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var mosId = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(mosId);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                result = mos.RemoveO365Domain(o365Settings, domain.DomainName);

                if (!result.IsSuccess)
                {
                    // The local settings are left as they were when the tenant refuses the
                    // removal.
                    return result;
                }

                // Type None is what GetO365DomainDnsRecords and GetO365DomainVerificationDns
                // reject, so those calls fail for this domain afterwards.
                _dataProvider.Value.UpdateDomainMosSettings(itemId, domain.DomainId, MosDomainTypes.None, false);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_O365_DOMAIN", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Complete transaction
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Errors are written to the task log and swallowed, so callers receive null both for
        /// failures and for whatever the provider returns.
        /// </summary>
        public O365DomainInfo GetO365Domain(int itemId, int domainId)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_O365_DOMAIN");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var mosId = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(mosId);
                var domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                return mos.GetO365Domain(o365Settings, domain.DomainName);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // The finally block runs after the return value is computed, so the task is
                // completed even on a successful return from inside the try.
                _taskManager.Value.CompleteTask();
            }

            return null;
        }

        /// <summary>
        /// Returns null on any failure. ToList materializes the provider's sequence before the task
        /// completes.
        /// </summary>
        public List<O365DomainInfo> GetO365AllTenantDomains(int itemId)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_ALL_O365_DOMAINs");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var mosId = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(mosId);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                return mos.GetO365AllTenantDomains(o365Settings).ToList();
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }

            return null;
        }

        /// <summary>
        /// Rejects domains whose stored type is None, then returns the provider's records sorted by
        /// RecordType. OrderBy is stable, so the provider's order is kept within each type.
        /// </summary>
        public List<DnsRecord> GetO365DomainDnsRecords(int itemId, int domainId)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_O365_DOMAIN_DNS_RECORDS");

            try
            {
                var domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);

                if (domain.MosDomainType == MosDomainTypes.None)
                {
                    throw new Exception("Domain is not Office 365 domain");
                }

                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mosId = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(mosId);

                // The domain name is written to the task log before the provider call.
                _taskManager.Value.Write(domain.DomainName);

                return mos.GetO365DomainDnsRecords(domain.DomainName, o365Settings).OrderBy(x => x.RecordType).ToList();
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }

            return null;
        }

        /// <summary>
        /// Applies the same type-None guard as the DNS records method and returns null on any
        /// failure.
        /// </summary>
        public O365DomainVerificationDns GetO365DomainVerificationDns(int itemId, int domainId)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_O365_DOMAIN_VERIFICATION_DNS");

            try
            {
                var domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);

                if (domain.MosDomainType == MosDomainTypes.None)
                {
                    throw new Exception("Domain is not Office 365 domain");
                }

                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var mosId = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(mosId);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                return mos.GetO365DomainVerificationDns(o365Settings, domain.DomainName);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }

            return null;
        }

        /// <summary>
        /// Asks the tenant to verify the domain. Only on success is the local verified flag set,
        /// and the stored type is kept unchanged.
        /// </summary>
        public ResultObject VerifyO365Domain(int itemId, int domainId)
        {
            // Start transation
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "VERIFY_O365_DOMAIN");

            try
            {
                var domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var mosId = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(mosId);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                result = mos.VerifyO365Domain(o365Settings, domain.DomainName);

                if (result.IsSuccess)
                {
                    // Passing the stored MosDomainType keeps the type and changes only the
                    // verified flag.
                    _dataProvider.Value.UpdateDomainMosSettings(itemId, domainId, domain.MosDomainType, true);
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_VERIFY_O365_DOMAIN", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Complete transaction
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Publishes the tenant's verification TXT value into the hosted DNS zone, waits briefly,
        /// then asks the tenant whether the domain now reports as verified.
        /// </summary>
        public ResultObject AutoVerifyO365Domain(int itemId, int domainId)
        {
            // Start transaction
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "AUTO_VERIFY_O365_DOMAIN");

            try
            {
                var domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
                // The zone is the domain as known to the server controller; it gives the package
                // and zone item used below.
                var zone = _serverController.Value.GetDomain(domainId, true);
                // A negative CheckPackage value means the package fails the active demand, so
                // nothing is touched.
                if (_securityContext.Value.CheckPackage(zone.PackageId, DemandPackage.IsActive) < 0)
                {
                    result.AddError("Package is not active", null);
                    return result;
                }

                _taskManager.Value.Write(string.Format("Getting DNS zone items"));

                // Casting a null item gives null, which the next check catches. An item of another
                // type throws here and lands in the catch.
                var zoneItem = (DnsZone)_packageController.Value.GetPackageItem(zone.ZoneItemId);

                if (zoneItem == null)
                {
                    _taskManager.Value.Write(string.Format("Zone item is null"));
                    result.AddError("Unable to get domain dns zone", null);
                    return result;
                }

                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mosId = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(mosId);

                var dnsInfo = mos.GetO365DomainVerificationDns(o365Settings, domain.DomainName);

                // Remove all "MS=..." records
                var verificationRecords = _serverController.Value.GetDnsZoneRecords(domain.DomainId).Where(x => x.RecordData.StartsWith("MS="));
                // Every record whose data starts with "MS=" is removed, whatever its name. This
                // leaves at most the single record added below.
                _taskManager.Value.Write(string.Format("Deleting DNS zone items"));

                foreach (var record in verificationRecords)
                {
                    // Each record is removed by name, type and data, matching it exactly.
                    _serverController.Value.DeleteDnsZoneRecord(domain.DomainId, record.RecordName, record.RecordType, record.RecordData);
                }

                // When the provider returns no verification value, the old records stay deleted
                // and nothing new is written.
                if (dnsInfo != null)
                {
                    _taskManager.Value.Write(string.Format("Verification DNS is null"));
                    // Writes a TXT record at the zone apex "@" with data "MS=" plus the provider's
                    // value. For example, a value of "ms123" is stored as "MS=ms123".
                    _serverController.Value.AddDnsZoneRecord(domain.DomainId, "@", DnsRecordType.TXT, "MS=" + dnsInfo.Value, 0, 0, 0, 0, 0, null);
                }

                // Pauses for one second before querying the tenant's domain status.
                Thread.Sleep(1000);

                O365DomainInfo o365Domain = mos.GetO365Domain(o365Settings, domain.DomainName);
                // Success requires the tenant to return the domain with Status true. A null domain
                // or a false Status adds an error instead.
                if (o365Domain != null && o365Domain.Status)
                {
                    _taskManager.Value.Write(string.Format("Updating status"));
                    _dataProvider.Value.UpdateDomainMosSettings(itemId, domainId, domain.MosDomainType, true);
                }
                else
                {
                    result.AddError("Domain verification failed.  The requested CNAME record was not found.  If you have recently updated your DNS settings for this domain, note that there may be a delay before this can be verified.", null);
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_AUTO_VERIFY_O365_DOMAIN", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Complete transaction
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Copies each tenant domain's type and verified state onto the local domain with the same
        /// name. Tenant domains with no local match, and local domains missing from the tenant, are
        /// left unchanged.
        /// </summary>
        public ResultObject SyncOrgDomainsWithO365Domains(int itemId)
        {
            // Start transaction
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNC_WITH_O365_DOMAIN");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // GetO365AllTenantDomains returns null on failure. The foreach then throws, and
                // the catch below records that exception.
                var tenantDomains = GetO365AllTenantDomains(itemId);
                var orgDomains = _organizationController.Value.GetOrganizationDomains(itemId, true);

                foreach (var o365Domain in tenantDomains)
                {
                    // Names are compared with ==, so the match is ordinal and case-sensitive. For
                    // example, "Example.com" does not match "example.com".
                    var orgDomain = orgDomains.FirstOrDefault(x => x.DomainName == o365Domain.Name);

                    if (orgDomain != null)
                        _dataProvider.Value.UpdateDomainMosSettings(itemId, orgDomain.DomainId, o365Domain.Authentication, o365Domain.Status);
                }

            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_WITH_O365_DOMAIN", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Complete transaction
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }

            return result;
        }
    }
}
