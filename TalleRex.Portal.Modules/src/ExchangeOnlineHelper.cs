/*
 * Wraps the ExchangeOnline calls of ES.Services for the portal's Exchange Online pages: mailboxes,
 * distribution groups, mail contacts, retention policies, journaling rules and mailbox storage
 * reports. Most methods pass their arguments straight to the service. The paged list methods also
 * keep the last page in a field, so the matching count method can return its TotalCount
 * afterwards. The page fetch must therefore run first on the same instance. The storage methods
 * load every mailbox, pair each one with its usage statistics and turn byte sizes into rounded
 * megabytes, treating a size of -1 as unknown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.ExchangeOnlineServices.Retentions;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal;
using System.Globalization;

namespace TalleRex.Portal
{
    public class ExchangeOnlineHelper
    {
        /// <summary>
        /// Read only by GetMailboxesPageUrl, which needs it to be non-null.
        /// </summary>
        private readonly PortalControlBase _controlBase;

        private DataSet orgs;
        /// <summary>
        /// Each paged field holds the most recent result of its fetch method and is null until that
        /// method has run on this instance. The count methods read TotalCount from it, so calling a
        /// count first throws NullReferenceException.
        /// </summary>
        private ExchangeOnlineMailboxesPaged _mailboxes;
        private ExchangeOnlineDistributionGroupsPaged _distributionGroups;
        private ExchangeOnlineContactsPaged _contacts;
        private ExchangeOnlineRetentionPoliciesPaged _retentionPolicies;
        private ExchangeOnlineJournalingRulesPaged _journalingRules;

        public ExchangeOnlineHelper()
        {
            _controlBase = new PortalControlBase();
        }

        /// <summary>
        /// If null is passed, _controlBase is left null, unlike with the parameterless constructor.
        /// </summary>
        public ExchangeOnlineHelper(PortalControlBase controlBase)
        {
            if (controlBase != null)
            {
                _controlBase = controlBase;
            }
        }

        /// <summary>
        /// The item ID and group name sent to the service are taken from PanelRequest for the
        /// current request.
        /// </summary>
        internal ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(int itemID, string name)
        {
            return ES.Services.ExchangeOnline.GetDistributionGroupGeneralSettings(PanelRequest.ItemID, PanelRequest.Name);
        }

        #region Exchange Server Organisation Accounts
        
        /// <summary>
        /// The arguments are not used. The count comes from whichever of GetMailboxesPaged or
        /// GetAllMailboxes last filled _mailboxes.
        /// </summary>
        public int GetMailboxesTotalCount(int itemId, string accountTypes, string filterColumn, string filterValue)
        {
            return _mailboxes.TotalCount;
        }

        internal ExchangeOnlineEmailAddress[] GetDistributionGroupEmailAdresses(int itemId, string identity)
        {
            return ES.Services.ExchangeOnline.GetDistributionGroupEmailAdresses(itemId, identity);
        }

        internal void SetDistributionGroupEmailAdresses(int itemId, string identity, IEnumerable<ExchangeOnlineEmailAddress> adresses)
        {
            // ToArray materializes the sequence before the service call, and a null sequence
            // throws ArgumentNullException here.
            ES.Services.ExchangeOnline.SetDistributionGroupEmailAdresses(itemId, identity, adresses.ToArray());
        }

        internal bool CheckEmailAdressesAvailability(int itemId, ExchangeOnlineEmailAddress emailAddress)
        {
            return ES.Services.ExchangeOnline.CheckEmailAdressesAvailability(itemId, emailAddress);
        }

        internal ExchangeOnlineContactsTableItem[] GetExchangeAllOnlineContacts(int itemId)
        {
            // Fetches one page starting at row 0 with int.MaxValue rows and empty filter and sort
            // values, so every contact comes back. _contacts is not touched, so
            // GetContactsTotalCount is unaffected.
            var contactsPaged = ES.Services.ExchangeOnline.GetMailContactsPaged(itemId, string.Empty, string.Empty, string.Empty, 0, int.MaxValue);
            return contactsPaged.Items.ToArray();
        }

        public ExchangeOnlineMailboxTableItem[] GetMailboxesPaged(int itemId, string accountTypes, string filterColumn, string filterValue, int maximumRows, int startRowIndex, string sortColumn, bool populateEmailSecurity = false)
        {
            // The service takes sortColumn, startRowIndex and maximumRows in the reverse order of
            // this method's parameters. The result replaces the cached page used by
            // GetMailboxesTotalCount.
            _mailboxes = ES.Services.ExchangeOnline.GetExchangeOnlineMailboxes(itemId, accountTypes, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows, true, populateEmailSecurity, false);
            return _mailboxes.Items.ToArray();
        }

        public int GetMailboxesTotalCount()
        {
            return _mailboxes.TotalCount;
        }

        public ExchangeOnlineMailboxTableItem[] GetAllMailboxes(int itemId)
        {
            // Loads all mailboxes unfiltered and overwrites _mailboxes, so a later
            // GetMailboxesTotalCount reports the full count rather than the last page's.
            _mailboxes = ES.Services.ExchangeOnline.GetExchangeOnlineMailboxes(itemId, string.Empty, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, true, false, false);
            return _mailboxes.Items.ToArray();
        }

        #endregion
        
        #region Distribution Groups

        public int GetDistributionGroupsTotalCount()
        {
            return _distributionGroups.TotalCount;
        }

        public ExchangeOnlineDistributionGroupTableItem[] GetDistributionGroupsPaged(int itemId, string filterColumn, string filterValue, int maximumRows, int startRowIndex, string sortColumn)
        {
            // Sort, start and size are reordered for the service as in GetMailboxesPaged. The page
            // is cached for GetDistributionGroupsTotalCount.
            _distributionGroups = ES.Services.ExchangeOnline.GetExchangeOnlineDistributionGroups(itemId, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);
            return _distributionGroups.Items.ToArray();
        }

        internal void SetDistributionGroupGeneralSettings(int itemID, ExchangeOnlineDistributionGroupGeneralSettings newSettings)
        {
            ES.Services.ExchangeOnline.SetDistributionGroupGeneralSettings(itemID, newSettings);
        }

        public void CreateDistributionGroup(int itemID, ExchangeOnlineCreateDistributionGroup newGroup)
        {
            // The item ID sent to the service is PanelRequest.ItemID, not the itemID argument.
            ES.Services.ExchangeOnline.CreateDistributionGroup(PanelRequest.ItemID, newGroup);
        }


        public void DeleteDistributionGroup(int itemID, string identity)
        {
            // As in CreateDistributionGroup, the item ID comes from PanelRequest.ItemID.
            ES.Services.ExchangeOnline.DeleteDistributionGroup(PanelRequest.ItemID, identity);
        }

        #endregion

        #region Account Detail


        /// <summary>
        /// Makes the same service call as GetExchangeOnlineMaiboxGeneralData below.
        /// </summary>
        public ExchangeOnlineMailboxGeneral GetMailBoxGeneralData(int itemId, string mailboxName)
        {
            return ES.Services.ExchangeOnline.GetExchangeOnlineMaiboxGeneralData(itemId, mailboxName);
        }

        public ExchangeOnlineMailboxGeneral GetExchangeOnlineMaiboxGeneralData(int itemId, string mailboxName)
        {
            return ES.Services.ExchangeOnline.GetExchangeOnlineMaiboxGeneralData(itemId, mailboxName);
        }

        public ExchangeOnlineMailboxContactInformation GetExchangeOnlineMaiboxContactInformation(int itemId, string mailboxName)
        {
            return ES.Services.ExchangeOnline.GetExchangeOnlineMaiboxContactInformation(itemId, mailboxName);
        }

        public ExchangeOnlineMailboxMailTips GetExchangeOnlineMaiboxMailTip(int itemId, string mailboxName)
        {
            return ES.Services.ExchangeOnline.GetExchangeOnlineMaiboxMailTip(itemId, mailboxName);
        }

        public ExchangeOnlineEmailAddress[] GetMailboxEmailAddress(int itemId, string mailboxName)
        {
            return ES.Services.ExchangeOnline.GetMailboxEmailAddress(itemId, mailboxName);
        }

        public ExchangeOnlineMailboxOrganization GetMailboxOrganization(int itemId, string mailboxName)
        {
            return ES.Services.ExchangeOnline.GetMailboxOrganization(itemId, mailboxName);
        }

        public ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName)
        {
            return ES.Services.ExchangeOnline.GetMailboxUsage(itemId, mailboxName);
        }

        public ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineDistributionGroups(int itemId, string filterColumn, string filterValue, int maximumRows, int startRowIndex, string sortColumn)
        {
            // Returns the paged object itself, with its TotalCount, and does not update
            // _distributionGroups.
            return ES.Services.ExchangeOnline.GetExchangeOnlineDistributionGroups(itemId, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);
        }

        public ExchangeOnlineDistributionGroupTableItem[] GetExchangeAllOnlineDistributionGroups(int itemId)
        {
            // Requests rows 0 to int.MaxValue with no filter or sort to get every group. The cache
            // is left unchanged.
            return ES.Services.ExchangeOnline.GetExchangeOnlineDistributionGroups(itemId, string.Empty, string.Empty, string.Empty, 0, int.MaxValue).Items.ToArray();
        }

        public ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(int itemId, string mailboxName)
        {
            return ES.Services.ExchangeOnline.GetMailboxMemberOf(itemId, mailboxName);
        }

        public ExchangeOnlineMailboxDelegation GetMailboxDelegation(int itemId, string mailboxName)
        {
            return ES.Services.ExchangeOnline.GetMailboxDelegation(itemId, mailboxName);
        }

        public ResultObject CreateExchangeOnlineMailbox(int itemId, string mailboxName, string password, ExchangeOnlineMailboxGeneral generalInfo)
        {
            return ES.Services.ExchangeOnline.CreateExchangeOnlineMailbox(itemId, mailboxName, password, generalInfo);
        }

        public void SaveExchangeOnlineMailboxGeneralData(int itemId, string mailboxName, ExchangeOnlineMailboxGeneral generalInfo)
        {
            ES.Services.ExchangeOnline.SaveExchangeOnlineMailboxGeneralData(itemId, mailboxName, generalInfo);
        }

        public void SaveExchangeOnlineMailboxCustomAttributes(int itemId, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes)
        {
            ES.Services.ExchangeOnline.SaveExchangeOnlineMailboxCustomAttributes(itemId, mailboxName, attributes);
        }

        public void SaveExchangeOnlineMailboxContactInformation(int itemId, string mailboxName, ExchangeOnlineMailboxContactInformation contact)
        {
            ES.Services.ExchangeOnline.SaveExchangeOnlineMailboxContactInformation(itemId, mailboxName, contact);
        }

        public void SaveExchangeOnlineMailboxTip(int itemId, string mailboxName, ExchangeOnlineMailboxMailTips tip)
        {
            ES.Services.ExchangeOnline.SaveExchangeOnlineMailboxTip(itemId, mailboxName, tip);
        }

        public void SaveMailBoxAddresses(int itemId, string mailboxName, ExchangeOnlineEmailAddress[] addresses, int accountId)
        {
            ES.Services.ExchangeOnline.SaveMailBoxAddresses(itemId, mailboxName, addresses, accountId);
        }

        public void SaveMailboxOrganization(int itemId, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization)
        {
            ES.Services.ExchangeOnline.SaveMailboxOrganization(itemId, mailboxName, organization);
        }

        public void SaveMailboxDelegation(int itemId, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation)
        {
            ES.Services.ExchangeOnline.SaveMailboxDelegation(itemId, mailboxName, delegation);
        }

        public void SaveMailboxMemberOf(int itemId, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        {
            ES.Services.ExchangeOnline.SaveMailboxMemberOf(itemId, mailboxName, memberOfList);
        }

        public ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName)
        {
            return ES.Services.ExchangeOnline.GetMailboxFeatures(itemId, mailboxName);
        }

        public void SaveMailboxFeatures(int itemId, string mailboxName, ExchangeOnlineMailoboxFeatures features)
        {
            // The account ID sent along is PanelRequest.AccountID from the current request.
            ES.Services.ExchangeOnline.SaveMailboxFeatures(itemId, mailboxName, features, PanelRequest.AccountID);
        }

        public bool CheckIfDomainIsAccepted(int itemId, string domain)
        {
            return ES.Services.ExchangeOnline.CheckIfDomainIsAccepted(itemId, domain);
        }
        #endregion

        #region Mail Contacts

        public int GetContactsTotalCount()
        {
            return _contacts.TotalCount;
        }


        public ExchangeOnlineContactsTableItem[] GetMailContactsPaged(int itemId, string filterColumn, string filterValue, int maximumRows, int startRowIndex, string sortColumn)
        {
            // Caches the page so that GetContactsTotalCount can return its TotalCount.
            _contacts = ES.Services.ExchangeOnline.GetMailContactsPaged(itemId, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);
            return _contacts.Items.ToArray();
        }

        #endregion

        #region Retention Policies
        /// <summary>
        /// The arguments are not used; the count is from the last GetRetentionPoliciesPaged call.
        /// </summary>
        public int GetRetentionPoliciesCount(int itemId, string filterColumn, string filterValue)
        {
            return _retentionPolicies.TotalCount;
        }

        public ExchangeOnlineRetentionPolicy[] GetRetentionPoliciesPaged(int itemId, string filterColumn, string filterValue, int maximumRows, int startRowIndex, string sortColumn)
        {
            _retentionPolicies = ES.Services.ExchangeOnline.GetRetentionPolicies(itemId, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);
            return _retentionPolicies.Items.ToArray();
        }
        #endregion

        #region JournalingRules

        /// <summary>
        /// The arguments are not used; the count is from the last GetJournalingRulesPaged call.
        /// </summary>
        public int GetJournalingRulesCount(int itemId, string filterColumn, string filterValue)
        {
            return _journalingRules.TotalCount;
        }

        public ExchangeOnlineJournalingRule[] GetJournalingRulesPaged(int itemId, string filterColumn, string filterValue, int maximumRows, int startRowIndex, string sortColumn)
        {
            _journalingRules = ES.Services.ExchangeOnline.GetJournalingRulesPaged(itemId, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);
            return _journalingRules.Items.ToArray();
        }
        #endregion

        #region mboxes

        public string GetMailboxesPageUrl()
        {
            // Builds the mailbox list URL from the request's ItemID, the "eo_mailboxes" control
            // key and the current PanelSecurity.PackageId as SpaceID.
            return _controlBase.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_mailboxes", "SpaceID=" + PanelSecurity.PackageId.ToString());
        }

        /// <summary>
        /// Produces one statistics entry per given mailbox, even when the service has none for it,
        /// sorted by mailbox name.
        /// </summary>
        private List<ExchangeOnlineMailboxStorageUsageDetailedExtended> GetMailboxesUsageStatistics(int itemId, List<ExchangeOnlineMailboxTableItem> mailboxes)
        {
            // A single service call returns statistics for the whole item. Each mailbox is then
            // matched against this list in memory.
            var mboxes = ES.Services.ExchangeOnline.GetExchangeMailboxesStatistics(itemId);
            var storage = new List<ExchangeOnlineMailboxStorageUsageDetailedExtended>();

            foreach (var m in mailboxes)
            {
                // Matches by AccountId with a linear search. If several entries share an
                // AccountId, the first one is used.
                var result = mboxes.FirstOrDefault(x => x.AccountId == m.AccountId);

                // A mailbox with no statistics gets an empty entry carrying only its AccountId and
                // DisplayName, so it still appears in reports.
                if (result == null)
                {
                    result = new ExchangeOnlineMailboxStorageUsageDetailedExtended();
                    result.AccountId = m.AccountId;
                    result.MailboxName = m.DisplayName;
                }

                storage.Add(result);
            }

            return storage.OrderBy(x => x.MailboxName).ToList();
        }

        /// <summary>
        /// Returns 0 when there are no mailboxes and -1 when every mailbox's size is unknown.
        /// Otherwise it returns the sum of the known sizes, each rounded to MB separately. For
        /// example, 3,145,728 bytes and -1 give 3.
        /// </summary>
        public long GetAllMailboxesStorageUsageInMb(int itemId)
        {
            // This call also replaces the _mailboxes cache with the full list.
            var mailboxes = GetAllMailboxes(itemId);

            if (!mailboxes.Any())
            {
                return 0;
            }

            var statistics = GetMailboxesUsageStatistics(itemId, mailboxes.ToList());

            // Statistics has one entry per mailbox, so after the empty check above this is
            // non-empty and the all-unknown test always runs.
            if (statistics.Any())
            {
                if (statistics.All(x => x.TotalSizeInBytes == -1))
                {
                    return -1;
                }
            }

            // Unknown sizes of -1 are left out so they don't reduce the total.
            return statistics.Where(m => m.TotalSizeInBytes != -1)
                .Sum(m => ConvertBytesToMb(m.TotalSizeInBytes));
        }

        /// <summary>
        /// With no mailboxes, it returns a model left at its default values. Otherwise it builds
        /// one row per mailbox plus totals. Rows show an unknown size of -1 as 0, while totals and
        /// the average skip unknown sizes entirely.
        /// </summary>
        public ExchangeOnlineMailboxesStorageUsageBreakdownModel GetAllMailboxesStorageUsageBreakdown(int itemId)
        {
            var mailboxes = GetAllMailboxes(itemId);

            if (!mailboxes.Any())
            {
                return new ExchangeOnlineMailboxesStorageUsageBreakdownModel();
            }

            var statistics = GetMailboxesUsageStatistics(itemId, mailboxes.ToList());

            // Dates use the invariant culture so the text doesn't depend on server locale. The
            // average covers only mailboxes with a known size and is rounded to 2 decimals.
            // DefaultIfEmpty(0) gives 0 instead of the InvalidOperationException that Average
            // throws on an empty sequence. For example, 2 MB, 5 MB and unknown average to 3.5.
            return new ExchangeOnlineMailboxesStorageUsageBreakdownModel
            {
                MailboxesStatistics = statistics.Select(m => new ExchangeOnlineMailboxesStorageUsageBreakdownTableItemModel
                {
                    MailboxName = m.MailboxName,
                    TotalItems = m.ItemsCount,
                    LastLogoffTime = m.LastLogoffTime != null ? m.LastLogoffTime.Value.ToString(CultureInfo.InvariantCulture) : string.Empty,
                    LastLogonTime = m.LastLogonTime != null ? m.LastLogonTime.Value.ToString(CultureInfo.InvariantCulture) : string.Empty,
                    TotalSizeInMb = (m.TotalSizeInBytes == -1) ? 0 : ConvertBytesToMb(m.TotalSizeInBytes),
                    TotalArchivingInMb = (m.ArchiveSizeInBytes == -1) ? 0 : ConvertBytesToMb(m.ArchiveSizeInBytes),
                    TotalLitigationInMb = (m.LitigationSizeInBytes == -1) ? 0 : ConvertBytesToMb(m.LitigationSizeInBytes),
                }).ToList(),

                TotalMailboxes = statistics.Count,
                TotalMailboxesItems = statistics.Sum(m => m.ItemsCount),
                TotalMailboxesSizeInMb = statistics.Where(m => m.TotalSizeInBytes != -1)
                    .Sum(m => ConvertBytesToMb(m.TotalSizeInBytes)),
                TotalMailboxesArchivingSizeInMb = statistics.Where(m => m.ArchiveSizeInBytes != -1)
                    .Sum(m => ConvertBytesToMb(m.ArchiveSizeInBytes)),
                TotalMailboxesLitigationSizeInMb = statistics.Where(m => m.LitigationSizeInBytes != -1)
                    .Sum(m => ConvertBytesToMb(m.LitigationSizeInBytes)),
                TotalMailboxesAverageSizeInMb = Math.Round(statistics.Where(m => m.TotalSizeInBytes != -1)
                    .Select(m => ConvertBytesToMb(m.TotalSizeInBytes)).DefaultIfEmpty(0).Average(), 2)
            };
        }

        /// <summary>
        /// Divides by 1024 twice and rounds with Math.Round's default half-to-even rule. So
        /// 1,572,864 bytes (1.5 MB) becomes 2 and 2,621,440 bytes (2.5 MB) also becomes 2. An input
        /// of -1 rounds to 0, which is why callers test for -1 themselves.
        /// </summary>
        public long ConvertBytesToMb(long totalSizeInBytes)
        {
            return Convert.ToInt64(Math.Round(totalSizeInBytes / 1024.0 / 1024.0));
        }
        #endregion

    }
}
