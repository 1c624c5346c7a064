/*
 * Sends journaling, outbound connector, mailbox statistics, email signature, mobile device and
 * storage usage requests for one organization to an Exchange Online service proxy. Most methods
 * follow the same path. They resolve the organization by item id through GetOrganization and build
 * ExchangeOnlineCredentials whose TenantPrincipalName is the organization's default domain. They
 * then obtain a proxy from GetExchangeOnlineServer, using the service id that GetMosServiceId
 * returns for the organization's package. Many operations run inside a TaskManager task that is
 * started before the try, completed in finally, and whose errors are logged through WriteError and
 * rethrown. Storage usage is computed on a separate thread under the caller's user id, matching
 * tenant mailboxes to locally stored accounts flagged as Office 365 accounts and saving
 * per-mailbox statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalleRex.Providers;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController
    {

        #region JOURNALING

        /// <summary>
        /// Builds a journaling rule from the contact with the given identity: its display name
        /// becomes the rule name and its Windows email address the journal address. No task is
        /// started here, so errors reach the caller without task logging.
        /// </summary>
        public static ExchangeOnlineJournalingRule GetJournalingRule(int itemId, string identity)
        {
            var org = GetOrganization(itemId);

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            var exContact = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetContact(credentials, identity);

            var rule = new ExchangeOnlineJournalingRule
            {
                Name = exContact.DisplayName,
                JournalEmailAddress = exContact.WindowsEmailAddress
            };

            return rule;
        }

        public static void CreateJournalingRule(int itemId, ExchangeOnlineJournalingRule rule)
        {
            // StartTask sits before the try so that CompleteTask in finally runs only after a task
            // has been opened.
            TaskManager.StartTask("EXCHANGE_ONLINE", "CREATE_JOURNALING_RULE", itemId);

            try
            {
                var org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).CreateJournalingRule(credentials, rule);
            }
            catch (Exception ex)
            {
                // The exception returned by WriteError is thrown, so the caller still sees the
                // failure, and the finally block still completes the task.
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public static void UpdateJournalingRule(int itemId, string identity, ExchangeOnlineJournalingRule rule)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_JOURNALING_RULE", itemId);

            try
            {
                var org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateJournalingRule(credentials, identity, rule);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public static List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList(int itemId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_OUTBOUND_CONNECTOR_LIST", itemId);

            try
            {
                var org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                // ToList copies the sequence returned by the provider into the List this method
                // returns.
                return
                    GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetOutboundConnectorList(credentials).ToList();
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public static ExchangeOnlineOutboundConnector GetOutboundConnector(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_OUTBOUND_CONNECTOR", itemId);

            try
            {
                var org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetOutboundConnector(credentials, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public static void SetOutboundConnector(int itemId, ExchangeOnlineOutboundConnector connector)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "SET_OUTBOUND_CONNECTOR", itemId);

            try
            {
                var org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var svc = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                var exContact = svc.GetContact(credentials, connector.Identity);
                var outboundConnectorName = GetOutboundConnectorName(exContact);

                // These two flags are overwritten whatever the caller set, so a connector saved
                // here never has them enabled.
                connector.UseMxRecord = false;
                connector.IsTransportRuleScoped = false;
                // Appends to the domains the caller already put in the list rather than replacing
                // them.
                connector.RecipientDomains.Add(outboundConnectorName);

                svc.SetOutboundConnector(credentials, connector);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Removes both the outbound connector and the contact that share the same identity. The
        /// connector goes first, so if its removal throws, the contact is left in place.
        /// </summary>
        public static void RemoveJournalingRule(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "REMOVE_JOURNALING_RULE", itemId);

            try
            {
                var org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var svc = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                svc.RemoveOutboundConnector(credentials, identity);
                svc.RemoveContact(credentials, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        private static string GetOutboundConnectorName(ExchangeOnlineContact contact)
        {
            var emailAddress = contact.WindowsEmailAddress.Split('@');

            if (emailAddress.Length < 2)
            {
                throw new Exception("Invalid Journaling Contact email");
            }

            return emailAddress[1];
        }

        #endregion

        #region Mailbox methods

        /// <summary>
        /// Runs without a task, so failures from GetOrganization or the proxy propagate directly.
        /// </summary>
        public static ExchangeOnlineMailboxStatistics GetMailboxStatistics(int itemId, string identity)
        {
            // load organization
            var org = GetOrganization(itemId);

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            return
                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailboxStatistics(credentials, identity);
        }

        public static ExchangeOnlineMailboxStatistics[] GetMailboxesStatistics(int itemId, string[] identities)
        {
            var org = GetOrganization(itemId);

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            // All identities are sent in one proxy call, and the array comes back as the provider
            // returns it.
            return
                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailboxesStatistics(credentials, identities);
        }
        #endregion

        /// <summary>
        /// Throws NullReferenceException when OrganizationController finds nothing. Callers
        /// therefore get a non-null organization or an exception.
        /// </summary>
        private static Organization GetOrganization(int itemId)
        {
            var org = OrganizationController.GetOrganization(itemId);

            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            return org;
        }

        /// <summary>
        /// Looks up local accounts whose IsO365Account field equals "1". A null or empty
        /// accountTypes searches the five user and mailbox types listed below. Any other value is
        /// passed unchanged to the string overload of SearchAccountsByTypes.
        /// </summary>
        public static List<ExchangeAccount> GetExchangeOnlineAccounts(int itemId, string accountTypes = "")
        {
            var dbUsers = new List<ExchangeAccount>();

            if (string.IsNullOrEmpty(accountTypes))
            {
                var types = new[]
                {
                    ExchangeAccountType.User,
                    ExchangeAccountType.Mailbox,
                    ExchangeAccountType.RoomMailbox,
                    ExchangeAccountType.EquipmentMailbox,
                    ExchangeAccountType.SharedMailbox
                };

                // The empty list created above is replaced by the search result in both branches.
                dbUsers = ExchangeServerController.SearchAccountsByTypes(itemId, types, "IsO365Account", "1", string.Empty);
            }
            else
            {
                dbUsers = ExchangeServerController.SearchAccountsByTypes(itemId, accountTypes, "IsO365Account", "1", string.Empty);
            }

            return dbUsers;
        }

        /// <summary>
        /// Keeps only the mailboxes that match some local account and copies location, account id
        /// and account type from the first matching account. Each mailbox scans the account list
        /// twice, once in Any and once in First, so the cost grows with mailboxes times accounts.
        /// </summary>
        private static IEnumerable<ExchangeOnlineMailboxTableItem> IntersectWithPremisesAccounts(int itemId,
            IEnumerable<ExchangeOnlineMailboxTableItem> mailboxes, string accountTypes = "")
        {
            var dbUsers = GetExchangeOnlineAccounts(itemId, accountTypes);

            // ToArray fixes the filtered set, so the loop below edits the same objects that are
            // returned.
            var onlineMailboxes = mailboxes.Where(mailbox => dbUsers.Any(account => CompareMailboxAndAccount(account, mailbox))).ToArray();

            foreach (var mailbox in onlineMailboxes)
            {
                var dbUser = dbUsers.First(account => CompareMailboxAndAccount(account, mailbox));
                mailbox.OrganizationLocationId = dbUser.OrganizationLocationId;
                mailbox.AccountId = dbUser.AccountId;
                mailbox.AccountType = dbUser.AccountType;
            }

            return onlineMailboxes;
        }

        /// <summary>
        /// Unlike IntersectWithPremisesAccounts, it enriches every mailbox that has a match and
        /// filters only at the end. A mailbox is dropped only when its AccountId is still 0, so one
        /// that arrives with a nonzero AccountId is kept even without a match. Always uses the
        /// default account types.
        /// </summary>
        private static IEnumerable<ExchangeOnlineMailboxTableItem> AddInfoFromPremisesAccounts(int itemId, IEnumerable<ExchangeOnlineMailboxTableItem> mailboxes)
        {
            var dbUsers = GetExchangeOnlineAccounts(itemId);

            var onlineMailboxes = mailboxes.ToArray();

            foreach (var mailbox in onlineMailboxes)
            {
                var dbUser = dbUsers.FirstOrDefault(account => CompareMailboxAndAccount(account, mailbox));

                if (dbUser != null)
                {
                    mailbox.OrganizationLocationId = dbUser.OrganizationLocationId;
                    mailbox.AccountId = dbUser.AccountId;
                    mailbox.AccountType = dbUser.AccountType;
                }
            }

            // Where is lazy over the array, so the AccountId check runs when the caller enumerates
            // the result.
            return onlineMailboxes.Where(m => m.AccountId != 0);
        }

        /// <summary>
        /// Matches on user principal name, ignoring case, or on the account's Azure object id
        /// against the mailbox's external directory object id. The object id test is skipped when
        /// the account has no id, so two empty values never count as a match.
        /// </summary>
        private static bool CompareMailboxAndAccount(ExchangeAccount account, ExchangeOnlineMailboxTableItem mailbox)
        {
            return
                account.UserPrincipalName.Equals(mailbox.UserPrincipalName, StringComparison.OrdinalIgnoreCase) ||
                (!string.IsNullOrEmpty(account.AzureObjectId) && account.AzureObjectId.Equals(mailbox.ExternalDirectoryObjectId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Renders the chosen signature for one account and sends both parts of the returned tuple,
        /// or nulls when no tuple comes back, to the mailbox. The signature id is stored locally
        /// only after the remote call succeeds.
        /// </summary>
        public static void SetMailBoxSignature(int accountId, int emailSignatureId, int itemId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "SET_MAILBOX_SIGNATURE", itemId);

            try
            {
                var org = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };
                var connector = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                var account = ExchangeServerController.GetAccount(itemId, accountId, true);
                var signature = ExchangeServerController.GetExchangeAccountEmailSignatureText(accountId, itemId, emailSignatureId);

                connector.SetMailboxSignature(account.PrimaryEmailAddress, signature?.Item1, signature?.Item2, credentials);

                // Because this runs after SetMailboxSignature, a failed remote update leaves the
                // stored signature id unchanged.
                DataProvider.SetExchangeAccountEmailSignatureId(accountId, emailSignatureId);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Reapplies the organization's default signature to its Office 365 accounts. With
        /// isSetupToDefault true, only accounts whose stored id is not positive are updated. With
        /// false, only accounts already using the default are refreshed. Example with default id 5:
        /// in setup mode, an account with 0 is updated and one with 7 or 5 is skipped; otherwise,
        /// only the account with 5 is updated.
        /// </summary>
        public static void UpdateOrganizationEmailSignatures(int itemId, bool isSetupToDefault = false)
        {
            // Unlike the other tasks here, this StartTask call is given no item id.
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_ORGANIZATION_EXCHANGE_ACCOUNTS_EMAIL_SIGNATURES");

            try
            {
                var organizationExchangeAccounts = GetExchangeOnlineAccounts(itemId);

                // An organization with no matching accounts exits quietly, and finally still
                // completes the task.
                if (organizationExchangeAccounts == null || organizationExchangeAccounts.Count == 0)
                {
                    return;
                }

                var org = GetOrganization(itemId);

                if (org == null)
                {
                    return;
                }

                var organizationEmailSignatureSettings = OrganizationController.GetOrganizationEmailSignatureSettings(itemId);
                var organizationEmailSignature = OrganizationController.GetEmailSignatureById(organizationEmailSignatureSettings.SignatureId);

                if (organizationEmailSignature == null)
                {
                    return;
                }

                // This organization proxy, chosen by org.ServiceId, supplies per-user general
                // settings for rendering. Mailbox updates go through the Exchange Online connector
                // below.
                var exchangeServer = OrganizationController.GetOrganizationProxy(org.ServiceId);
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };
                var connector = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                foreach (var account in organizationExchangeAccounts)
                {
                    // Errors are caught per account and logged without rethrowing, so one failing
                    // mailbox does not stop the rest.
                    try
                    {
                        var existingSignatureId = DataProvider.GetExchangeAccountEmailSignatureId(account.AccountId);

                        // Because any positive existing id skips the account, setup mode fills in
                        // only accounts without an assigned signature.
                        if (isSetupToDefault && (existingSignatureId == organizationEmailSignatureSettings.SignatureId || existingSignatureId > 0))
                        {
                            continue;
                        }

                        if (!isSetupToDefault && existingSignatureId != organizationEmailSignatureSettings.SignatureId)
                        {
                            continue;
                        }

                        var organizationUserSettingsForEmail = exchangeServer.GetUserGeneralSettings(account.AccountName, org.OrganizationId);
                        var signature = ExchangeServerController.GetExchangeAccountEmailSignatureText(organizationUserSettingsForEmail, organizationEmailSignature, account.PrimaryEmailAddress);

                        connector.SetMailboxSignature(account.PrimaryEmailAddress, signature?.Item1, signature?.Item2, credentials);
                        // Records the id of the signature loaded from the organization settings,
                        // so later runs in refresh mode find this account again.
                        DataProvider.SetExchangeAccountEmailSignatureId(account.AccountId, organizationEmailSignature.ID);
                    }
                    catch (Exception ex)
                    {
                        TaskManager.WriteError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns the provider's device array for the given mailbox identity inside a task. Errors
        /// are logged and rethrown.
        /// </summary>
        public static ExchangeOnlineMobileDevice[] GetMobileDevices(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_MOBILE_DEVICES", itemId);

            try
            {
                // load organization
                var org = GetOrganization(itemId);

                if (org == null)
                {
                    return null;
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                return
                    GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMobileDevices(credentials, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public static ExchangeOnlineMobileDevice GetMobileDevice(int itemId, string deviceId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_MOBILE_DEVICE", itemId);

            try
            {
                // load organization
                var org = GetOrganization(itemId);

                if (org == null)
                {
                    return null;
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                return
                    GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMobileDevice(credentials, deviceId);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public static void WipeDataFromDevice(int itemId, string deviceId)
        {
            // Unlike the read methods, this task also receives the device id along with the item
            // id.
            TaskManager.StartTask("EXCHANGE_ONLINE", "WIPE_DATA_FROM_DEVICE", deviceId, itemId);

            try
            {
                // Load organization
                var org = GetOrganization(itemId);

                if (org == null)
                {
                    return;
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).WipeDataFromDevice(credentials, deviceId);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public static void CancelRemoteWipeRequest(int itemId, string deviceId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "CANCEL_REMOTE_WIPE_REQUEST", deviceId, itemId);

            try
            {
                var org = GetOrganization(itemId);

                if (org == null)
                {
                    return;
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                // Calls the provider's CancelRemoteWipeRequest for the device.
                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).CancelRemoteWipeRequest(credentials, deviceId);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public static void RemoveDevice(int itemId, string deviceId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "REMOVE_DEVICE", deviceId, itemId);

            try
            {
                var org = GetOrganization(itemId);

                if (org == null)
                {
                    return;
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                // Removes the device through the provider.
                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).RemoveDevice(credentials, deviceId);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Starts the storage calculation on a new thread and returns 0 at once. The return value
        /// is not the disk space, and results are written to the database by the worker. The
        /// current user id and the item id are packed into ThreadStartParameters for that thread.
        /// </summary>
        public static int CalculateExchangeOnlineOrganizationDiskspace(int itemId)
        {
            try
            {
                var prms = new ThreadStartParameters
                {
                    UserId = SecurityContext.User.UserId,
                    Parameters = new object[]
                    {
                        itemId
                    }
                };

                //Collect Exchange Online mailboxes storage usage
                var calcMbStorageUsageThread = new Thread(CalculateExchangeOnlineOrganizationDiskspaceAsync);
                calcMbStorageUsageThread.Start(prms);
                return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Thread entry point. It sets the thread principal from the captured user id, then runs
        /// the calculation. Parameters[0] must hold the boxed int item id placed there by
        /// CalculateExchangeOnlineOrganizationDiskspace.
        /// </summary>
        private static void CalculateExchangeOnlineOrganizationDiskspaceAsync(object objPrms)
        {
            //set security context
            var prms = (ThreadStartParameters)objPrms;
            SecurityContext.SetThreadPrincipal(prms.UserId);
            CalculateExchangeOnlineOrganizationDiskSpaceInternal((int)(prms.Parameters[0]));
        }

        /// <summary>
        /// Errors are logged with the item id and not rethrown. When run through the thread above,
        /// no caller is waiting to receive them.
        /// </summary>
        internal static void CalculateExchangeOnlineOrganizationDiskSpaceInternal(int itemId)
        {
            try
            {
                var org = GetOrganization(itemId);

                if (org == null)
                {
                    return;
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var serviceId = GetMosServiceId(org.PackageId);

                // When GetMosServiceId returns 0 for the package, no mailboxes are processed.
                if (serviceId != 0)
                {
                    CalculateMailboxesStorageUsageDetailed(GetExchangeOnlineServer(serviceId, itemId), credentials, itemId);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex, $"EOP: Error on CalculateExchangeOnlineOrganizationDiskSpaceInternal. Org Id :'{itemId}'. Message:'{ex.Message}'");
            }
        }

        /// <summary>
        /// Fetches every tenant mailbox and keeps those matched to local accounts that have a user
        /// principal name. For each one, it reads detailed storage usage, passing the archive
        /// database and litigation hold flag, and saves the result under the matched account id.
        /// </summary>
        private static void CalculateMailboxesStorageUsageDetailed(IMicrosoftOnlineServicesContract exos, ExchangeOnlineCredentials credentials, int itemId)
        {
            try
            {
                TaskManager.Write($"EOP: Start mailboxes storage usage calculation for Organization Id:'{itemId}'.");

                var mailboxes = exos.GetExchangeOnlineMailBoxes(credentials);

                // ToList materializes the matched mailboxes before the loop. The matching uses the
                // default account types because no accountTypes argument is passed.
                foreach (var mailbox in IntersectWithPremisesAccounts(itemId, mailboxes).Where(m => m.UserPrincipalName != null).ToList())
                {
                    try
                    {
                        TaskManager.Write($"EOP: Org Id:'{itemId}'. Start calculation for mailbox:'{mailbox.UserPrincipalName}'. AccountId:'{mailbox.AccountId}'.");

                        var storageUsage = exos.GetMailboxStorageUsageDetailed(credentials, mailbox.UserPrincipalName, mailbox.ArchiveDatabase, mailbox.LitigationHoldEnabled);

                        // A null usage result is replaced by an empty object, so a statistics row
                        // is still written for the mailbox.
                        if (storageUsage == null)
                            storageUsage = new ExchangeOnlineMailboxStorageUsageDetailed();

                        storageUsage.IsO365Account = true;

                        DataProvider.UpdateExchangeMailboxStatistics(mailbox.AccountId, storageUsage);

                        TaskManager.Write($"EOP: Org Id:'{itemId}'. End calculation for mailbox:'{mailbox.UserPrincipalName}'. AccountId:'{mailbox.AccountId}'.");
                    }
                    catch (Exception innerEx)
                    {
                        // A failure on one mailbox is logged with its account id, and the loop
                        // moves on to the next.
                        TaskManager.WriteError(innerEx, $"EOP: Error on CalculateMailboxesStorageUsageDetailed. Org Id :'{itemId}'. Account Id:'{mailbox.AccountId}'. Message:'{innerEx.Message}'");
                    }
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex, $"EOP: Error on CalculateMailboxesStorageUsageDetailed. Org Id :'{itemId}'. Message:'{ex.Message}'");
            }
            finally
            {
                // Logged in finally, so the end marker appears even when fetching the mailbox list
                // failed.
                TaskManager.Write($"EOP. End mailboxes storage usage calculation for Org Id:{itemId}.");
            }
        }

        /// <summary>
        /// Direct, task-free call to the provider for one mailbox's detailed storage usage.
        /// </summary>
        public static ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(int itemId, string identity, string archiveDatabase, bool litigationHoldEnabled)
        {
            // load organization
            var org = GetOrganization(itemId);

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            return
                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId)
                    .GetMailboxStorageUsageDetailed(credentials, identity, archiveDatabase, litigationHoldEnabled);
        }

        /// <summary>
        /// Returns the Exchange Online mailbox rules stored for itemId, which may be null. It
        /// appends every on-premises mailbox rule, which is read with a null argument whatever
        /// itemId is passed.
        /// </summary>
        public static List<ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRules(int? itemId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_MAILBOX_RULES");

            try
            {
                var exchangeOnlineMailboxRules = DataProvider.GetExchangeOnlineMailboxRules(itemId);

                var exchangeOnPremiseMailboxRules = DataProvider.GetExchangeMailboxRules(null);

                foreach (var exOnPremiseMailboxRule in exchangeOnPremiseMailboxRules)
                {
                    // Each on-premises rule is converted into the Exchange Online rule shape so
                    // that the method returns a single list.
                    exchangeOnlineMailboxRules.Add(ExchangeOnlineMailboxRuleHelper.ConvertExchangeOnPremiseMailboxRuleToEoMailboxRule(exOnPremiseMailboxRule));
                }

                return exchangeOnlineMailboxRules;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }
    }
}
