/*
 * Looks up Office 365 admin roles for organization accounts, stores them, reports Office 365 offer
 * quotas, and mails a notification when a global admin is assigned. Each role lookup gets a
 * Microsoft Online Services proxy for the organization's package and its O365 settings, then asks
 * that proxy for the roles of one or more accounts. The sync methods write those roles back
 * through the data provider. The quota methods keep package quotas whose names carry the "Mos.O."
 * prefix and match them against licenses counted per offer or against offers stored in the
 * database. The multi-account role methods and the sync methods run inside task-manager tasks, but
 * they differ on failure: some rethrow, some return an empty list, and some record the error in a
 * result object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.SharePoint;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.Common;
using OrganizationStatisticsSelectively = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatisticsSelectively;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        #region Notifications
        /// <summary>
        /// Mails the package owner, not the assigned account, using the owner's
        /// "AssignGlobalAdminNotificationLetter" template. If that template is disabled, the method
        /// logs a note and sends nothing. Any failure is logged to the task and rethrown.
        /// </summary>
        private void SendAssignGlobalAdminNotification(int itemId, OrganizationUser account, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SendAssignGlobalAdminNotification"))
            {
                try
                {
                    var organization = _organizationController.Value.GetOrganization(itemId, false);
                    var owner = _packageController.Value.GetPackageOwner(organization.PackageId);
                    // The effective caller, not the assigned account, supplies the "assigned by"
                    // text built below.
                    var user = _userController.Value.GetUser(_securityContext.User.EffectiveUserId);

                    var template = _userController.Value.GetMailTemplate(owner.UserId, "AssignGlobalAdminNotificationLetter");

                    if (!template.Enable)
                    {
                        _taskManager.Write("Mail template is not enabled. Notification was not sent.");

                        return;
                    };

                    var from = template.From;
                    var cc = template.CC;
                    var subject = template.Subject;
                    var priority = template.Priority;
                    // The owner's HtmlMail flag chooses the body here and is passed again to
                    // SendMessage, so the body format and the send format match.
                    var body = owner.HtmlMail ? template.HtmlBody : template.TextBody;

                    // The account may be null; the display name is then null rather than an
                    // exception.
                    var variables = new AssignGlobalAdminNotificationLetter
                    {
                        UserDisplayName = account?.DisplayName,
                        AssignedByUserDisplayName = $"{user.Username} ({user.FirstName} {user.LastName})",
                        StartDateTime = startDateTime,
                        EndDateTime = endDateTime
                    }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                    variables.AddProviderTitle(owner.Id);
                    variables.AddLogoUrl(owner.Id);

                    // Subject and body are evaluated only after the provider title and logo are
                    // added, so placeholders for those values resolve.
                    subject = _packageController.Value.EvaluateTemplate(subject, variables);
                    body = _packageController.Value.EvaluateTemplate(body, variables);

                    var to = owner.Email;
                    _taskManager.WriteParameter("to", to);
                    _taskManager.WriteParameter("subject", subject);
                    _mailHelper.Value.SendMessage(
                        from,
                        to,
                        cc,
                        subject,
                        body,
                        _userController.Value.GetUserGlobalMailCSSSettings(owner.UserId),
                        priority,
                        owner.HtmlMail);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    // The exception is rethrown after logging, so the caller sees the failure as
                    // well as the task log.
                    throw;
                }
            }
        }

        #endregion

        /// <summary>
        /// Loads the account by id and passes its UPN and Azure object id to the overload below. A
        /// task is opened only inside the catch, so success leaves no task entry and failures are
        /// logged under GET_USER_O365_ROLES and then rethrown.
        /// </summary>
        public O365UserRoles GetUserO365Roles(int itemId, int accountId)
        {
            try
            {
                var account = _organizationController.Value.GetAccount(itemId, accountId, false);
                return GetUserO365Roles(itemId, account.UserPrincipalName, account.AzureObjectId);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_USER_O365_ROLES"))
                {
                    // The value returned by WriteError is what gets thrown.
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public O365UserRoles GetUserO365Roles(int itemId, string userPrincipalName, string azureObjectId)
        {
            // Returns the proxy and fills the organization's O365 settings through the out
            // parameter.
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);

            // Missing settings, no tenant id or an empty UPN all give O365UserRoles.None without
            // calling the service. The proxy has already been fetched at this point.
            if ((o365Settings == null) || (!o365Settings.TenantId.HasValue) || string.IsNullOrEmpty(userPrincipalName))
            {
                return O365UserRoles.None;
            }

            return mos.GetO365UserRoles(o365Settings, userPrincipalName, azureObjectId);
        }

        /// <summary>
        /// Returns pairs of account id and roles, in the order the proxy reports them. Errors are
        /// logged and rethrown.
        /// </summary>
        public List<Tuple<int, O365UserRoles>> GetUsersO365Roles(int itemId, int[] accountIds)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_USERS_O365_ROLES"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        // Thrown inside the try, so it is logged by the catch below and then
                        // rethrown like any other failure.
                        throw new NullReferenceException("Organization not found");
                    }

                    OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    // The service id comes from the organization's package, so organizations in
                    // the same package share one service.
                    MicrosoftOnlineServicesProxy mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);
                    var accounts = new List<ExchangeAccount>();
                    
                    // Makes one GetAccount call per id. Duplicate ids are loaded and sent twice.
                    foreach (var accountId in accountIds)
                    {
                        var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                        accounts.Add(account);
                    }

                    return mos.GetO365UsersRoles(o365Settings, accounts.ToArray())
                        .Select(r => new Tuple<int, O365UserRoles>(r.AccountId, r.AzureRole)).ToList();
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Works like GetUsersO365Roles but also returns the UserNotFoundInAzure flag, and it never
        /// throws. Any failure is logged and an empty list is returned.
        /// </summary>
        public List<Tuple<int, O365UserRoles, bool>> GetUsersO365RolesWithNotFound(int itemId, int[] accountIds, bool suppressErrorLog = false)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_USERS_O365_ROLES_WITH_NOT_FOUND"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        throw new NullReferenceException("Organization not found");
                    }

                    OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    MicrosoftOnlineServicesProxy mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);
                    var accounts = new List<ExchangeAccount>();

                    foreach (var accountId in accountIds)
                    {
                        var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                        accounts.Add(account);
                    }

                    return mos.GetO365UsersRoles(o365Settings, accounts.ToArray())
                        .Select(r => new Tuple<int, O365UserRoles, bool>(r.AccountId, r.AzureRole, r.UserNotFoundInAzure)).ToList();
                }
                catch (Exception ex)
                {
                    // suppressErrorLog turns the error entry into a warning that carries the full
                    // exception text.
                    if (!suppressErrorLog)
                    {
                        _taskManager.WriteError(ex, "Error on GetUsersO365RolesWithNotFound");
                    }
                    else
                    {
                        _taskManager.WriteWarning($"Warning: GetUsersO365RolesWithNotFound. Details: {ex}");
                    }
                }

                // Reached only after an exception, because a successful lookup returns inside the
                // try. An empty list therefore means either a failure or no accounts.
                return new List<Tuple<int, O365UserRoles, bool>>();
            }
        }

        /// <summary>
        /// Overload for callers that have already loaded their accounts, which skips the per-id
        /// lookup. Failures are always logged as errors, and an empty list is returned.
        /// </summary>
        public List<Tuple<int, O365UserRoles, bool>> GetUsersO365RolesWithNotFound(int itemId, ExchangeAccount[] accounts)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_USERS_O365_ROLES_WITH_NOT_FOUND_2"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        throw new NullReferenceException("Organization not found");
                    }

                    OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    MicrosoftOnlineServicesProxy mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);

                    return mos.GetO365UsersRoles(o365Settings, accounts.ToArray())
                        .Select(r => new Tuple<int, O365UserRoles, bool>(r.AccountId, r.AzureRole, r.UserNotFoundInAzure)).ToList();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }

                return new List<Tuple<int, O365UserRoles, bool>>();
            }
        }
        
        /// <summary>
        /// Reads the account's current roles from the service and stores them. Failures are logged
        /// and recorded on the result rather than thrown.
        /// </summary>
        public O365UserRolesResult SyncUserO365Roles(int itemId, int accountId)
        {
            var result = new O365UserRolesResult
            {
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNC_USER_O365_ROLES")) 
            {
                try
                {
                    // When the organization has no tenant, this returns None, and None is then
                    // stored as the account's roles.
                    O365UserRoles roles = GetUserO365Roles(itemId, accountId);
                    _dataProvider.SetO365UserRoles(accountId, itemId, roles);
                    // return value
                    result.Value = roles;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USER_O365_ROLES", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Reads the roles for all accounts in one call, then stores them one account at a time.
        /// Cancellation is rethrown; other errors are logged with the item id and swallowed, and
        /// nothing is returned to the caller.
        /// </summary>
        public void SyncUsersO365Roles(int itemId, int[] accountIds)
        {
            var result = new O365UserRolesResult
            {
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNC_USERS_O365_ROLES"))
            {
                try
                {
                    List<Tuple<int, O365UserRoles>> rolesForAccounts = GetUsersO365Roles(itemId, accountIds);
                    foreach (Tuple<int, O365UserRoles> rolesForAccount in rolesForAccounts)
                    {
                        // Checked before each write so a cancelled task can stop between accounts.
                        // Roles already written stay stored.
                        _taskManager.InterruptionPoint();
                        _dataProvider.SetO365UserRoles(rolesForAccount.Item1, itemId, rolesForAccount.Item2);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation passes to the caller instead of reaching the general handler
                    // below.
                    throw;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USERS_O365_ROLES", ex);
                    _taskManager.WriteError(ex, $"itemId {itemId}", "");
                }
            }
        }

        /// <summary>
        /// Keeps "Mos.O." quotas whose allocated value is positive or -1, and sets each one's
        /// current-organization usage to the number of licenses for its offer. For example, quota
        /// "Mos.O.ABC" with three licenses of offer "ABC" gets a usage of 3.
        /// </summary>
        public List<QuotaValueInfo> GetO365OffersQuotas(PackageContext cntx, int orgItemId)
        {
            List<QuotaValueInfo> o365Quotas = Array.FindAll(cntx.QuotasArray, x => x.QuotaName.Contains("Mos.O."))
                .Where(x => x.QuotaAllocatedValue > 0 || x.QuotaAllocatedValue == -1)
                .ToList();

            // Groups licenses by item and offer, so each pair gives one count.
            var o365SkuQty = GetOrganizationO365Licenses(orgItemId)
                .GroupBy(l => new { l.ItemId, l.OfferId })
                .Select(g => new { g.Key.ItemId, g.Key.OfferId, LicensesCount = g.Count() })
                .ToList();

            foreach (var quota in o365Quotas)
            {
                // Reset first, so quotas with no matching licenses report zero instead of a
                // leftover value.
                quota.QuotaUsedValueCurrentOrganization = 0;

                // Matches by suffix, ignoring case, and takes the first group found. Licenses for
                // the same offer under different items form separate groups, and only one group's
                // count is used.
                var skuQty = o365SkuQty.FirstOrDefault(l => quota.QuotaName.EndsWith(l.OfferId, StringComparison.InvariantCultureIgnoreCase));

                if (skuQty != null)
                    quota.QuotaUsedValueCurrentOrganization = skuQty.LicensesCount;
            }

            return o365Quotas;
        }

        /// <summary>
        /// Loads the organization's statistics selectively and looks up the offer's quota among its
        /// O365 offers.
        /// </summary>
        public QuotaValueInfo GetOfferQuota(int itemId, string offerId)
        {
            var stats = _organizationController.Value.OrganizationStatisticsSelectively(itemId, false, true, false);
            return GetOfferQuota(stats, offerId);
        }

        /// <summary>
        /// Returns the quota named exactly "Mos.O." plus the offer id, ignoring case, or null when
        /// none exists.
        /// </summary>
        public QuotaValueInfo GetOfferQuota(OrganizationStatisticsSelectively stats, string offerId)
        {
            var o365Quota =
                stats.O365Offers.FirstOrDefault(
                    x => x.QuotaName.Equals($"Mos.O.{offerId}", StringComparison.InvariantCultureIgnoreCase));
            return o365Quota;
        }

        /// <summary>
        /// Unlike GetO365OffersQuotas, this keeps only quotas with a positive allocation, so quotas
        /// allocated -1 are excluded. It then returns only those whose offer has the software unit
        /// type.
        /// </summary>
        public QuotaValueInfo[] GetPackageSoftwareQuotas(int packageId)
        {
            var o365Quotas = Array.FindAll(_packageController.Value.GetPackageContext(packageId, false).QuotasArray,
                    x => x.QuotaName.Contains("Mos.O."))
                .Where(x => x.QuotaAllocatedValue > 0)
                .ToArray();

            // The offer names are loaded into a list before the context is disposed. The final
            // filter runs in memory and compares names exactly, so case matters.
            using (var db = _dbContextFactory.Create())
            {
                var softwareQuotaNames = db.O365Offers
                    .Where(o => o.UnitType == SoftwareProductType)
                    .Select(o => string.Format("{0}{1}", "Mos.O.", o.OfferId))
                    .ToList();

                return o365Quotas
                    .Where(q => softwareQuotaNames.Contains(q.QuotaName))
                    .ToArray();
            }
        }

        /// <summary>
        /// Checks that the add-on exists and that the caller can access its package before reading
        /// anything else. Both a missing add-on and denied access throw the same
        /// UnauthorizedAccessException. No allocation filter is applied here.
        /// </summary>
        public QuotaValueInfo[] GetPackageAddonSoftwareQuotas(int packageAddonId)
        {
            using (var db = _dbContextFactory.Create())
            {
                var packageAddon = db.PackageAddons.Find(packageAddonId);

                if (packageAddon == null || !_securityContext.HasAccessToPackage(packageAddon.PackageId))
                {
                    throw new UnauthorizedAccessException("Access to the add-on is denied.");
                }

                // Include loads each quota's Quota entity with it, because the filter below reads
                // Quota.QuotaName after the query has run.
                var quotas = db.HostingPlanQuotas
                    .Where(q => q.PlanID == packageAddon.PlanId)
                    .Include(q => q.Quota)
                    .ToArray();

                var softwareQuotaNames = db.O365Offers
                    .Where(o => o.UnitType == SoftwareProductType)
                    .Select(o => string.Format("{0}{1}", "Mos.O.", o.OfferId))
                    .ToList();

                // Builds the quota info from the plan values, setting only the name, the allocated
                // value and the id.
                return quotas
                    .Where(q => softwareQuotaNames.Contains(q.Quota.QuotaName))
                    .Select(q => new QuotaValueInfo
                    {
                        QuotaName = q.Quota.QuotaName,
                        QuotaAllocatedValue = q.QuotaValue,
                        QuotaId = q.QuotaID
                    })
                    .ToArray();
            }
        }

        /// <summary>
        /// Does nothing when the offer is null. Prices are appended to the existing list and only
        /// when requested, while resource groups are always replaced.
        /// </summary>
        private void FillOfferWithExtraData(O365Offer offer, bool withPrices = false)
        {
            if (offer == null)
                return;

            if (withPrices)
            {
                offer.Prices.AddRange(GetO365OfferPrices(offer.OfferId));
            }

            offer.ResourceGroups = GetO365OfferResourceGroups(offer.OfferId);
        }

        /// <summary>
        /// Fills each license through the single-license overload, with the same item, UPN and
        /// object id for every license.
        /// </summary>
        public void FillLicensesWithExtraData(int itemId, string upn, string objectId, IEnumerable<O365UserLicense> licenses)
        {
            foreach (var license in licenses)
            {
                FillLicensesWithExtraData(itemId, upn, objectId, license);
            }
        }
    }
}
