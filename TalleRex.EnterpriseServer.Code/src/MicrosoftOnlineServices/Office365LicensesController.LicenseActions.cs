/*
 * Applies Office 365 license changes (add, change, remove) to organization accounts and collects
 * one ChangeO365LicenseResultObject per account. The bulk path groups actions by an "old|new"
 * offer key, resolves both offers, passes each group's account ids to a caller-supplied delegate
 * and maps its items to results. The single-account path reads the user's current licenses, then
 * calls an add, change or remove helper that returns false with a filled result when the
 * underlying call fails. Other methods schedule a license-change task, set the thread count before
 * a multithreaded run, read organization licenses and list tenant SKUs with spare units.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class Office365LicensesController : IOffice365LicensesController
    {
        #region Change users plans

        #region Long

        /// <summary>
        /// Groups actions by a composite key so each distinct old/new offer pair reaches the
        /// delegate once. For example, (acct 1, A→B), (acct 2, A→B) and (acct 3, ""→B) give group
        /// "A|B" with accounts [1,2] and group "|B" with [3]. Only the group's first license goes
        /// to the delegate, so its ItemId and composite OfferId stand for the whole group.
        /// </summary>
        private void DoLicenseActions(ChangeLicenseAction[] licenseActions, List<ChangeO365LicenseResultObject> result,
            Func<O365UserLicense, int[], BulkAssignResultItem[]> action, ActionType actionType)
        {
            foreach (var group in licenseActions
                .Select(a =>
                    new O365UserLicense {AccountId = a.AccountId, OfferId = $"{a.OldLicenseOfferId}|{a.NewLicenseOfferId}", ItemId = a.ItemId})
                .GroupBy(l => l.OfferId)
                .ToArray())
            {
                // The indicator is saved here and restored after the delegate runs, so progress
                // advances by exactly the group's account count whatever the delegate does to it
                // meanwhile.
                var curIndicator = _taskManager.IndicatorCurrent;
                var license = group.First();
                // Index 0 holds the old offer id and index 1 the new one, matching how the key was
                // built above.
                var offerIds = group.Key.Split('|');
                // An empty id becomes a blank O365Offer, so the result mapping can index offers[0]
                // and offers[1] even for add or remove, where one side is empty.
                var offers = offerIds
                    .Select(offerId => string.IsNullOrEmpty(offerId)
                        ? new O365Offer()
                        : _microsoftOnlineServicesController.Value.GetO365Offer(offerId, false))
                    .ToArray();
                var accountIds = group.Select(l => l.AccountId).ToArray();

                // The delegate gets the group's template license and every account id in the
                // group, and returns one item per account it reports on.
                var licenseActionResult = action(license, accountIds);

                result.AddRange(GetChangeLicensesActionResult(actionType, licenseActionResult, offers, offerIds, license));

                _taskManager.IndicatorCurrent = curIndicator;
                _taskManager.IndicatorCurrent += group.Count();
            }
        }

        /// <summary>
        /// Maps each bulk result item to a result object. An item counts as successful when its
        /// StatusCode is null or empty. Names are formatted "DisplayName/offerId", e.g. offer "X"
        /// with id "A" gives "X/A"; add leaves LicenseName empty and remove leaves NewLicenseName
        /// empty. LicenseOfferId receives the composite "old|new" key, not a single offer id.
        /// </summary>
        private IEnumerable<ChangeO365LicenseResultObject> GetChangeLicensesActionResult(ActionType actionType,
            BulkAssignResultItem[] licenseActionResult, O365Offer[] offers, string[] offerIds, O365UserLicense license)
        {
            return licenseActionResult.Select(r => new ChangeO365LicenseResultObject
            {
                AccountId = r.AccountId,
                IsSuccess = string.IsNullOrEmpty(r.StatusCode),
                ActionType = actionType switch
                {
                    ActionType.Remove => REMOVE_LICENSE,
                    ActionType.Add => ADD_LICENSE,
                    _ => CHANGE_LICENSE
                },
                DateTime = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime,
                UserPrincipalName = r.UserPrincipalName,
                DisplayName = r.UserName,
                LicenseName = actionType switch
                {
                    ActionType.Remove => $"{offers[0].DisplayName}/{offerIds[0]}",
                    ActionType.Add => "",
                    _ => $"{offers[0].DisplayName}/{offerIds[0]}"
                },
                NewLicenseName = actionType switch
                {
                    ActionType.Remove => "",
                    ActionType.Add => $"{offers[1].DisplayName}/{offerIds[1]}",
                    _ => $"{offers[1].DisplayName}/{offerIds[1]}"
                },
                LicenseOfferId = license.OfferId,
                ErrorCodes = {r.StatusCode}
            });
        }

        #endregion
        #region Short

        /// <summary>
        /// Handles one account. The result starts as successful; any exception marks it failed and
        /// adds the message to ErrorCodes. When a helper returns false, its output result is
        /// returned at once without the DateTime stamp. An ActionType outside the three cases
        /// leaves the result unchanged and successful.
        /// </summary>
        private ChangeO365LicenseResultObject DoLicenseAction(ChangeLicenseAction changeLicenseAction)
        {
            var result = new ChangeO365LicenseResultObject {IsSuccess = true};
            try
            {
                result.AccountId = changeLicenseAction.AccountId;
                // DisplayName stays null when the account lookup returns nothing.
                result.DisplayName = _exchangeServerController.Value
                    .GetAccount(changeLicenseAction.ItemId, changeLicenseAction.AccountId, false)?.DisplayName;

                // Current licenses are fetched once and shared by the change and remove helpers;
                // the add helper does not use them.
                var userLicenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(changeLicenseAction.ItemId, changeLicenseAction.AccountId, false, false);
                ChangeO365LicenseResultObject outputResult;
                switch (changeLicenseAction.ActionType)
                {
                    case ActionType.Remove:
                        if (!DoRemoveLicenseAction(changeLicenseAction, result, userLicenses, out outputResult))
                            return outputResult;
                        break;

                    case ActionType.Change:
                        if (!DoChangeLicenseAction(changeLicenseAction, result, userLicenses, out outputResult))
                            return outputResult;
                        break;

                    case ActionType.Add:
                        if (!DoAddLicenseAction(changeLicenseAction, result, out outputResult))
                            return outputResult;
                        break;
                }

                result.DateTime = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime;
                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.ErrorCodes.Add(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Grants the new offer with five attempts. A failed grant returns false with a result
        /// built from the grant outcome. A failure assigning the Teams plan is recorded as an error
        /// and logged as a warning, but the method still returns true because the license itself
        /// was granted.
        /// </summary>
        private bool DoAddLicenseAction(ChangeLicenseAction changeLicenseAction,
            ChangeO365LicenseResultObject inputResult, out ChangeO365LicenseResultObject outputResult)
        {
            var newOffer = _microsoftOnlineServicesController.Value.GetO365Offer(changeLicenseAction.NewLicenseOfferId, false);
            inputResult.ActionType = "Add license";
            inputResult.NewLicenseName = newOffer.DisplayName;

            var newlicense = new O365UserLicense
            {
                AccountId = changeLicenseAction.AccountId,
                ItemId = changeLicenseAction.ItemId,
                OfferId = changeLicenseAction.NewLicenseOfferId,
            };
            var changeLicenseResult = AddO365LicenseToUser(newlicense, 5, false);

            if (!changeLicenseResult.IsSuccess)
            {
                outputResult = GetChangeO365LicenseResultObject(inputResult, changeLicenseResult);
                return false;
            }

            try
            {
                _teamsController.Value.AssignTeamsOnlineUserPlanIfNeed(newlicense.OfferId, newlicense.ItemId, newlicense.AccountId);
            }
            catch (Exception ex)
            {
                inputResult.AddError(ex.Message, ex);
                _taskManager.WriteWarning(ex.Message);
            }

            outputResult = inputResult;
            return true;
        }

        /// <summary>
        /// Replaces the user's current license whose offer id matches the old offer id
        /// (case-insensitive) with the new offer, using the old license's Id. If no license
        /// matches, nothing is changed and the method returns true with LicenseName unset. As with
        /// add, a Teams plan failure is only recorded and logged.
        /// </summary>
        private bool DoChangeLicenseAction(ChangeLicenseAction changeLicenseAction,
            ChangeO365LicenseResultObject inputResult, List<O365UserLicense> licenses, out ChangeO365LicenseResultObject outputResult)
        {
            var newOffer = _microsoftOnlineServicesController.Value.GetO365Offer(changeLicenseAction.NewLicenseOfferId, false);
            inputResult.ActionType = "Change license";
            inputResult.NewLicenseName = newOffer.DisplayName;

            var newlicense = new O365UserLicense
            {
                AccountId = changeLicenseAction.AccountId,
                ItemId = changeLicenseAction.ItemId,
                OfferId = changeLicenseAction.NewLicenseOfferId,
            };

            var oldLicense = licenses.Find(l => l.OfferId.EqualsCI(changeLicenseAction.OldLicenseOfferId));

            if (oldLicense != null)
            {
                inputResult.LicenseName = oldLicense.Name;
                var changeLicenseResult = ChangeUserO365License(newlicense, oldLicense.Id, 5);

                if (!changeLicenseResult.IsSuccess)
                {
                    outputResult = GetChangeO365LicenseResultObject(inputResult, changeLicenseResult);
                    return false;
                }

                try
                {
                    _teamsController.Value.AssignTeamsOnlineUserPlanIfNeed(newlicense.OfferId, newlicense.ItemId, newlicense.AccountId);
                }
                catch (Exception ex)
                {
                    inputResult.AddError(ex.Message, ex);
                    _taskManager.WriteWarning(ex.Message);
                }
            }
            outputResult = inputResult;
            return true;
        }

        /// <summary>
        /// Deletes the user's license whose offer id matches the old offer id, case-insensitively.
        /// A user without that license counts as a success, so LicenseName stays unset and no
        /// deletion is attempted.
        /// </summary>
        private bool DoRemoveLicenseAction(ChangeLicenseAction changeLicenseAction,
            ChangeO365LicenseResultObject inputResult, List<O365UserLicense> licenses, out ChangeO365LicenseResultObject outputResult)
        {
            inputResult.ActionType = "Remove license";

            var license = licenses.Find((O365UserLicense l) => l.OfferId.EqualsCI(changeLicenseAction.OldLicenseOfferId));
            if (license != null)
            {
                inputResult.LicenseName = license.Name;
                // A failed deletion returns false with a result built from the deletion outcome.
                var result = DeleteUserO365License(changeLicenseAction.ItemId, license.Id, false, false, true);
                if (!result.IsSuccess)
                {
                    outputResult = GetChangeO365LicenseResultObject(inputResult, result);
                    return false;
                }
            }
            outputResult = inputResult;
            return true;
        }

        #endregion

        #endregion

        #region Actions

        /// <summary>
        /// Returns -2201 without scheduling when an active license-processing schedule task already
        /// exists for the item; the ".*" pattern matches any such task. Otherwise it queues a
        /// one-time task whose parameters carry the JSON-serialized action strings, the current
        /// user's email, the item id and the selected user id. It returns whatever the scheduler
        /// returns.
        /// </summary>
        public int RunChangeO365LicensesTask(int itemId, string[] actionsData, UserInfo selectedUser)
        {
            if (CheckExistenceActiveScheduleTaskForProcessLicenses(itemId, ".*"))
                return -2201;

            var organization = _organizationController.Value.GetOrganization(itemId, false);
            const string scheduleName = "Change O365 Licenses";

            var scheduleTaskParameters = new[]
            {
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.String,
                    ParameterId = "ACTIONS_DATA_SERIALIZED",
                    ParameterValue = JsonConvert.SerializeObject(actionsData)
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.String,
                    ParameterId = "INITIATOR_EMAIL",
                    ParameterValue = _userController.Value.GetUserInternally(_securityContext.User.UserId).Email
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Int,
                    ParameterId = "ITEM_ID",
                    ParameterValue = itemId.ToString()
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Int,
                    ParameterId = "SELECTED_USER_ID",
                    ParameterValue = selectedUser.Id.ToString()
                }
            };

            return _schedulerController.Value.CreateOneTimeTask(
                organization.PackageId,
                "SCHEDULE_TASK_CHANGE_O365_LICENSES",
                $"{scheduleName}. Organization '{organization.Name}'",
                scheduleTaskParameters,
                int.MaxValue,
                0);
        }

        /// <summary>
        /// Sets the shared _maxThreadsNumber field before the multithreaded run reads it. A
        /// positive argument wins; otherwise the "MaxThreadsNumber" system setting is used, with 0
        /// when that setting is absent. For example, an argument of 0 with a setting of 8 gives 8
        /// threads.
        /// </summary>
        public List<ChangeO365LicenseResultObject> ChangeO365UsersServicePlans(string[] actionsData,
            int maxThreadsNumber = 0)
        {
            var lockingOperations = new LockingOperations();
            _maxThreadsNumber = maxThreadsNumber > 0 ?
                maxThreadsNumber :
                _systemController.Value.GetSystemSettings("MultithreadingSettings").GetInt("MaxThreadsNumber", 0);

            return RunChangeLicenseActionsMultithreaded(lockingOperations, actionsData, DoChangeServicePlansAction);
        }

        #endregion
        #region Get licenses

        /// <summary>
        /// Loads the organization's stored licenses and enriches each one. Name is replaced with
        /// the offer's display name only when the offer is found. Extra data is then filled using
        /// the account's user principal name and Azure object id, so each license costs one offer
        /// lookup and one user lookup.
        /// </summary>
        public List<O365UserLicense> GetOrganizationO365LicensesWithExtraData(int itemId)
        {
            var orgLicenses = ObjectUtils.CreateListFromDataReader<O365UserLicense>(_dataProvider.GetO365OrganizationLicenses(itemId));

            foreach (var license in orgLicenses)
            {
                var offer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId, false);

                if (offer != null)
                    license.Name = offer.DisplayName;

                var orgUser = _organizationController.Value.GetUserGeneralSettings(itemId, license.AccountId);
                _microsoftOnlineServicesController.Value.FillLicensesWithExtraData(itemId, orgUser.UserPrincipalName, orgUser.AzureObjectId, license);
            }

            return orgLicenses;
        }

        /// <summary>
        /// Lists offers for SKUs in the tenant that still have unassigned units not covered by
        /// known subscriptions. For each SKU with ActiveUnits above ConsumedUnits, it sums
        /// QuantityOrigin over subscriptions whose offer shares that SKU. If the sum is below
        /// ActiveUnits and a matching offer exists, the first matching offer is added with its id
        /// cut to its first two '/' segments. For example, 10 active, 7 consumed and subscriptions
        /// totalling 6 gives 6 &lt; 10, so offer "a/b/c" is added as "a/b".
        /// </summary>
        public O365OffersAndSubscriptions GetExternalLicensesOffersForTenant(int itemId)
        {
            var offers = new List<O365Offer>();
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
            var accountLicenses = service.GetAllAssignedLicenses(settings);

            var existOffers = _microsoftOnlineServicesController.Value.GetO365Offers();

            // External tenants skip the subscription query. Their sum is therefore always 0, and
            // every SKU with spare units and a matching offer is listed.
            var subscriptions = settings.IsExternalTenantBool
                ? new List<MosSubscription>()
                : service.GetMosSubscriptionsSimplify(settings, false).ToList();

            var notAssignedLicenses = accountLicenses.Where(l => l.ActiveUnits > l.ConsumedUnits);

            foreach (var license in notAssignedLicenses)
            {
                var subscriptionQuantity = 0;
                // The SKU GUID is formatted as the hyphenated "D" form for a case-insensitive
                // comparison with the offer's ProductSkuId.
                var availableOffers = existOffers.Where(o => o.ProductSkuId.EqualsCI(license.SkuId.ToString("D", CultureInfo.InvariantCulture))).ToArray();

                foreach (var offer in availableOffers)
                {
                    var existLicense = subscriptions.Find(s => s.OfferId.EqualsCI(offer.OfferId));
                    if (existLicense != null)
                        subscriptionQuantity += existLicense.QuantityOrigin;
                }

                if (subscriptionQuantity < license.ActiveUnits && availableOffers.Any())
                {
                    var offer = availableOffers[0];
                    offers.Add(new O365Offer(string.Join("/", offer.OfferId.Split('/').Take(2)))
                        {
                            DisplayName = offer.DisplayName,
                        });
                }
            }

            return new O365OffersAndSubscriptions
            {
                Offers = offers.ToArray(),
                Subscriptions = subscriptions.ToArray()
            };
        }

        #endregion

        #region Add Licenses

        /// <summary>
        /// Defaults to three attempts.
        /// </summary>
        public ResultObject AddO365LicenseToUser(O365UserLicense license, bool isUserNew = false)
        {
            return AddO365LicenseToUser(license, 3, isUserNew);
        }

        /// <summary>
        /// Forwards to the overload that takes an audit scope, passing no scope.
        /// </summary>
        public ResultObject AddO365LicenseToUser(O365UserLicense license, int attemptsNumber, bool isUserNew = false)
        {
            return AddO365LicenseToUser(license, attemptsNumber, isUserNew, (LicenseAuditScope)null);
        }

        #endregion
    }
}
