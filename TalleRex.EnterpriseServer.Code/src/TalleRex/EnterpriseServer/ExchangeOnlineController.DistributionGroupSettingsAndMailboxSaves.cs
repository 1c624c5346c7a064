/*
 * Manages an organization's Exchange Online distribution groups and mailboxes, with the
 * organization found by its item id. Most public methods follow one path: load the organization,
 * throw if it is missing, build credentials whose tenant principal name is the organization's
 * default domain, get the Exchange Online server for the package's MOS service id, and make one
 * provider call. Group changes are wrapped in TaskManager StartTask, WriteError plus rethrow, and
 * CompleteTask, so a started task is always completed. Address saves also sync the local database
 * afterwards, and CheckIfDomainIsAccepted tests a domain against the organization's domains and
 * Microsoft Online.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TalleRex.Providers;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController
    {

        #region Distribution Groups
        /// <summary>
        /// Copies the mail flow settings stored locally for the group's account to the Exchange
        /// Online group named groupName. The accept and reject lists are first cut down to accounts
        /// flagged as Office 365. Each remaining account is then mapped to an
        /// ExchangeOnlineAccount, and the result goes to the public overload that takes an
        /// ExchangeOnlineDistributionGroupMailFlow. Overload resolution picks that overload because
        /// the third argument is a mail flow object, not a string.
        /// </summary>
        private static void SetDistributionGroupMailFlow(int itemId, ExchangeAccount accountOfGroup, string groupName)
        {

            // Settings are read by the group's local account id, not by groupName.
            var mailFlow = ExchangeServerController.GetDistributionListMailFlowSettings(itemId, accountOfGroup.AccountId); //mailFlow of group!

            // The arrays are replaced before the Select calls below, so accounts not flagged as
            // Office 365 are never sent. The filter also writes IsO365Account and
            // UserPrincipalName back onto the account objects it is given.
            mailFlow.AcceptAccounts = GetOnlyO36AccountsWithExtData(mailFlow.AcceptAccounts);
            mailFlow.RejectAccounts = GetOnlyO36AccountsWithExtData(mailFlow.RejectAccounts);

            var acceptAccounts = mailFlow.AcceptAccounts.Select(a => new ExchangeOnlineAccount()
            {
                Id = a.PrimaryEmailAddress,
                DisplayName = a.DisplayName,
                PrimaryEmailAddress = a.PrimaryEmailAddress
            }).ToList();

            var rejectAccounts = mailFlow.RejectAccounts.Select(a => new ExchangeOnlineAccount()
            {
                Id = a.PrimaryEmailAddress,
                DisplayName = a.DisplayName,
                PrimaryEmailAddress = a.PrimaryEmailAddress
            }).ToList();

            // The public overload runs as its own EXCHANGE_ONLINE task. A failure there is logged
            // and rethrown out of this method.
            SetDistributionGroupMailFlow(itemId, groupName, new ExchangeOnlineDistributionGroupMailFlow
            {
                AcceptAccounts = acceptAccounts,
                RejectAccounts = rejectAccounts,
                RequireSenderAuthenticationEnabled = mailFlow.RequireSenderAuthentication
            });
            
        }

        /// <summary>
        /// Fills in IsO365Account and UserPrincipalName on each account from a lookup by account
        /// name, then returns only the flagged accounts in their original order. An account the
        /// lookup does not find keeps whatever flag it already had. For example, inputs A (not
        /// found, flag false), B (found, true) and C (found, false) return just B. An empty array
        /// returns an empty array.
        /// </summary>
        private static ExchangeAccount[] GetOnlyO36AccountsWithExtData(ExchangeAccount[] accounts)
        {
            foreach (var acc in accounts)
            {
                // Makes one lookup per account, so N accounts mean N calls.
                var accWithExtData = ExchangeServerController.GetAccountByAccountNameWoId(acc.AccountName);
                if (accWithExtData != null)
                {
                    acc.IsO365Account = accWithExtData.IsO365Account;
                    acc.UserPrincipalName = accWithExtData.UserPrincipalName;
                }
            }

            return accounts.Where(a => a.IsO365Account).ToArray();
        }

        /// <summary>
        /// Deletes the group in Exchange Online first and removes its local account record only
        /// after that call returns. If the remote delete throws, the local record stays, the error
        /// is logged, and the exception is rethrown. The task is completed in every case.
        /// </summary>
        public static void DeleteDistributionGroup(int itemId, string identifier)
        {
            // StartTask sits before the try, so the finally block's CompleteTask only runs once a
            // task has actually been started.
            TaskManager.StartTask("EXCHANGE_ONLINE", "REMOVE_DISTRIBUTION_GROUP", itemId, new List<BackgroundTaskParameter>
            {
                new BackgroundTaskParameter("identifier", identifier)
            });

            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    // A missing organization is reported as NullReferenceException. The catch
                    // below logs it against the task and rethrows it.
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

                // The Exchange Online server is chosen by the MOS service id of the organization's
                // hosting package.
                var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchange.DeleteDistributionGroup(credentials, identifier);

                // The local record is removed by the same identifier that was passed to Exchange
                // Online.
                DeleteAccountFromDB(itemId, identifier);
                
            }
            catch (Exception e)
            {
                TaskManager.WriteError(e);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Read-only, so no task is started. Returns the provider's addresses for the group as a
        /// new list.
        /// </summary>
        public static List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAddresses(int itemId, string identity)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

            var addresses = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetDistributionGroupEmailAdresses(credentials, identity);
            
            return addresses.ToList();
        }

        /// <summary>
        /// Replaces the group's addresses in Exchange Online and then syncs them into the local
        /// database. A remote failure is logged and rethrown. A failure during the database sync is
        /// only logged, so the remote change stands and the caller sees success.
        /// </summary>
        public static void SetDistributionGroupEmailAddresses(int itemId, string identity, List<ExchangeOnlineEmailAddress> addresses)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "SET_DISTRIBUTION_GROUP_EMAIL_ADDRESSES", itemId);

            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

                // The current addresses must be read before the remote set on the next lines. The
                // fallback search below uses these older addresses to find a local record whose
                // UPN is a former address. This nested call loads the organization again and is
                // not part of the task.
                var groupAddresses = GetDistributionGroupEmailAddresses(itemId, identity);

                var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchange.SetDistributionGroupEmailAdresses(credentials, identity, addresses.ToArray());

                #region Save Account Email Addresses to the Database

                // Failures in this inner block are logged with their own message and not rethrown,
                // unlike the outer catch.
                try
                {
                    // The first address flagged IsPrimary wins. If none is flagged, the group
                    // identity is used unchanged as the group email.
                    var primaryAddress = addresses.FirstOrDefault(x => x.IsPrimary);
                    var groupEmail = primaryAddress != null ? primaryAddress.EmailAddress.Trim().ToLowerInvariant().Replace("smtp:", "") : identity;
                    // This direct hit applies when the local record's UPN already equals the new
                    // group email.
                    var groupAccount = GetExchangeAccountByUpn(itemId, groupEmail);
                    if (groupAccount != null)
                    {
                        //save addresses
                        SaveAccountEmailAddressesToDB(groupAccount.AccountId, addresses);
                    }
                    else
                    {
                        // Fallback search: the local record may still carry one of the group's
                        // previous addresses as its UPN.
                        var groupFounded = false;
                        foreach (var groupAddress in groupAddresses)
                        {
                            // Uses the same trim, lowercase and "smtp:" removal as the new primary
                            // address, so the two compare in the same form.
                            var upn = groupAddress.EmailAddress.Trim().ToLowerInvariant().Replace("smtp:", "");
                            groupAccount = GetExchangeAccountByUpn(itemId, upn);
                            if (groupAccount != null)
                            {
                                groupFounded = true;
                                // Rewriting both the UPN and the primary email to the new group
                                // email lets the next call find the record directly at the first
                                // lookup.
                                DataProvider.UpdateExchangeAccountUserPrincipalName(groupAccount.AccountId, groupEmail);
                                DataProvider.UpdateExchangeAccountPrimaryEmailAddress(groupAccount.AccountId, groupEmail);
                                SaveAccountEmailAddressesToDB(groupAccount.AccountId, addresses);
                                // Stops at the first previous address that matches a local
                                // account.
                                break;
                            }
                        }
                        // No local record matched the new or any previous address, so a new
                        // distribution list account is created.
                        if (!groupFounded)
                        {
                            // Name and display name come from Exchange Online, because the method
                            // arguments do not carry them.
                            var groupGeneralSetting = GetDistributionGroupGeneralSettings(itemId, identity);
                            // The local account name is built from the organization and the
                            // group's Exchange Online name.
                            var groupUpn = OrganizationController.BuildAccountNameEx(org, groupGeneralSetting.Name, null);

                            // Creates a DistributionList account that uses the built name as both
                            // account name and UPN and groupEmail as its primary address. The new
                            // account id is used for the address rows.
                            var mailGroupId = AddAccountToDB(
                                    itemId,
                                    ExchangeAccountType.DistributionList,
                                    groupUpn,
                                    groupGeneralSetting.DisplayName,
                                    groupEmail,
                                    false, 0,
                                    groupUpn,
                                    null,
                                    0,
                                    null, null, null, null, null);

                            SaveAccountEmailAddressesToDB(mailGroupId, addresses);
                        }
                    }
                }
                catch (Exception addressesException)
                {
                    TaskManager.WriteError(addressesException, "Error on saving distribution group email addresses to DB");
                }

                #endregion

            }
            catch (Exception e)
            {
                // Reached for a missing organization, a failed remote read or a failed remote set.
                // These are logged and rethrown, while database sync errors never get here.
                TaskManager.WriteError(e);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Passes the question straight to the provider and returns its answer unchanged. No task
        /// is started and nothing is written locally.
        /// </summary>
        public static bool CheckEmailAdressesAvailability(int itemId, ExchangeOnlineEmailAddress address)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            return exchange.CheckEmailAdressesAvailability(credentials, address);
        }

        #endregion

        /// <summary>
        /// The credentials set user name and password to empty strings explicitly. Only the tenant
        /// principal name carries a value.
        /// </summary>
        public static ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(int itemId, string mailboxName)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = string.Empty,
                Password = string.Empty,
                TenantPrincipalName = org.DefaultDomain
            };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            return exchange.GetMailboxMemberOf(credentials, mailboxName);
        }

        /// <summary>
        /// Finds the groups that contain identity by listing every group and then loading each
        /// group's general settings. That makes one extra remote call per group. Member ids are
        /// compared to identity with ordinal, case-sensitive equality.
        /// </summary>
        public static List<ExchangeOnlineDistributionGroup> GetDistributionGroupMemberOf(int itemId, string identity)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            var distributionGroups = exchange.GetExchangeOnlineDistributionGroups(credentials);
            var result = new List<ExchangeOnlineDistributionGroup>();

            foreach (var group in distributionGroups)
            {
                if (exchange.GetDistributionGroupGeneralSettings(credentials, group.Name).Members
                    .Any(x => x.Id == identity))
                {
                    // Id is filled from the group's Name, matching the identifier the other group
                    // methods pass to the provider.
                    result.Add(new ExchangeOnlineDistributionGroup
                    {
                        Id = group.Name,
                        DisplayName = group.DisplayName,
                        PrimaryEmailAddress = group.EmailAddress
                    });
                }

            }

            return result;
        }

        /// <summary>
        /// Logs the identity as a task parameter and passes the update straight to the provider.
        /// Errors are logged and rethrown, and the task is always completed.
        /// </summary>
        public static void SetDistributionGroupMemberOf(int itemId, string identity,
            ExchangeOnlineDistributionGroupMemberOfUpdate update)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "SET_DISTIRUBTION_GROUP_MEMBER_OF", itemId, new BackgroundTaskParameter("identity", identity));

            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

                var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchange.UpdateDistributionGroupMemberOf(credentials, identity, update);
            }
            catch (Exception e)
            {
                TaskManager.WriteError(e);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Read-only pass-through with no task.
        /// </summary>
        public static ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(int itemId, string identity)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            return exchange.GetDistributionGroupPermissions(credentials, identity);
        }

        /// <summary>
        /// Same task, log and rethrow wrapper as the other group setters, around one provider call.
        /// </summary>
        public static void SetDistributionGroupPermissions(int itemId, string identity,
            ExchangeOnlineDistributionGroupPermissions permissions)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "SET_DISTIRUBTION_GROUP_PERMISSIONS", itemId, new BackgroundTaskParameter("identity", identity));

            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

                var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchange.SetDistributionGroupPermissions(credentials, identity, permissions);
            }
            catch (Exception e)
            {
                TaskManager.WriteError(e);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns the provider's mail flow object as is. Unlike the private overload above, no
        /// filtering is done.
        /// </summary>
        public static ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(int itemId, string identity)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            return exchange.GetDistributionGroupMailFlow(credentials, identity);
        }

        /// <summary>
        /// Called directly and also by the private overload above. Each call becomes its own task.
        /// </summary>
        public static void SetDistributionGroupMailFlow(int itemId, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "SET_DISTRIBUTION_GROUP_MAIL_FLOW", itemId, new BackgroundTaskParameter("identity", identity));

            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

                var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                exchange.SetDistributionGroupMailFlow(credentials, identity, mailFlow);
            }
            catch (Exception e)
            {
                TaskManager.WriteError(e);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// The mailbox save methods from here down do no task tracking. Their exceptions, including
        /// a missing organization, reach the caller unlogged.
        /// </summary>
        public static void SaveExchangeOnlineMailboxGeneralData(int itemId, string mailboxName,
            ExchangeOnlineMailboxGeneral generalInfo)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = string.Empty,
                Password = string.Empty,
                TenantPrincipalName = org.DefaultDomain
            };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            exchange.SetMailboxGeneralInformation(credentials, mailboxName, generalInfo);
        }

        /// <summary>
        /// Same lookup and credentials as the general save, ending in the custom attributes call.
        /// </summary>
        public static void SaveExchangeOnlineMailboxCustomAttributes(int itemId, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = string.Empty,
                Password = string.Empty,
                TenantPrincipalName = org.DefaultDomain
            };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            exchange.SetMailBoxCustomAttributes(credentials, mailboxName, attributes);
        }

        /// <summary>
        /// Sends only the contact information, and nothing is written to the local database.
        /// </summary>
        public static void SaveExchangeOnlineMailboxContactInformation(int itemId, string mailboxName, ExchangeOnlineMailboxContactInformation contact)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = string.Empty,
                Password = string.Empty,
                TenantPrincipalName = org.DefaultDomain
            };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            exchange.SetMailBoxContactInformation(credentials, mailboxName, contact);
        }

        /// <summary>
        /// Saves mail tips through the same organization lookup, credentials and server selection.
        /// </summary>
        public static void SaveExchangeOnlineMailboxTip(int itemId, string mailboxName, ExchangeOnlineMailboxMailTips tip)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = string.Empty,
                Password = string.Empty,
                TenantPrincipalName = org.DefaultDomain
            };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            exchange.SetMailBoxMailTip(credentials, mailboxName, tip);
        }

        /// <summary>
        /// Writes the addresses to Office 365 first, then to the local account with the given id.
        /// If that account is not found, the local database is left untouched without any error. If
        /// the remote call throws, nothing local changes.
        /// </summary>
        public static void SaveMailBoxAddresses(int itemId, string identity,
            List<ExchangeOnlineEmailAddress> addresses, int accountId)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials {TenantPrincipalName = org.DefaultDomain};

            var mosSrv = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

            //save address in O365
            mosSrv.SetMailBoxAddresses(credentials, identity, addresses.ToArray());

            //save address in VSA database
            ExchangeAccount acc = GetAccountById(itemId, accountId);
            // Unlike the group address sync, only the primary email is updated here. The UPN is
            // left as it is.
            if (acc != null)
            {
                var primaryAddress = addresses.FirstOrDefault(x => x.IsPrimary);
                var mailBoxEmail = primaryAddress != null ? primaryAddress.EmailAddress.Trim().ToLowerInvariant().Replace("smtp:", "") : identity;
                DataProvider.UpdateExchangeAccountPrimaryEmailAddress(acc.AccountId, mailBoxEmail);
                //save addresses
                SaveAccountEmailAddressesToDB(acc.AccountId, addresses);
            }
            
        }

        /// <summary>
        /// Adds a single address in Exchange Online only. The local address rows are not updated
        /// here.
        /// </summary>
        public static void AddMailBoxAddress(int itemId, string identity, string address,
            ExchangeOnlineRecipientType recipientType)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials {TenantPrincipalName = org.DefaultDomain};

            var mosSrv = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            mosSrv.AddMailBoxAddress(credentials, identity, address, recipientType);
        }

        /// <summary>
        /// Pass-through of the organization update for one mailbox.
        /// </summary>
        public static void SaveMailboxOrganization(int itemId, string mailboxName,
            ExchangeOnlineMailboxOrganizationUpdate organization)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = string.Empty,
                Password = string.Empty,
                TenantPrincipalName = org.DefaultDomain
            };

            var mosSrv = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            mosSrv.SetMailboxOrganization(credentials, mailboxName, organization);
        }

        /// <summary>
        /// Pass-through of the membership update list for one mailbox, with no local bookkeeping.
        /// </summary>
        public static void SaveMailboxMemberOf(int itemId, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = string.Empty,
                Password = string.Empty,
                TenantPrincipalName = org.DefaultDomain
            };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            exchange.SetMailboxMemberOf(credentials, mailboxName, memberOfList);
        }

        /// <summary>
        /// Pass-through of the delegation update.
        /// </summary>
        public static void SaveMailboxDelegation(int itemId, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = string.Empty,
                Password = string.Empty,
                TenantPrincipalName = org.DefaultDomain
            };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            exchange.SetMailboxDelegation(credentials, mailboxName, delegation);
        }

        /// <summary>
        /// The provider call takes the credentials as its last argument, unlike the other calls in
        /// this class.
        /// </summary>
        public static void SetForwardingAddress(int itemId, string accountName,
            bool enableForwarding, string forwardingAccountName, bool forwardToBoth)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                UserName = string.Empty,
                Password = string.Empty,
                TenantPrincipalName = org.DefaultDomain
            };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            exchange.SetForwardingAddress(accountName, enableForwarding, forwardingAccountName, forwardToBoth, credentials);
        }

        /// <summary>
        /// These credentials carry only the tenant principal name; user name and password are not
        /// set.
        /// </summary>
        public static ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            return exchange.GetMailboxFeatures(credentials, mailboxName);
        }

        /// <summary>
        /// Sends the features object to the provider with the same tenant-only credentials as the
        /// read above.
        /// </summary>
        public static void SaveMailboxFeatures(int itemId, string mailboxName,
            ExchangeOnlineMailoboxFeatures features)
        {
            var org = OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain
            };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            exchange.SetMailboxFeatures(credentials, mailboxName, features);
        }

        /// <summary>
        /// Decides whether a domain may be used for the organization. A domain on Microsoft's own
        /// domain passes whether or not the organization has it. An organization domain passes only
        /// if IsO365Domain returns zero or more. Any other domain is rejected.
        /// </summary>
        public static bool CheckIfDomainIsAccepted(int itemId, string domain)
        {
            // The match against the organization's domain list ignores case under the current
            // culture.
            var organizationDomainName =
                OrganizationController.GetOrganizationDomains(itemId, true)
                    .FirstOrDefault(d => d.DomainName.Equals(domain, StringComparison.CurrentCultureIgnoreCase));
            
            // Rejected when the domain is neither Microsoft-hosted nor one of the organization's
            // domains.
            if (!MicrosoftOnlineServicesController.IsOnMicrosoftDomain(domain) && organizationDomainName == null)
            {
                return false;
            }
            if (organizationDomainName != null)
            {
                // A negative result rejects an organization domain even when it is also on a
                // Microsoft domain.
                if (MicrosoftOnlineServicesController.IsO365Domain(itemId, organizationDomainName.DomainId) < 0)
                {
                    return false;
                }
            }

            return true;
        }

    }
}
