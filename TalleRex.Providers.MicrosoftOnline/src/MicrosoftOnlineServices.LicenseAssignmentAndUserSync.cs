/*
 * Assigns, swaps and removes Office 365 licenses for organization users and pushes on-premises AD
 * user attributes to Azure AD, using a Graph API client built from each organization's O365
 * settings. Most public methods follow one pattern: log the start, build the Graph client, look
 * the user up in AD through AdController when AD data is needed, make one Graph call, then log any
 * failure and rethrow it through Throw, logging the end in finally. License writes through Graph
 * run AssignLicenseAsync on the thread pool and wait for it synchronously. License removal instead
 * runs Msol PowerShell cmdlets in a runspace that is opened and closed within the call.
 * GetExceptionMessage flattens nested and aggregate exceptions into one string, which serves both
 * as the per-user status in bulk assignment and as the message Throw rethrows.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using TalleRex.Core;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.o365.Api.Interfaces;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : ExchangeOnline,
        IMicrosoftOnlineServices,
        ISharePointOnlineService,
        TalleRex.Providers.ExchangeOnlineServices.IExchangeOnlineServer,
        IAzureService,
        ISkypeOnlineService,
        IAzureInformationProtectionService
    {
        /// <summary>
        /// Resolves the SKU once for the whole batch, then handles each user independently: sync AD
        /// attributes, find the Azure user, add the license. A failure for one user does not stop
        /// the loop. It becomes that user's item with the flattened exception text as StatusCode,
        /// so the result holds one item per input user, in input order, including duplicates.
        /// </summary>
        protected virtual BulkAssignResult AssignLicenseToUsersInternal(List<OrganizationUser> users, OrganizationO365Settings settings,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            var graphClient = GetGraphApiClient(settings);
            // A missing SKU throws here, before the loop, so the whole call fails and no per-user
            // items are produced.
            var sku = GetSubscribedSkuByOfferToAssignLicense(settings, offer);

            var result = new BulkAssignResult
            {
                SkuId = sku.SkuId.Value,
            };

            var licenseToAdd = new AssignedLicense
            {
                SkuId = sku.SkuId
            };
            // The add and remove arrays are shared by every user in the batch. The empty removal
            // list means this call only ever adds the one SKU.
            var licensesToAdd = new[] { licenseToAdd };
            var licensesToRemove = new Guid[] { };

            foreach (var u in users)
            {
                try
                {
                    // AD attributes are pushed before the Azure user is fetched. A failure in the
                    // AD lookup or in the sync marks the user as failed without any license call.
                    SyncAdUserToAssignLicense(graphClient, u.UserPrincipalName);
                    var azureUser = GetUserToAssignLicense(graphClient, u.UserPrincipalName, u.AzureObjectId);
                    // Waiting on the task surfaces a failure as an AggregateException, which
                    // GetExceptionMessage unwraps into the inner messages.
                    var task = Task.Run(async () => await azureUser.AssignLicenseAsync(licensesToAdd, licensesToRemove));
                    task.Wait();

                    // An empty StatusCode marks success. Failed items carry the message text
                    // instead.
                    result.Items.Add(new BulkAssignResultItem
                    {
                        UserPrincipalName = u.UserPrincipalName,
                        StatusCode = string.Empty
                    });
                }
                catch (Exception ex)
                {
                    result.Items.Add(new BulkAssignResultItem
                    {
                        UserPrincipalName = u.UserPrincipalName,
                        StatusCode = GetExceptionMessage(ex)
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Always throws. The Exception return type only lets callers write "throw Throw(ex)" so
        /// the compiler sees the catch block end. An AggregateException, or any exception with an
        /// inner one, is replaced by a plain Exception carrying the flattened message, so its
        /// original type is lost. Any other exception is rethrown as the same object, keeping its
        /// type; for example, ObjectNotFoundException from RemoveLicenseFromUser reaches the caller
        /// unchanged.
        /// </summary>
        protected Exception Throw(Exception ex)
        {
            if (ex is AggregateException || ex?.InnerException != null)
            {
                throw new Exception(GetExceptionMessage(ex));
            }
            throw ex;
        }

        /// <summary>
        /// Builds one text from an exception chain by recursion. Each level appends " ---&gt; " and
        /// then its inner message. An aggregate appends every inner exception's flattened text,
        /// each followed by CRLF. Example: aggregate "A" holding X (with inner Y) and Z gives "A
        /// ---&gt; X ---&gt; Y\r\nZ\r\n". The recursion stops at an exception that has no inner
        /// exception.
        /// </summary>
        protected string GetExceptionMessage(Exception ex)
        {
            if (ex is AggregateException)
            {
                var aggregateException = (ex as AggregateException);
                var message = ex.Message + " ---> ";
                foreach (var innerException in aggregateException.InnerExceptions)
                {
                    message += GetExceptionMessage(innerException) + "\r\n";
                }
                return message;
            }

            return ex.InnerException == null
                ? ex.Message
                : ex.Message + " ---> " + GetExceptionMessage(ex.InnerException);
        }

        /// <summary>
        /// Wraps GetSubscribedSkuByOffer so license assignment never sees a null SKU. The offer is
        /// logged before the null check, so the log names the offer even when the lookup fails.
        /// </summary>
        private ISubscribedSku GetSubscribedSkuByOfferToAssignLicense(OrganizationO365Settings settings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            var sku = GetSubscribedSkuByOffer(settings, offer);

            Log.WriteWarning($"Name: {offer.DisplayName}\r\nOfferId: {offer.OfferId}\r\nOfferUrl: {offer.OfferUrl}");
            if (sku == null)
            {
                throw new Exception("Sku not found");
            }
            Log.WriteWarning($"SkuID: {sku.SkuId.Value}");

            return sku;
        }

        /// <summary>
        /// Reads the AD account by UPN through AdController and hands it to the Graph client's
        /// SyncAttributes. This keeps the Azure user's attributes current before a license is
        /// assigned to it.
        /// </summary>
        private void SyncAdUserToAssignLicense(IGraphApiClient graphClient, string upn)
        {
            var user =
                AdController.Execute<UserPrincipal>(adManager => adManager.GetUser(upn));
            graphClient.SyncAttributes(user);
        }

        /// <summary>
        /// Prefers the Azure object id when one is given. A null or empty id falls back to looking
        /// the user up by UPN. A lookup that finds nothing throws, which the bulk loop records as
        /// that user's failure.
        /// </summary>
        private IUser GetUserToAssignLicense(IGraphApiClient graphClient, string upn, string objectId = null)
        {
            var azureUser = string.IsNullOrEmpty(objectId) ? graphClient.GetUser(upn) : graphClient.GetUserByObjectId(objectId, upn);

            Log.WriteWarning($"User principal name: {upn}");
            if (azureUser == null)
            {
                throw new Exception("User not found");
            }

            return azureUser;
        }

        /// <summary>
        /// Maps each Azure AD user to its AD counterpart through the Graph client. Users with no
        /// match are dropped, so the result can be shorter than the input, and positions no longer
        /// line up with it. An empty input gives an empty array. Errors are logged and rethrown
        /// with "throw;", which keeps the original exception, unlike the methods that use Throw.
        /// </summary>
        public OrganizationUser[] GetADUsersFromAADUsers(OrganizationO365Settings settings, OrganizationUser[] users)
        {
            try
            {
                var apiClient = GetGraphApiClient(settings);

                var adUsers = new List<OrganizationUser>();

                foreach (var user in users)
                {
                    var adUser = apiClient.GetADUserFromAADUser(user.UserPrincipalName, user.AzureObjectId);

                    if (adUser != null)
                        adUsers.Add(adUser);
                }

                // Reassigning the parameter makes the return below give the filtered AD users
                // rather than the input.
                users = adUsers.ToArray();
            }
            catch (Exception ex)
            {
                Log.WriteError("GetADUserFromAADUser", ex);
                throw;
            }

            return users;
        }

        /// <summary>
        /// Requires the AD account to exist, then passes it to UpdateAttributesToNotEmpty together
        /// with the Azure object id, the manager's UPN and object id, and the syncImmutableId flag.
        /// </summary>
        public void SyncUserAttributes(string userPrincipalName, string azureObjectId,
            string managerPrincipalName, string managerAzureObjectId,
            OrganizationO365Settings settings, bool syncImmutableId)
        {
            Log.WriteStart("SyncUserAttributes");

            try
            {
                var graphClient = GetGraphApiClient(settings);
                var user = AdController.Execute<UserPrincipal>(adManager => adManager.GetUser(userPrincipalName));

                if (user == null)
                    throw new Exception($@"User could not be find in AD by UPN '{userPrincipalName}'");

                graphClient.UpdateAttributesToNotEmpty(user, azureObjectId, managerPrincipalName, managerAzureObjectId, syncImmutableId);
            }
            catch (Exception ex)
            {
                Log.WriteError("SyncUserAttributes", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("SyncUserAttributes");
            }
        }

        /// <summary>
        /// Logs under the same "SyncUserAttributes" label as the method above. It passes both the
        /// AD account and the organization user record to UpdateAttributes.
        /// </summary>
        public void SyncUserAttributesFromOrgUser(OrganizationUser orgUser, OrganizationUser adUser, string userPrincipalName, string azureObjectId,
            string managerPrincipalName, string managerAzureObjectId,
            OrganizationO365Settings settings, bool syncImmutableId)
        {
            Log.WriteStart("SyncUserAttributes");

            try
            {
                var graphClient = GetGraphApiClient(settings);
                // The AD account (whose GUID gives the immutable id) is the one adUser names, when given.
                var user = AdController.Execute<UserPrincipal>(adManager => adManager.GetUser(adUser?.UserPrincipalName ?? userPrincipalName));

                graphClient.UpdateAttributes(user, orgUser, azureObjectId, managerPrincipalName, managerAzureObjectId, syncImmutableId);
            }
            catch (Exception ex)
            {
                Log.WriteError("SyncUserAttributes", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("SyncUserAttributes");
            }
        }

        /// <summary>
        /// Has no start or end logging. Only failures are logged, under the
        /// "SyncUserEmptyAttributes" label.
        /// </summary>
        public void SyncUserEmptyAttributesFromOrgUser(OrganizationUser orgUser, string userPrincipalName, string azureObjectId, OrganizationO365Settings settings)
        {
            try
            {
                var graphClient = GetGraphApiClient(settings);
                var user = AdController.Execute<UserPrincipal>(adManager => adManager.GetUser(userPrincipalName));

                graphClient.UpdateEmptyAttributes(user, orgUser, azureObjectId);
            }
            catch (Exception ex)
            {
                Log.WriteError("SyncUserEmptyAttributes", ex);
                throw Throw(ex);
            }
        }

        /// <summary>
        /// A Graph-only update with no AD lookup. The user is identified by UPN and object id, and
        /// the phone value is passed through as given.
        /// </summary>
        public void SyncUserMobilePhone(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId,
            string mobilePhone)
        {
            Log.WriteStart($"SyncUserMobilePhone");

            try
            {
                var graphClient = GetGraphApiClient(settings);
                graphClient.UpdateMobilePhone(userPrincipalName, azureObjectId, mobilePhone);
            }
            catch (Exception ex)
            {
                Log.WriteError("SyncUserMobilePhone", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd($"SyncUserMobilePhone");
            }
        }

        /// <summary>
        /// A Graph-only update of the office value, identified the same way as the mobile phone
        /// sync. It is logged under the "SyncOffice" label.
        /// </summary>
        public void SyncUserOffice(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, string office)
        {
            Log.WriteStart("SyncOffice");

            try
            {
                var graphClient = GetGraphApiClient(settings);
                graphClient.UpdateOffice(userPrincipalName, azureObjectId, office);
            }
            catch (Exception ex)
            {
                Log.WriteError("SyncOffice", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("SyncOffice");
            }
        }

        /// <summary>
        /// Requires the AD account to exist and returns whatever text the Graph client produces.
        /// The checkOnly flag is passed through unchanged.
        /// </summary>
        public string SyncUserAttributesRemoteEmptyOnly(string userPrincipalName, string azureObjectId,
            OrganizationO365Settings settings, bool checkOnly)
        {
            Log.WriteStart("SyncUserAttributesEmptyOnly");

            try
            {
                var graphClient = GetGraphApiClient(settings);

                var user = AdController.Execute<UserPrincipal>(adManager => adManager.GetUser(userPrincipalName));
                if (user == null)
                    throw new Exception($@"User could not be found in AD by UPN '{userPrincipalName}'");

                return graphClient.UpdateAttributesRemoteEmptyOnly(user, azureObjectId, checkOnly);
            }
            catch (Exception ex)
            {
                Log.WriteError("SyncUserAttributesEmptyOnly", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("SyncUserAttributesEmptyOnly");
            }
        }

        /// <summary>
        /// Takes one of two sources. When adUser is supplied, its location fields are sent directly
        /// and AD is not read. Otherwise the AD account is fetched through
        /// CheckAndWaitADAttributeCountry and given to the Graph client as a whole. In the second
        /// path a missing AD account throws before any Graph client is built.
        /// </summary>
        public string SetAadUserLocationAttributes(string userPrincipalName, string azureObjectId,
            OrganizationO365Settings settings, OrganizationUser adUser)
        {
            Log.WriteStart("SetAadUserLocationAttributes");

            try
            {
                // The location the enterprise server holds for the AD user, when it sends it.
                if (adUser != null)
                {
                    // Keys are AD attribute names mapped from the user record: c from Country,
                    // postalCode from Zip, st from State, l from City and streetAddress from
                    // Address. The lookup lambda below indexes this dictionary, so a request for
                    // any other attribute name throws KeyNotFoundException.
                    var location = new Dictionary<string, string> { { "c", adUser.Country }, { "postalCode", adUser.Zip }, { "st", adUser.State }, { "l", adUser.City }, { "streetAddress", adUser.Address } };
                    return GetGraphApiClient(settings).SetAadUserLocationAttributes(userPrincipalName, attribute => location[attribute], azureObjectId);
                }

                var user = CheckAndWaitADAttributeCountry(userPrincipalName);
                if (user == null)
                    throw new Exception($@"User could not be found in AD by UPN '{userPrincipalName}'");

                var graphClient = GetGraphApiClient(settings);
                return graphClient.SetAadUserLocationAttributes(user, azureObjectId);
            }
            catch (Exception ex)
            {
                Log.WriteError("SetAadUserLocationAttributes", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("SetAadUserLocationAttributes");
            }
        }

        /// <summary>
        /// Runs Get-MsolAccountSku under the partner credentials without a TenantId and writes
        /// every returned SKU's AccountSkuId, ActiveUnits, WarningUnits and ConsumedUnits into one
        /// warning entry. Any error output from the command becomes an exception whose text joins
        /// the errors with ";". The runspace is closed in finally, whether the call succeeds or
        /// fails.
        /// </summary>
        private void MsolAccountSkuWriteLog()
        {
            Runspace runSpace = null;

            try
            {
                Log.WriteWarning($"Get-MsolAccountSku start");
                runSpace = _runspaceHelper.OpenRunspace();

                _runspaceHelper.ConnectToMsol(runSpace, PartnerUserName, PartnerPassword,
                    out var _, TalleRexApplicationClientId, TalleRexApplicationClientSecret,
                    ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                var getAccountSkuCommand = new Command("Get-MsolAccountSku");
                var getAccountSkuResults = _runspaceHelper.ExecuteShellCommand(runSpace, getAccountSkuCommand, false, out var getAccountSkuResultsErrors);

                // Errors are checked before the results are read, so nothing is logged for a
                // command that reported an error.
                if (getAccountSkuResultsErrors.Any())
                    throw new Exception(string.Join(";", getAccountSkuResultsErrors));

                var message = new System.Text.StringBuilder();
                foreach (var s in getAccountSkuResults)
                {
                    message.AppendLine($"AccountSkuId: {_runspaceHelper.GetPSObjectProperty(s, "AccountSkuId")}, ActiveUnits: {_runspaceHelper.GetPSObjectProperty(s, "ActiveUnits")}, WarningUnits: {_runspaceHelper.GetPSObjectProperty(s, "WarningUnits")}, ConsumedUnits: {_runspaceHelper.GetPSObjectProperty(s, "ConsumedUnits")}");
                }

                Log.WriteWarning(message.ToString());

                Log.WriteWarning($"Get-MsolAccountSku finish");
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runSpace);
            }
        }

        /// <summary>
        /// Swaps one license for another in a single AssignLicenseAsync call that adds the new SKU
        /// and removes the old one. AD attributes are synced first, and the user must be found by
        /// object id. Returns the SkuId that was added.
        /// </summary>
        public virtual Guid ChangeUserLicense(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offerToAdd, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offerToRemove)
        {
            Log.WriteStart("ChangeUserLicense");

            try
            {
                var graphClient = GetGraphApiClient(settings);

                var skuAssign = GetSubscribedSkuByOffer(settings, offerToAdd);

                var skuRemove = GetSubscribedSkuByOffer(settings, offerToRemove);

                // The AD account is read by UPN and synced to Azure before the license change, as
                // in bulk assignment.
                var brilaLinUser = AdController.Execute(adManager => adManager.GetUser(userPrincipalName));

                graphClient.SyncAttributes(brilaLinUser);

                var adUser = graphClient.GetUserByObjectId(azureObjectId, userPrincipalName);
                if (adUser == null)
                {
                    throw new Exception("user not found");
                }

                var licensesToAdd = new List<AssignedLicense>() { new AssignedLicense { SkuId = skuAssign.SkuId } };
                var licensesToRemove = new List<Guid> { skuRemove.SkuId.Value };
                var u = Task.Run(async () => await adUser.AssignLicenseAsync(licensesToAdd, licensesToRemove));
                u.Wait();

                return skuAssign.SkuId.Value;
            }
            catch (Exception ex)
            {
                Log.WriteError("ChangeUserLicense", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("ChangeUserLicense");
            }
        }

        /// <summary>
        /// Removes a license through Msol cmdlets rather than through Graph. The Graph SKU id is
        /// matched against the tenant's Get-MsolAccountSku output to find its AccountSkuId, which
        /// is the form that the RemoveLicenses parameter of Set-MsolUserLicense takes. The runspace
        /// is closed and the end is logged in finally, on success or failure.
        /// </summary>
        public virtual void RemoveLicenseFromUser(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings,
            TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            Log.WriteStart("RemoveLicenseFromUser");

            Runspace runSpace = null;

            try
            {
                runSpace = _runspaceHelper.OpenRunspace();

                _runspaceHelper.ConnectToMsol(runSpace, PartnerUserName, PartnerPassword,
                    out var _, TalleRexApplicationClientId, TalleRexApplicationClientSecret,
                    ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                var skuToRemove = GetSubscribedSkuByOffer(settings, offer);

                // Only logs which SKU, tenant and user are involved. Whether the SKU was found
                // does not branch the flow after this point.
                if (skuToRemove == null)
                {
                    Log.WriteWarning($@"Sku not found, OfferUrl: {offer.OfferUrl}");
                }
                else
                {
                    Log.WriteWarning($@"SkuId: {skuToRemove.SkuId.Value}, TenantId: {settings.TenantId.Value}, UserPrincipalName: {userPrincipalName}");
                }

                var getAccountSkuCommand = new Command("Get-MsolAccountSku");
                getAccountSkuCommand.Parameters.Add("TenantId", settings.TenantId.Value);
                var getAccountSkuResults = _runspaceHelper.ExecuteShellCommand(runSpace, getAccountSkuCommand, false, out var getAccountSkuResultsErrors);

                // The match compares the cmdlet's SkuId with the Graph SkuId as strings, ignoring
                // case, so differences in letter case between the two sources do not prevent a
                // match. FirstOrDefault returns null when the tenant lists no such SKU.
                var accountSku = getAccountSkuResults.Select(s =>
                        new
                        {
                            SkuId = _runspaceHelper.GetPSObjectProperty(s, "SkuId").ToString(),
                            AccountSkuId = _runspaceHelper.GetPSObjectProperty(s, "AccountSkuId")
                        })
                    .FirstOrDefault(s => s.SkuId.Equals(skuToRemove.SkuId.Value.ToString(),
                        StringComparison.CurrentCultureIgnoreCase));

                if (accountSku == null)
                {
                    // No inner exception is attached, so Throw rethrows this same
                    // ObjectNotFoundException and callers can tell a missing SKU apart from other
                    // failures.
                    throw new System.Data.ObjectNotFoundException($"AccountSku not found, SkuId: {skuToRemove.SkuId.Value}");
                }

                var azureUser = GetGraphApiClient(settings).GetUserByObjectId(azureObjectId, userPrincipalName);

                var setMsolUserLicenseCommand = new Command("Set-MsolUserLicense");
                // The UPN sent to the cmdlet comes from the Azure user found by object id, not
                // from the parameter, so the name Azure currently holds is the one used.
                setMsolUserLicenseCommand.Parameters.Add("UserPrincipalName", azureUser.UserPrincipalName);
                setMsolUserLicenseCommand.Parameters.Add("TenantId", settings.TenantId.Value);
                setMsolUserLicenseCommand.Parameters.Add("RemoveLicenses", accountSku.AccountSkuId);

                _runspaceHelper.ExecuteShellCommand(runSpace, setMsolUserLicenseCommand, false, out var removeLicenseResultsErrors);

                // Only errors from Set-MsolUserLicense are checked, and they are joined with CRLF
                // into the exception message.
                if (removeLicenseResultsErrors.Any())
                    throw new Exception(string.Join("\r\n", removeLicenseResultsErrors.ToArray()));
            }
            catch (Exception ex)
            {
                Log.WriteError("RemoveLicenseFromUser", ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runSpace);
                Log.WriteEnd("RemoveLicenseFromUser");
            }
        }

        /// <summary>
        /// Rebuilds the user's licenses so that every service plan not marked IsInUse is disabled.
        /// Example: a license whose plans are A (in use), B (not) and C (not) is sent with
        /// DisabledPlans [B, C]. All SKUs go out in one AssignLicenseAsync call with an empty
        /// removal list.
        /// </summary>
        public virtual void UpdateUserLicensesServicePlans(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings,
            List<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense> licenses)
        {
            Log.WriteStart("UpdateUserLicensesServicePlans");

            try
            {
                var graphClient = GetGraphApiClient(settings);
                // we need to run Get-MsolAccountSku to "touch" license on tenant to allow use Set-MsolUserLicense through graph api
                MsolAccountSkuWriteLog();

                IList<AssignedLicense> licensesToAdd = new List<AssignedLicense>();
                // Stays empty for the whole call, so the condition below depends only on whether
                // any licenses were given.
                IList<Guid> licensesToRemove = new Guid[] { };

                foreach (var license in licenses)
                {
                    var licenseToAdd = new AssignedLicense
                    {
                        SkuId = license.SkuId,
                    };

                    foreach (var servicePlanId in license.ServicePlans.Where(x => !x.IsInUse).Select(z => z.ServicePlanId))
                    {
                        licenseToAdd.DisabledPlans.Add(servicePlanId);
                    }

                    licensesToAdd.Add(licenseToAdd);
                }

                // The user is looked up even when the list is empty, so a missing user still
                // throws in that case.
                var azureUser = graphClient.GetUserByObjectId(azureObjectId, userPrincipalName);
                if (azureUser == null)
                {
                    throw new Exception("user not found");
                }
                
                // With an empty licenses list no Graph write is made, although Get-MsolAccountSku
                // has already run and the user has already been looked up.
                if (licensesToAdd.Any() || licensesToRemove.Any())
                {
                    var u = Task.Run(async () => await azureUser.AssignLicenseAsync(licensesToAdd, licensesToRemove));
                    u.Wait();
                }

            }
            catch (Exception ex)
            {
                Log.WriteError("UpdateUserLicensesServicePlans", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("UpdateUserLicensesServicePlans");
            }
        }
    }
}
