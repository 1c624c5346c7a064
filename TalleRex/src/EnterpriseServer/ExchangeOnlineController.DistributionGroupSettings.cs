/*
 * Manages Exchange Online distribution groups and a few mailbox properties for the organization
 * that itemId resolves to. Each method looks up the organization, builds credentials from its
 * default domain and calls the Exchange Online server proxy picked from the package's service id.
 * Write operations run inside a background task: StartTask, then the work, then WriteError and
 * rethrow on failure, with CompleteTask in finally. Import reads each local distribution list,
 * keeps only accounts flagged as O365, creates the group online and then pushes mail flow, members
 * and addresses through the public setters, each of which starts its own task. Setting addresses
 * also keeps the local account record in step with the new addresses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEsToServerProxy;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController : IExchangeOnlineController
    {
        /// <summary>
        /// Copies each local distribution list in groupsForImport to Exchange Online. A failure in
        /// one group is logged and collected so the loop moves on to the rest. After the loop all
        /// messages are joined into one ApplicationException. For example, if A fails with x and B
        /// fails with y, the message is "(((Distribution list 'A' Error: x)))(((Distribution list
        /// 'B' Error: y)))". The outer catch writes that exception again and rethrows it, and
        /// CompleteTask runs in every case.
        /// </summary>
        public void ImportDistributionGroupsFromExchange(int itemId, ExchangeAccount[] groupsForImport)
        {
            // The task starts before the organization lookup, so a missing organization is also
            // recorded against this task.
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "IMPORT_DISTRIBUTION_GROUPS_FROM_EXCHANGE", itemId);
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                // The credentials carry only the tenant principal name, taken from the
                // organization's default domain; every method in this class builds them the same
                // way.
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = organization.DefaultDomain };

                // The server proxy is chosen from the MOS service id of the organization's
                // package, so organizations in different packages can reach different servers.
                var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
                var errors = new List<string>();
                foreach (var accountForImport in groupsForImport)
                {
                    try
                    {
                        // The local account is found by account name only; its AccountId is then
                        // the key for reading general settings, mail flow and addresses.
                        var groupAccount = _exchangeServerController.Value.GetAccountByAccountNameWoId(accountForImport.AccountName);

                        var generalSettings = _exchangeServerController.Value.GetDistributionListGeneralSettings(itemId, groupAccount.AccountId);

                        //remove o1 managers
                        generalSettings.ManagerAccount = GetOnlyO36AccountsWithExtData(generalSettings.ManagerAccount);

                        // Name and Email come from the local account. Each manager is identified
                        // by AzureObjectId when it has one, and otherwise by the UserPrincipalName
                        // that the filter above has just refreshed.
                        var groupOnlineSettings = new ExchangeOnlineCreateDistributionGroup
                        {
                            Name = groupAccount.DisplayName,
                            Email = groupAccount.PrimaryEmailAddress,
                            ManagedBy = generalSettings.ManagerAccount.Select(
                                a =>
                                string.IsNullOrEmpty(a.AzureObjectId)
                                    ? a.UserPrincipalName
                                    : a.AzureObjectId).ToList()
                        };

                        // The group has to exist online first, because each following setter
                        // addresses it by groupOnlineSettings.Name.
                        recepientConfiguration.CreateDistributionGroup(credentials, groupOnlineSettings);

                        // Each of these helpers ends in a public setter that starts and completes
                        // its own task, inside the import task.
                        SetDistributionGroupMailFlow(itemId, groupAccount, groupOnlineSettings.Name);

                        SetDistributionGroupMembers(itemId, generalSettings, groupOnlineSettings.Name);

                        SetDistributionGroupMailAddresses(itemId, groupAccount, groupOnlineSettings.Name);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.Value.WriteError(ex);
                        // The message goes into the aggregate while the full exception goes to the
                        // task log; the loop then moves to the next group.
                        errors.Add("(((Distribution list '" + accountForImport.AccountName + "' Error: " + ex.Message + ")))");
                    }
                }

                // The Any check matters because Aggregate without a seed throws on an empty
                // sequence.
                if (errors.Any())
                    throw new ApplicationException(errors.Aggregate((s, s1) => s + s1));
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        private void SetDistributionGroupMailAddresses(int itemId, ExchangeAccount accountOfGroup, string groupName)
        {
            var emails = _exchangeServerController.Value.GetDistributionListEmailAddresses(itemId, accountOfGroup.AccountId)
                .Select(e => new ExchangeOnlineEmailAddress
                {
                    EmailAddress = (e.IsPrimary ? "SMTP:" : "smtp:") + e.EmailAddress,
                    IsPrimary = e.IsPrimary
                }).ToList();
            SetDistributionGroupEmailAddresses(itemId, groupName, emails);
        }

        /// <summary>
        /// Sends only members flagged as O365, each identified online by UserPrincipalName,
        /// together with the local Notes, as the group's general settings.
        /// </summary>
        private void SetDistributionGroupMembers(int itemId, ExchangeDistributionList generalSettings, string groupName)
        {
            var members = GetOnlyO36AccountsWithExtData(generalSettings.MembersAccounts);
            var existingMembers = members.Select(m => new ExchangeOnlineAccount { Id = m.UserPrincipalName }).ToList();
            SetDistributionGroupGeneralSettings(itemId, new ExchangeOnlineDistributionGroupGeneralSettings
            {
                Name = groupName,
                Notes = generalSettings.Notes,
                Members = existingMembers
            });
        }

        /// <summary>
        /// Reads the local accept and reject lists and keeps only O365-flagged accounts. Each
        /// account is mapped to an online account whose Id is its primary email address. The
        /// sender-authentication flag is copied unchanged, and the result is sent through the
        /// public mail-flow setter.
        /// </summary>
        private void SetDistributionGroupMailFlow(int itemId, ExchangeAccount accountOfGroup, string groupName)
        {
            var acceptRestrictions = _exchangeServerController.Value.GetDistributionListMailFlowSettings(itemId, accountOfGroup.AccountId);
            acceptRestrictions.AcceptAccounts = GetOnlyO36AccountsWithExtData(acceptRestrictions.AcceptAccounts);
            acceptRestrictions.RejectAccounts = GetOnlyO36AccountsWithExtData(acceptRestrictions.RejectAccounts);

            var acceptAccount = acceptRestrictions.AcceptAccounts.Select(a => new ExchangeOnlineAccount
            {
                Id = a.PrimaryEmailAddress,
                DisplayName = a.DisplayName,
                PrimaryEmailAddress = a.PrimaryEmailAddress
            }).ToList();
            var rejectAccounts = acceptRestrictions.RejectAccounts.Select(a => new ExchangeOnlineAccount
            {
                Id = a.PrimaryEmailAddress,
                DisplayName = a.DisplayName,
                PrimaryEmailAddress = a.PrimaryEmailAddress
            }).ToList();

            SetDistributionGroupMailFlow(
            itemId, groupName,
                new ExchangeOnlineDistributionGroupMailFlow
                {
                    AcceptAccounts = acceptAccount,
                    RejectAccounts = rejectAccounts,
                    RequireSenderAuthenticationEnabled = acceptRestrictions.RequireSenderAuthentication
                });
        }

        /// <summary>
        /// Changes the passed accounts in place. Each one is re-read by AccountName, and its
        /// IsO365Account and UserPrincipalName are overwritten from the stored record; accounts
        /// that aren't found keep their current values. It returns a new array holding only the
        /// accounts whose IsO365Account is true, so an empty input gives an empty array. Callers'
        /// original arrays still hold every account, now with refreshed fields.
        /// </summary>
        private ExchangeAccount[] GetOnlyO36AccountsWithExtData(ExchangeAccount[] accounts)
        {
            foreach (var manager in accounts)
            {
                var managerAccount = _exchangeServerController.Value.GetAccountByAccountNameWoId(manager.AccountName);
                if (managerAccount == null)
                    continue;
                manager.IsO365Account = managerAccount.IsO365Account;
                manager.UserPrincipalName = managerAccount.UserPrincipalName;
            }

            return accounts.Where(a => a.IsO365Account).ToArray();
        }

        /// <summary>
        /// Deletes the group online first and then removes the local account record. If the online
        /// delete throws, the local record is left in place and the error is logged and rethrown.
        /// </summary>
        public void DeleteDistributionGroup(int itemId, string identifier)
        {
            // The identifier is attached to the task as a parameter so the log shows which group
            // was targeted.
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "REMOVE_DISTRIBUTION_GROUP", itemId,
                new List<BackgroundTaskParameter>
                {
                    new BackgroundTaskParameter("identifier", identifier)
                });

            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = organization.DefaultDomain };
                var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
                recepientConfiguration.DeleteDistributionGroup(credentials, identifier);

                DeleteAccountFromDB(itemId, identifier);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Read-only, so it runs without a background task; it returns the server's current
        /// addresses as a list.
        /// </summary>
        public List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAddresses(int itemId, string identity)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = organization.DefaultDomain };
            var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            var addresses = recepientConfiguration.GetDistributionGroupEmailAdresses(credentials, identity);
            return addresses.ToList();
        }

        /// <summary>
        /// Pushes the new address set to Exchange Online and then reconciles the local account
        /// record. The online update's errors are logged and rethrown. Errors in the database step
        /// are only logged, so the online change stands and the method returns normally.
        /// </summary>
        public void SetDistributionGroupEmailAddresses(int itemId, string identity, List<ExchangeOnlineEmailAddress> addresses)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_DISTRIBUTION_GROUP_EMAIL_ADDRESSES", itemId);
            
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                // The current addresses must be read before the update below; read afterwards they
                // would be the new ones, and the rename match further down could not find the old
                // account.
                var existingAddressesList = GetDistributionGroupEmailAddresses(itemId, identity);

                var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
                recepientConfiguration.SetDistributionGroupEmailAdresses(credentials, identity, addresses.ToArray());

                try
                {
                    var primaryEmailAddress = addresses.FirstOrDefault(x => x.IsPrimary);
                    var upn = primaryEmailAddress != null ? primaryEmailAddress.EmailAddress.Trim().ToLowerInvariant().Replace("smtp:", "") : identity;
                    var epoGroup = GetExchangeAccountByUpn(itemId, upn);
                    // If an account already matches the new primary address, only its address list
                    // is replaced.
                    if(epoGroup != null)
                    {
                        SaveAccountEmailAddressesToDB(epoGroup.AccountId, addresses);
                    } 
                    else
                    {
                        var renamed = false;
                        // Otherwise each former address is tried in turn. The first one that
                        // matches a local account is treated as a rename: that account gets the
                        // new UPN and primary email, then the new addresses, and break stops
                        // further matching.
                        foreach (var existingAddress in existingAddressesList)
                        {
                            var existingAddressUpn = existingAddress.EmailAddress.Trim().ToLowerInvariant().Replace("smtp:", "");
                            var epoRenamedGroup = GetExchangeAccountByUpn(itemId, existingAddressUpn);

                            if (epoRenamedGroup != null)
                            {
                                renamed = true;
                                _dataProvider.Value.UpdateExchangeAccountUserPrincipalName(epoRenamedGroup.AccountId, upn);
                                _dataProvider.Value.UpdateExchangeAccountPrimaryEmailAddress(epoRenamedGroup.AccountId, upn);
                                SaveAccountEmailAddressesToDB(epoRenamedGroup.AccountId, addresses);
                                break;
                            }
                        }

                        // If no former address matches either, the group is new to the local
                        // store. Its name and display name are read from the online general
                        // settings, an account is added with the new UPN, and its addresses are
                        // saved.
                        if (!renamed)
                        {
                            var dlSettings = GetDistributionGroupGeneralSettings(itemId, identity);
                            var accountName = _organizationController.Value.BuildAccountNameEx(organization, dlSettings.Name, null);
                            var accountId = AddAccountToDB(itemId, ExchangeAccountType.O365SecurityGroup, accountName, dlSettings.DisplayName, upn, false,
                                MailboxManagerActions.None, accountName, null, 0, null, null, null, null, null);
                            SaveAccountEmailAddressesToDB(accountId, addresses);
                        }
                    }
                }
                catch (Exception inner)
                {
                    // The error is logged with a fixed message and not rethrown, so the outer task
                    // completes as a success.
                    _taskManager.Value.WriteError(inner, "Error on saving distribution group email addresses to DB");
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Forwards a single address to the server's availability check and returns its answer
        /// unchanged; no task is started.
        /// </summary>
        public bool CheckEmailAdressesAvailability(int itemId, ExchangeOnlineEmailAddress address)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");;
            }

            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = organization.DefaultDomain };
            var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            return recepientConfiguration.CheckEmailAdressesAvailability(credentials, address);
        }

        #region Mailbox

        /// <summary>
        /// Returns the server's member-of data for the named mailbox without starting a task.
        /// </summary>
        public ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(int itemId, string mailboxName)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = organization.DefaultDomain
            };

            var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            return recepientConfiguration.GetMailboxMemberOf(credentials, mailboxName);
        }

        /// <summary>
        /// Lists every group, then fetches each group's general settings to test membership, so it
        /// makes one server call plus one per group. With 3 groups and identity in one of them,
        /// that is 4 calls and a one-item result. The test compares member Id with identity using
        /// case-sensitive string equality.
        /// </summary>
        public List<ExchangeOnlineDistributionGroup> GetDistributionGroupMemberOf(int itemId, string identity)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = organization.DefaultDomain };

            var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

            var allGroups = recepientConfiguration.GetExchangeOnlineDistributionGroups(credentials);

            var list = new List<ExchangeOnlineDistributionGroup>();
            foreach (var distributionGroup in allGroups)
            {
                var member = recepientConfiguration.GetDistributionGroupGeneralSettings(credentials, distributionGroup.Name)
                    .Members.Any(x => x.Id == identity);
                if (member)
                {
                    // The group's Name is returned as Id, matching how the other methods address
                    // groups.
                    list.Add(new ExchangeOnlineDistributionGroup
                    {
                        Id = distributionGroup.Name,
                        DisplayName = distributionGroup.DisplayName,
                        PrimaryEmailAddress = distributionGroup.EmailAddress
                    });
                }
            }
            
            return list;
        }

        /// <summary>
        /// Applies a membership update for identity through the server in one call, with identity
        /// recorded as a task parameter.
        /// </summary>
        public void SetDistributionGroupMemberOf(int itemId, string identity, ExchangeOnlineDistributionGroupMemberOfUpdate update)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_DISTIRUBTION_GROUP_MEMBER_OF", itemId,
                new BackgroundTaskParameter("identity", identity));

            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = organization.DefaultDomain };

                var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
                recepientConfiguration.UpdateDistributionGroupMemberOf(credentials, identity, update);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Reads the group's permissions straight from the server without a background task.
        /// </summary>
        public ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(int itemId, string identity)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = organization.DefaultDomain };
            var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            return recepientConfiguration.GetDistributionGroupPermissions(credentials, identity);
        }

        /// <summary>
        /// Sends the given permissions to the server inside a task that records identity.
        /// </summary>
        public void SetDistributionGroupPermissions(int itemId, string identity, ExchangeOnlineDistributionGroupPermissions permissions)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_DISTIRUBTION_GROUP_PERMISSIONS", itemId, 
                new BackgroundTaskParameter("identity", identity));
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = organization.DefaultDomain };

                var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
                recepientConfiguration.SetDistributionGroupPermissions(credentials, identity, permissions);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Reads the group's accept and reject lists and sender-authentication setting from the
        /// server without a task.
        /// </summary>
        public ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(int itemId, string identity)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = organization.DefaultDomain };

            var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            return recepientConfiguration.GetDistributionGroupMailFlow(credentials, identity);
        }

        /// <summary>
        /// Sends the mail-flow object to the server inside a task that records identity; the import
        /// path calls this for each group.
        /// </summary>
        public void SetDistributionGroupMailFlow(int itemId, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_DISTRIBUTION_GROUP_MAIL_FLOW", itemId,
                new BackgroundTaskParameter("identity", identity));
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = organization.DefaultDomain };

                var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
                recepientConfiguration.SetDistributionGroupMailFlow(credentials, identity, mailFlow);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Mailbox saves run without a background task, so failures reach the caller directly and
        /// nothing is written to a task log.
        /// </summary>
        public void SaveExchangeOnlineMailboxGeneralData(int itemId, string mailboxName, ExchangeOnlineMailboxGeneral generalInfo)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = organization.DefaultDomain
            };

            var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            recepientConfiguration.SetMailboxGeneralInformation(credentials, mailboxName, generalInfo);
        }

        /// <summary>
        /// Sends the custom attributes for the named mailbox to the server as given.
        /// </summary>
        public void SaveExchangeOnlineMailboxCustomAttributes(int itemId, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = organization.DefaultDomain
            };

            var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            recepientConfiguration.SetMailBoxCustomAttributes(credentials, mailboxName, attributes);
        }

        /// <summary>
        /// Sends the contact information for the named mailbox to the server as given.
        /// </summary>
        public void SaveExchangeOnlineMailboxContactInformation(int itemId, string mailboxName, ExchangeOnlineMailboxContactInformation contact)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = organization.DefaultDomain
            };

            var recepientConfiguration = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
            recepientConfiguration.SetMailBoxContactInformation(credentials, mailboxName, contact);
        }

        #endregion
    }
}
