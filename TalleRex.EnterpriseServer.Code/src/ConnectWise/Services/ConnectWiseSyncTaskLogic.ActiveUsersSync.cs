/*
 * Pushes an organization's users into ConnectWise as company contacts and collects report rows
 * describing what was done or what went wrong. RunActiveUsersSyncToConnectWise walks each user:
 * for a disabled user it deactivates the matching contact through DeactivateContactOfDisabledUser;
 * for any other user it builds a contact with BuildCompanyContact, looks it up by email and either
 * creates or updates it. Duplicate and name-mismatch findings from the email lookup become extra
 * rows through BuildDuplicateContactReportItems, and IsContactsSyncFailure later separates failure
 * rows from informational ones. In test mode the same lookups run but no contact is written, and a
 * row is added for each planned create or update instead. BuildOrganizationLocation maps a
 * ConnectWise company site onto a local location record.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.RegionalData;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using System.Linq;
using ConnectWiseProxy.GeneratedProxy;
using ApiException = ConnectWiseProxy.GeneratedProxy.ApiException;
using Country = TalleRex.EnterpriseServer.Base.RegionalData.Country;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        #region Methods

        /// <summary>
        /// Copies the site's name, address lines, city, phones and zip onto a location for orgId.
        /// The countries list is only read when the site's country has a name but no code. Example:
        /// a site with an empty CountryCode and Name " france " takes Code from the first list
        /// entry whose trimmed name equals "france" ignoring case, and leaves Country unset when no
        /// entry matches.
        /// </summary>
        private static OrganizationLocation BuildOrganizationLocation(int orgId, ConnectWiseApiCompanySite companySite, IEnumerable<Country> countries)
        {
            var organizationLocation = new OrganizationLocation
            {
                ItemId = orgId,
                LocationName = companySite.Name,
                Address = companySite.AddressLine1,
                Address2 = companySite.AddressLine2,
                City = companySite.City,
                PhoneNumber = companySite.PhoneNumber,
                Fax = companySite.FaxNumber,
                Zip = companySite.Zip
            };

            // An address of exactly one space, with no second line, city, zip or country, is
            // stored as empty. Any other content is kept as given, including a lone space next to
            // a city.
            if (organizationLocation.Address == " " && string.IsNullOrWhiteSpace(organizationLocation.Address2) &&
                string.IsNullOrWhiteSpace(organizationLocation.City) && string.IsNullOrWhiteSpace(organizationLocation.Zip) &&
                companySite.Country == null)
            {
                organizationLocation.Address = string.Empty;
            }

            if (companySite.Country != null)
            {
                // The site's own country code wins; the name lookup below is only a fallback.
                if (!string.IsNullOrWhiteSpace(companySite.Country.CountryCode))
                {
                    organizationLocation.Country = companySite.Country.CountryCode;
                }
                else if (!string.IsNullOrWhiteSpace(companySite.Country.Name))
                {
                    var country = countries.FirstOrDefault(x => string.Equals(x.Name?.Trim(), companySite.Country.Name.Trim(), StringComparison.InvariantCultureIgnoreCase));
                    if (country != null)
                    {
                        organizationLocation.Country = country.Code;
                    }
                }
            }

            if (companySite.State != null)
            {
                // The state identifier is preferred and the name is used when the identifier is
                // blank. State stays unset when the site has no state.
                organizationLocation.State = !string.IsNullOrWhiteSpace(companySite.State.Identifier) ? companySite.State.Identifier : companySite.State.Name;
            }

            return organizationLocation;
        }

        /// <summary>
        /// Returns one report row per failed user, per deactivated contact and per duplicate
        /// finding, plus one per planned create or update in test mode. Live creates and updates
        /// that succeed add no row. Errors for a single user are caught inside the loop so the
        /// remaining users still sync, while a failure loading the users ends the run with the rows
        /// gathered so far.
        /// </summary>
        private List<ConnectWiseSyncContactsReportDataItem> RunActiveUsersSyncToConnectWise(
            int orgId,
            PackageContext packageContext,
            ServiceLevel[] serviceLevels,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiCompany connectWiseCompany,
            List<ConnectWiseApiCompanyContactsDepartment> connectWiseContactsDepartments,
            List<ConnectWiseApiCompanyContactsType> connectWiseContactsTypes,
            List<ConnectWiseApiCompanyPortalSecurityLevel> connectWisePortalSecurityLevels,
            bool testMode,
            ConnectWiseApiSystemUserDefinedField connectWiseContactVipCustomField)
        {
            _taskManager.Write($"Start sync of active users. Org Id:{orgId}.");
            var items = new List<ConnectWiseSyncContactsReportDataItem>();
            try
            {
                // Users are limited to the account types in ContactSyncAccountTypes.
                var activeUsers = _organizationController.Value.GetOrganizationAllUsersOptimized(orgId, OrganizationController.ToAccountTypesParameter(ContactSyncAccountTypes), -1);
                _taskManager.Write($"Active Users Count: {activeUsers.Count}.");

                // No users means an empty list is returned before general settings are loaded.
                if (!activeUsers.Any())
                    return items;

                // A user the directory does not answer for keeps its stored fields; users without a primary email are skipped below, since
                // the email is the contact lookup key.
                var users = _organizationController.Value.GetUsersGeneralSettings(orgId, activeUsers,
                    includeFailedUsers: true);
                // The users are copied into a list first. Each iteration resets action and
                // duplicateContactItems, so a failure is reported with the step reached for that
                // user only.
                foreach (var user in users.ToList())
                {
                    // This is captured by the retry lambdas, so the catch blocks report the action
                    // that was reached. That is NoAction when the failure comes before the contact
                    // lookup, Deactivate for a disabled user, and Create or Update otherwise.
                    var action = ConnectWiseSyncContactsReportDataItemAction.NoAction;
                    var duplicateContactItems = new List<ConnectWiseSyncContactsReportDataItem>();
                    try
                    {
                        if (string.IsNullOrWhiteSpace(user.PrimaryEmailAddress))
                            continue;

                        // A null service level does not skip the user; it only leaves the contact
                        // type unset and the match criteria without a type name.
                        var userServiceLevel = _organizationController.Value.GetUserServiceLevel(user, serviceLevels, packageContext);
                        if (userServiceLevel != null && userServiceLevel.ConnectWiseContactsSyncDisabled)
                        {
                            _taskManager.Write($"User skipped because sync disabled for Service Level:'{userServiceLevel.LevelName}'. Account Id: {user.AccountId}.");
                            continue;
                        }

                        // Disabled users are handled before the first-name check, so a disabled
                        // user without a first name can still have its contact deactivated.
                        if (user.Disabled)
                        {
                            action = ConnectWiseSyncContactsReportDataItemAction.Deactivate;
                            // The deactivation runs through the same retry helper as the sync
                            // below. A null result means there was no active contact, and nothing
                            // is reported.
                            global::TalleRex.Providers.Base.Common.Utils.RepeatingRunAttemptsWithExponentialBackoff(3, DelayBeforeLocationsReload, SslConnectErrorMessage, 2, () =>
                            {
                                var disabledItem = DeactivateContactOfDisabledUser(user, connectWiseApiClient, connectWiseCompany, testMode);
                                if (disabledItem != null)
                                {
                                    items.Add(disabledItem);
                                }
                            });
                            // The continue skips adding duplicate rows at the loop end; that list
                            // is still empty for this user.
                            continue;
                        }

                        // A user with an empty first name stops here, before any ConnectWise call
                        // for creating or updating.
                        if (string.IsNullOrWhiteSpace(user.FirstName))
                        {
                            _taskManager.Write($"User skipped because FirstName is empty. Account Id: {user.AccountId}.");
                            continue;
                        }

                        var attempt = 0;
                        // attempt counts runs of the lambda, so every run after the first is
                        // logged as a retry. Each run rebuilds the contact and repeats the lookup,
                        // and duplicateContactItems is overwritten, so only the last run's rows
                        // are kept.
                        global::TalleRex.Providers.Base.Common.Utils.RepeatingRunAttemptsWithExponentialBackoff(3, DelayBeforeLocationsReload, SslConnectErrorMessage, 2, () =>
                        {
                            if (++attempt > 1)
                            {
                                _taskManager.Write($"Attempt number: {attempt} to sync active user with account id: '{user.AccountId}' because of SSL Error.");
                            }
                            // The contact is built from scratch on every attempt, including a site
                            // lookup by name, so a retry works from fresh ConnectWise data.
                            var connectWiseCompanyContact = BuildCompanyContact(user, userServiceLevel, connectWisePolicySettings, connectWiseApiClient, connectWiseCompany, connectWiseContactsDepartments, connectWiseContactsTypes, connectWisePortalSecurityLevels);

                            // The criteria carry the names, the expected contact type and the
                            // retired type name. The lookup uses them to choose among contacts
                            // that share the email and to set retired ones apart.
                            var match = connectWiseApiClient.FindCompanyContactByEmail(connectWiseCompany.Identifier, connectWiseCompanyContact.Email,
                                new ConnectWiseContactMatchCriteria
                                {
                                    FirstName = user.FirstName,
                                    LastName = user.LastName,
                                    ContactTypeName = userServiceLevel?.ConnectWiseContactTypeName,
                                    RetiredContactTypeName = connectWisePolicySettings.RetiredContactTypeName
                                });

                            // These rows are computed before any write, so they are still reported
                            // when the create or update below throws.
                            duplicateContactItems = BuildDuplicateContactReportItems(user.PrimaryEmailAddress, user.FirstName, user.LastName, match);
                            var connectWiseCompanyContactFound = match.Contact;

                            if (connectWiseCompanyContactFound == null)
                            {
                                action = ConnectWiseSyncContactsReportDataItemAction.Create;

                                // The VIP value is only sent on create when the custom field is
                                // given; otherwise CustomFields stays as built.
                                if (connectWiseContactVipCustomField != null)
                                {
                                    connectWiseCompanyContact.CustomFields = new[] {
                                        new ConnectWiseApiCustomFieldValue
                                        {
                                            Id = connectWiseContactVipCustomField.Id,
                                            Value = user.IsVIP
                                        }
                                    };
                                }

                                // Live mode writes the contact without adding a row; test mode
                                // records the planned create instead.
                                if (!testMode)
                                {
                                    connectWiseApiClient.CreateCompanyContact(connectWiseCompanyContact);
                                }
                                else
                                {
                                    items.Add(new ConnectWiseSyncContactsReportDataItem
                                    {
                                        Type = ConnectWiseSyncContactsReportDataItemType.ActiveUser,
                                        Action = action,
                                        SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                                        DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                                        Identifier = user.PrimaryEmailAddress,
                                        ErrorMessage = string.Empty
                                    });
                                }
                            }
                            else
                            {
                                action = ConnectWiseSyncContactsReportDataItemAction.Update;
                                // Called in both modes with the found contact and the newly built
                                // one.
                                PopulateCompanyContactVipCustomFieldWithUpdate(user, connectWiseContactVipCustomField, connectWiseCompanyContactFound, connectWiseCompanyContact, testMode);

                                if (!testMode)
                                {
                                    // The built contact has no Id, so the found contact's Id is
                                    // copied onto it to make it the update target.
                                    connectWiseCompanyContact.Id = connectWiseCompanyContactFound.Id;
                                    // Example: the found contact plus one active retired duplicate
                                    // with the same email gives a count of 2, so false is passed.
                                    var isOnlyActiveWithEmail = IsOnlyActiveContactWithEmail(match, connectWiseCompanyContact.Email);
                                    connectWiseApiClient.UpdateCompanyContact(connectWiseCompanyContact, isOnlyActiveWithEmail);
                                }
                                else
                                {
                                    items.Add(new ConnectWiseSyncContactsReportDataItem
                                    {
                                        Type = ConnectWiseSyncContactsReportDataItemType.ActiveUser,
                                        Action = action,
                                        SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                                        DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                                        Identifier = user.PrimaryEmailAddress,
                                        ErrorMessage = string.Empty
                                    });
                                }
                            }
                        });
                    }
                    catch (ApiException apiException)
                    {
                        // API errors are reported with the text from ParseConnectWiseApiException;
                        // other exceptions use their message.
                        _taskManager.WriteWarning($"Error on sync active user with account id: '{user.AccountId}'. Exception:'{apiException}'.");
                        items.Add(new ConnectWiseSyncContactsReportDataItem
                        {
                            Type = ConnectWiseSyncContactsReportDataItemType.ActiveUser,
                            Action = action,
                            SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                            DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                            Identifier = user.PrimaryEmailAddress,
                            ErrorMessage = ParseConnectWiseApiException(apiException)
                        });
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning($"Error on sync active user with account id: '{user.AccountId}'. Exception:'{ex}'.");
                        items.Add(new ConnectWiseSyncContactsReportDataItem
                        {
                            Type = ConnectWiseSyncContactsReportDataItemType.ActiveUser,
                            Action = action,
                            SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                            DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                            Identifier = user.PrimaryEmailAddress,
                            ErrorMessage = ex.Message
                        });
                    }
                    // Reached after success or after a caught error, but not after a continue.
                    items.AddRange(duplicateContactItems);
                }
            }
            catch (Exception ex)
            {
                // Covers failures loading the users or their settings; rows already collected are
                // still returned.
                _taskManager.WriteError(ex, $"Error on active users sync for organization id:{orgId}.");
            }
            return items;
        }

        /// <summary>True when this email is carried by exactly one active candidate - meaning the
        /// active contact being updated is the single well-matched owner of it.</summary>
        internal static bool IsOnlyActiveContactWithEmail(ConnectWiseContactMatch match, string email)
        {
            // The email comparison is exact and case-sensitive, and inactive entries are ignored.
            // Example: one active candidate and one inactive candidate with the email give 1, so
            // the result is true. Adding an active retired entry with the same email gives 2, so
            // the result is false.
            return match.Candidates.Concat(match.RetiredSkipped).Count(x => !x.Inactive && x.Email == email) == 1;
        }

        /// <summary>The active contact the matched email belongs to, when it should be deactivated.</summary>
        internal static ConnectWiseApiCompanyContact GetActiveContactToDeactivate(ConnectWiseContactMatch match)
        {
            // A null match, no chosen contact, or a contact that is already inactive all return
            // null, so the caller skips deactivation.
            var contact = match?.Contact;
            return contact != null && !contact.Inactive
                ? contact
                : null;
        }

        /// <summary>Report row shown when sync deactivates a contact of a disabled user.</summary>
        internal static ConnectWiseSyncContactsReportDataItem BuildDisabledUserReportItem(string userEmail)
        {
            return new ConnectWiseSyncContactsReportDataItem
            {
                Type = ConnectWiseSyncContactsReportDataItemType.ActiveUser,
                Action = ConnectWiseSyncContactsReportDataItemAction.Deactivate,
                SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                Identifier = userEmail,
                ErrorMessage = string.Empty
            };
        }

        /// <summary>A report row failed the sync - i.e. neither informational nor a processed deactivation.</summary>
        internal static bool IsContactsSyncFailure(ConnectWiseSyncContactsReportDataItem item)
        {
            // Example: a Deactivate row with an empty message is not a failure, while a Deactivate
            // row carrying an error is. NotMatchedContact and DuplicateContact rows never count.
            // Every other row does, including test-mode Create or Update rows whose message is
            // empty.
            return item.Type != ConnectWiseSyncContactsReportDataItemType.NotMatchedContact
                && item.Type != ConnectWiseSyncContactsReportDataItemType.DuplicateContact
                && !(item.Action == ConnectWiseSyncContactsReportDataItemAction.Deactivate && string.IsNullOrEmpty(item.ErrorMessage));
        }

        /// <summary>Disabled organization user: deactivate the ConnectWise contact holding its email
        /// when it is still active. Returns null when there is no active contact to deactivate.</summary>
        private ConnectWiseSyncContactsReportDataItem DeactivateContactOfDisabledUser(
            OrganizationUser user,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiCompany connectWiseCompany,
            bool testMode)
        {
            // No match criteria are passed, so the choice of contact rests on the email alone.
            var match = connectWiseApiClient.FindCompanyContactByEmail(connectWiseCompany.Identifier, user.PrimaryEmailAddress, null);
            var contactToDeactivate = GetActiveContactToDeactivate(match);
            if (contactToDeactivate == null)
            {
                _taskManager.Write($"User skipped because it is disabled. Account Id: {user.AccountId}.");
                return null;
            }

            // Test mode changes nothing in ConnectWise but still logs and returns the same report
            // row, so the report shows the planned deactivation.
            if (!testMode)
            {
                connectWiseApiClient.UpdateCompanyContactInactiveFlag(contactToDeactivate.Id, true);
            }
            _taskManager.Write($"{(testMode ? "Test mode: would set" : "Set")} contact #{contactToDeactivate.Id} inactive because the user is disabled. Account Id: {user.AccountId}.");
            return BuildDisabledUserReportItem(user.PrimaryEmailAddress);
        }

        /// <summary>Builds the duplicate contact report rows from the email lookup result.</summary>
        internal static List<ConnectWiseSyncContactsReportDataItem> BuildDuplicateContactReportItems(
            string userEmail, string firstName, string lastName, ConnectWiseContactMatch match)
        {
            var items = new List<ConnectWiseSyncContactsReportDataItem>();
            // A null match yields an empty list, so the caller can add the result without a check.
            if (match == null) return items;

            // Every candidate and retired entry is described once and the descriptions are joined
            // with "; ". The same text goes on each row built below.
            var contactsFound = string.Join("; ",
                match.Candidates.Select(x => DescribeContact(x, retired: false))
                    .Concat(match.RetiredSkipped.Select(x => DescribeContact(x, retired: true))));
            var contactUsed = match.Contact != null
                ? DescribeContact(match.Contact, retired: false)
                : "None - a new contact is created";

            // Each finding becomes its own NoAction row, and its message fills both ErrorMessage
            // and Issue.
            void Add(string errorMessage) => items.Add(new ConnectWiseSyncContactsReportDataItem
            {
                Type = ConnectWiseSyncContactsReportDataItemType.DuplicateContact,
                Action = ConnectWiseSyncContactsReportDataItemAction.NoAction,
                SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                Identifier = userEmail,
                ErrorMessage = errorMessage,
                Issue = errorMessage,
                ContactsFound = contactsFound,
                ContactUsed = contactUsed
            });

            // The checks are independent, so one lookup can yield up to four rows. Example: two
            // active contacts with the email plus one retired contact gives two rows.
            if (match.ActiveCount > 1)
            {
                Add($"{match.ActiveCount} active contacts have this email");
            }
            // An inactive chosen contact is reactivated by the update, because BuildCompanyContact
            // always sends Inactive = false.
            if (match.Contact != null && match.Contact.Inactive)
            {
                Add("Inactive contact set back to active - no active contact has this email");
            }
            if (match.RetiredSkipped.Any())
            {
                Add("A retired duplicate still has this email - remove the email from it");
            }
            // Only the first and last names are passed here, so the contact type plays no part in
            // this check.
            if (match.Contact != null && !ConnectWiseContactMatcher.NameMatches(match.Contact, new ConnectWiseContactMatchCriteria { FirstName = firstName, LastName = lastName }))
            {
                Add($"Contact name changed from '{match.Contact.FirstName} {match.Contact.LastName}' to '{firstName} {lastName}'");
            }
            return items;
        }

        private static string DescribeContact(ConnectWiseApiCompanyContact contact, bool retired)
        {
            // Trim drops the trailing space when the last name is null or empty. For example, Id
            // 7, "Ann" and null give "#7 Ann", and an inactive retired contact becomes "#7 Ann
            // (inactive) (retired)".
            var description = $"#{contact.Id} {contact.FirstName} {contact.LastName}".Trim();
            if (contact.Inactive) description += " (inactive)";
            if (retired) description += " (retired)";
            return description;
        }

        private ConnectWiseApiCompanyContact BuildCompanyContact(
            OrganizationUser user,
            ServiceLevel userServiceLevel,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiCompany connectWiseCompany,
            List<ConnectWiseApiCompanyContactsDepartment> connectWiseContactsDepartments,
            List<ConnectWiseApiCompanyContactsType> connectWiseContactsTypes,
            List<ConnectWiseApiCompanyPortalSecurityLevel> connectWisePortalSecurityLevels)
        {
            // Inactive is always false, so updating a found inactive contact makes it active
            // again.
            var connectWiseCompanyContact = new ConnectWiseApiCompanyContact
            {
                CompanyIdentifier = connectWiseCompany.Identifier,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Title = user.JobTitle,
                Email = user.PrimaryEmailAddress,
                MobileNumber = user.MobilePhone,
                Inactive = false,
                DirectPhone = user.DirectPhone,
                DirectPhoneExtenstion = user.Extension2
            };
            if (!string.IsNullOrWhiteSpace(user.Department))
            {
                // Uses a trimmed, case-insensitive name match against the departments passed in.
                // An unknown department leaves Department unset rather than failing.
                var connectWiseContactsDepartment = connectWiseContactsDepartments.FirstOrDefault(x => string.Equals(x.Name?.Trim(), user.Department?.Trim(), StringComparison.InvariantCultureIgnoreCase));
                if (connectWiseContactsDepartment != null)
                {
                    connectWiseCompanyContact.Department = connectWiseContactsDepartment;
                }
            }
            if (userServiceLevel != null)
            {
                if (!string.IsNullOrWhiteSpace(userServiceLevel.ConnectWiseContactTypeName))
                {
                    var connectWiseContactsType = connectWiseContactsTypes.FirstOrDefault(x => string.Equals(x.Name?.Trim(), userServiceLevel.ConnectWiseContactTypeName?.Trim(), StringComparison.InvariantCultureIgnoreCase));
                    if (connectWiseContactsType != null)
                    {
                        // The contact gets exactly this one type. No type is set when the service
                        // level is null, has no type name, or names a type missing from the list.
                        connectWiseCompanyContact.Types = new List<ConnectWiseApiCompanyContactsType> { connectWiseContactsType };
                    }
                }
            }
            if (!string.IsNullOrWhiteSpace(user.OrganizationLocationName))
            {
                // Makes one ConnectWise call per user with a location name; a site that is not
                // found leaves Site unset.
                var connectWiseCompanySite = connectWiseApiClient.GetCompanySiteByName(connectWiseCompany.Id, user.OrganizationLocationName);
                if (connectWiseCompanySite != null)
                {
                    connectWiseCompanyContact.Site = connectWiseCompanySite;
                }
            }
            if (!string.IsNullOrWhiteSpace(connectWisePolicySettings.ContactPortalSecurityLevelName))
            {
                var portalSecurityLevel = connectWisePortalSecurityLevels.FirstOrDefault(x => string.Equals(x.Caption?.Trim(), connectWisePolicySettings.ContactPortalSecurityLevelName?.Trim(), StringComparison.InvariantCultureIgnoreCase));
                // PortalSecurityLevel_CaptionIdentifierStartWith is removed case-insensitively
                // from the matched level's CaptionIdentifier, and the rest must parse as an int.
                // If it does not parse, PortalSecurityLevel stays unset.
                if (portalSecurityLevel != null && int.TryParse(portalSecurityLevel.CaptionIdentifier.Replace(PortalSecurityLevel_CaptionIdentifierStartWith, string.Empty, StringComparison.InvariantCultureIgnoreCase), out var portalSecurityLevelId))
                {
                    connectWiseCompanyContact.PortalSecurityLevel = portalSecurityLevelId;
                }
            }
            return connectWiseCompanyContact;
        }

        #endregion
    }
}
