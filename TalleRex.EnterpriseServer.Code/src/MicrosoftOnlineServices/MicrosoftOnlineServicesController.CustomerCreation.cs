/*
 * Exposes Microsoft 365 tenant operations for one organization item: Windows Autopilot profiles
 * and their assignments, creating a new customer tenant, the steps after creation, a partner
 * invitation e-mail, and security score and incident figures. Most methods resolve the service and
 * its O365 settings for the item, then pass those settings to a service call, often inside a named
 * task so that parameters, warnings and errors are logged. Customer creation runs in two stages.
 * O365CreateCustomer creates and links the tenant and stores the admin password.
 * CreateCustomerPostProcessing later finds that password again by matching the admin user name
 * saved in the settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Helpers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap;
using TalleRex.Providers.Base.ResultObjects;
using NodaTime;
using O365CreateCustomer = TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CreateCustomer;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Resolves the O365 settings and service for the item inside the
        /// GET_WINDOWS_AUTOPILOT_PROFILES task and asks the service for one profile. Returns null
        /// when no service can be resolved for the item. The result is captured from the lambda, so
        /// it holds whatever the action set before the task wrapper returned.
        /// </summary>
        public IntuneWindowsAutopilotProfile GetWindowsAutopilotProfileById(int orgItemId, string profileid)
        {
            IntuneWindowsAutopilotProfile result = null;
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_WINDOWS_AUTOPILOT_PROFILES", () =>
            {
                OrganizationO365Settings o365Settings;
                // The out parameter hands back the organization's O365 settings, which every
                // service call below needs as its first argument.
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, orgItemId);
                if (service != null)
                {
                    result = service.GetWindowsAutopilotProfileById(o365Settings, profileid);
                }
            });
            return result;
        }

        /// <summary>
        /// Same wrapper pattern as the profile lookup. Returns the profile the service sends back,
        /// or null when no service is resolved for the item.
        /// </summary>
        public IntuneWindowsAutopilotProfile CreateWindowsAutopilotProfile(int itemId, IntuneWindowsAutopilotProfile profile)
        {
            IntuneWindowsAutopilotProfile result = null;
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "CREATE_WINDOWS_AUTOPILOT_PROFILE", () =>
            {
                OrganizationO365Settings o365Settings;
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, itemId);
                if (service != null)
                {
                    result = service.CreateWindowsAutopilotProfile(o365Settings, profile);
                }
            });
            return result;
        }

        public void DeleteWindowsAutopilotProfile(int itemId, string windowsAutopilotProfileId)
        {
            // With no resolved service the null-conditional call skips the delete, so nothing
            // happens and nothing is reported.
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "DELETE_WINDOWS_AUTOPILOT_PROFILE", () =>
            {
                OrganizationO365Settings o365Settings;
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, itemId);
                service?.DeleteWindowsAutopilotProfile(o365Settings, windowsAutopilotProfileId);
            });
        }

        /// <summary>
        /// Returns the service's assignments for the profile, or null (not an empty array) when the
        /// item has no resolved service.
        /// </summary>
        public IntuneWindowsAutopilotProfileAssignment[] GetWindowsAutopilotProfileAssignments(int itemId, string windowsAutopilotProfileId)
        {
            IntuneWindowsAutopilotProfileAssignment[] result = null;
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_WINDOWS_AUTOPILOT_PROFILE_ASSIGNMENTS", () =>
            {
                OrganizationO365Settings o365Settings;
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, itemId);
                if (service != null)
                {
                    result = service.GetWindowsAutopilotProfileAssignments(o365Settings, windowsAutopilotProfileId);
                }
            });
            return result;
        }

        /// <summary>
        /// Creates an assignment under the given profile id and returns what the service sends
        /// back, or null when there is no service.
        /// </summary>
        public IntuneWindowsAutopilotProfileAssignment CreateWindowsAutopilotProfileAssignment(int itemId, string windowsAutopilotProfileId, IntuneWindowsAutopilotProfileAssignment assignment)
        {
            IntuneWindowsAutopilotProfileAssignment result = null;
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "CREATE_WINDOWS_AUTOPILOT_PROFILE_ASSIGNMENT", () =>
            {
                OrganizationO365Settings o365Settings;
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, itemId);
                if (service != null)
                {
                    result = service.CreateWindowsAutopilotProfileAssignment(o365Settings, windowsAutopilotProfileId, assignment);
                }
            });
            return result;
        }

        public void DeleteWindowsAutopilotProfileAssignment(int itemId, string windowsAutopilotProfileId, string windowsAutopilotProfileAssignmentId)
        {
            // As with the profile delete, the call is skipped when no service is resolved for the
            // item.
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "DELETE_WINDOWS_AUTOPILOT_PROFILE_ASSIGNMENT", () =>
            {
                OrganizationO365Settings o365Settings;
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, itemId);
                service?.DeleteWindowsAutopilotProfileAssignment(o365Settings, windowsAutopilotProfileId, windowsAutopilotProfileAssignmentId);
            });
        }

        /// <summary>
        /// Builds the Azure AD join provisioning package with the bulk enrollment token held in the
        /// organization's O365 settings. Unlike the methods above, this one does not run inside a
        /// named task.
        /// </summary>
        public async Task<byte[]> GenerateJoinAadProvisioningPackage(int orgItemId)
        {
            OrganizationO365Settings o365Settings;
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, orgItemId);

            return await service.GenerateJoinAadProvisioningPackageAsync(o365Settings.AzureBulkToken.Token);
        }

        public O365CustomerCreateResult O365CreateCustomer(int itemId, O365CreateCustomer profile)
        {
            // The profile's Password property is swapped and restored below, so a null profile
            // must be rejected before any state is changed.
            ArgumentNullException.ThrowIfNull(profile, nameof(profile));

            // Starts as success. It is returned only on the path where the organization is missing
            // or an unexpected exception is caught. Successful creation and provider failures
            // return the provider's own result instead.
            var result = new O365CustomerCreateResult
            {
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "O365_CREATE_CUSTOMER"))
            {
                // Records whether this call set the in-progress flag, so the finally block clears
                // only a flag this call owns. If the check at the top throws because another
                // session holds the flag, that session's flag is left alone.
                var creatingFlagSet = false;

                try
                {
                    // The lock makes the read-check-write of CreatingCustomerInProgress atomic
                    // among callers in this process. Without it, two requests could both see the
                    // flag as false and both start creating a tenant. The flag is saved in the
                    // settings so that other UI sessions can see it.
                    lock (LockObjectForCustomerCreate)
                    {
                        var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                        if (o365Settings.CreatingCustomerInProgress)
                        {
                            throw new BusinessErrorException(new[]
                            {
                                new BusinessError
                                {
                                    Message = "Creating customer is in progress already in other UI session"
                                }
                            });
                        }

                        // An organization that already has a tenant id is already linked, so
                        // creating another customer for it is refused before the flag is set.
                        if (o365Settings.TenantId.HasValue)
                        {
                            throw new BusinessErrorException(new[]
                            {
                                new BusinessError
                                {
                                    Message = $"This organization is already linked to Microsoft 365 tenant {o365Settings.TenantId}. " +
                                              "Reload the page; to use a different tenant, unbind this one first."
                                }
                            });
                        }

                        o365Settings.CreatingCustomerInProgress = true;
                        _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);

                        creatingFlagSet = true;
                    }

                    var org = _organizationController.Value.GetOrganization(itemId);
                    // Returning from inside the try still runs the finally block, so the
                    // in-progress flag is cleared on this path too.
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    // Log
                    var originalPassword = profile.Password;
                    // The password is masked only while the profile is serialized for the task
                    // log. It is restored right after, because CreateCustomer below needs the real
                    // value.
                    profile.Password = "***";
                    var jsonCreateCustomerProfile = JsonConvert.SerializeObject(profile, Formatting.None);
                    profile.Password = originalPassword;
                    _taskManager.WriteParameter("profile", jsonCreateCustomerProfile);

                    // Create customer
                    var o365Service = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);
                    // The service is resolved from the package's Microsoft Online service id. The
                    // settings-based lookup used elsewhere is not used here, because the
                    // organization is not linked to a tenant yet.
                    var createCustomerResult = o365Service.CreateCustomer(profile);

                    // Log
                    var jsonCreateCustomerResult = JsonConvert.SerializeObject(createCustomerResult, Formatting.None);
                    // A failed provider result is logged as JSON and returned unchanged. No
                    // settings are written, so the organization stays unlinked.
                    if (!createCustomerResult.IsSuccess)
                    {
                        _taskManager.WriteError(jsonCreateCustomerResult);
                        return createCustomerResult;
                    }

                    // From here on, the tenant already exists. Any failure in this block is
                    // reported as an info message on a result that still counts as a success, and
                    // is not turned into an error.
                    try
                    {
                        // Save service settings
                        var settings = _organizationController.Value.GetOrganizationO365Settings(itemId) ??
                                       new OrganizationO365Settings();

                        // Linking the tenant id, together with the admin name and sync flags, is
                        // saved before the password and the admin relationship work. This way the
                        // link survives if those later steps throw.
                        settings.TenantId = createCustomerResult.TenantId;
                        var adminUserName = $"{profile.UserName}@{profile.Domain}.onmicrosoft.com";
                        settings.Username = adminUserName;
                        settings.SyncImmutableId = true;
                        settings.SyncPasswords = true;

                        _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);

                        // Save admin password in password store
                        SaveAdminPasswordToStore(adminUserName, org, createCustomerResult);

                        // The "D" format gives the hyphenated 8-4-4-4-12 GUID text. If TenantId
                        // were null, the Value access would throw InvalidOperationException, which
                        // the catch just below would pick up.
                        var tenantCustomerId = createCustomerResult.TenantId!.Value.ToString("D", CultureInfo.InvariantCulture);
                        // Access assignments are created only when an Active delegated admin
                        // relationship already exists for the new tenant. Otherwise a warning is
                        // logged and creation still succeeds.
                        var activeRelationship = GetFirstDelegatedAdminRelationship(tenantCustomerId, DelegatedAdminRelationshipStatus.Active);
                        if (activeRelationship != null)
                        {
                            CreateAdminRelationshipAccessAssignmentsForDefault(itemId, tenantCustomerId, activeRelationship);
                        }
                        else
                        {
                            _taskManager.WriteWarning("Default admin relationship was not found after creating customer");
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "The customer tenant was created and linked, but setting up its default admin relationship access failed.");
                        createCustomerResult.InfoMessages.Add("The customer tenant was created and linked, but setting up its default admin relationship access failed. " + ex.Message);
                    }

                    return createCustomerResult;
                }
                catch (BusinessErrorException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    result.AddError(MicrosoftOnlineServices + "_O365_CREATE_CUSTOMER", ex);
                    _taskManager.WriteError(ex);
                }
                finally
                {
                    // Reloads the settings, not the copy read earlier, because the success path
                    // has since saved TenantId and other fields. Writing the old copy back would
                    // overwrite them.
                    if (creatingFlagSet)
                    {
                        var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                        o365Settings.CreatingCustomerInProgress = false;
                        _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Stores the provider-returned admin password under the package owner. That user is passed
        /// as owner, creator and modifier, and the item is linked as a Customer with no tags. The
        /// new password id is written onto the creation result.
        /// </summary>
        private void SaveAdminPasswordToStore(string adminUserName, ServiceProviderItem org, O365CustomerCreateResult createCustomerResult)
        {
            var package = _packageController.Value.GetPackage(org.PackageId);
            // The description is the admin user name saved as settings.Username, which is how
            // CreateCustomerPostProcessing finds the password again.
            var description = adminUserName;
            var tags = new TagItemModel[] {};

            // Whether reading the password needs authorization follows the package owner's setting
            // for new tenant admin passwords.
            var isAuthorizationRequired = _userController.Value.GetRequireAuthorizationForNewTenantAdminPasswords(package.UserId);

            // The clock is read twice, so the two timestamps can differ slightly.
            createCustomerResult.PasswordId = _passwordsController.Value.AddPassword(
                description, isAuthorizationRequired, package.UserId, tags, LinkedItemType.Customer, _clock.GetCurrentInstant().ToDateTimeUtc(),
                _clock.GetCurrentInstant().ToDateTimeUtc(), package.UserId, package.UserId, createCustomerResult.Password, false);
        }

        /// <summary>
        /// Runs the follow-up steps after a tenant is created, in this order: optional agreement
        /// e-mail, policy scheduled tasks, domain and admin import with retries, password
        /// auto-renewal, and a one-time transport rules task. It expects O365CreateCustomer to have
        /// saved settings.Username and the matching stored password.
        /// </summary>
        public void CreateCustomerPostProcessing(string emailForSendCustomerAgreement, int orgItemId, string portalAddress, int userId)
        {
            if (!string.IsNullOrEmpty(emailForSendCustomerAgreement))
            {
                // Sent only when an address is given. Failures are swallowed inside
                // TryToSendCloudAgreement, so they never stop the steps that follow.
                TryToSendCloudAgreement(emailForSendCustomerAgreement, orgItemId, portalAddress);
            }

            var org = _organizationController.Value.GetOrganization(orgItemId);
            // Creates the package's policy-driven scheduled tasks for the organization, passing an
            // empty collection as the last argument.
            _organizationController.Value.CreateScheduledTaskByPolicyForOrg(userId, org, null, org.PackageId, []);

            // Starts as failed so that, if every attempt throws, the password renewal step below
            // is skipped.
            var result = new ResultObject { IsSuccess = false };
            var settings = _organizationController.Value.GetOrganizationO365Settings(orgItemId);

            int attemptNumber = 0;
            bool exitRepeat = false;

            // The first try plus up to three retries, so four attempts at most. For example, if
            // the import throws four times, attemptNumber goes 1, 2, 3 (each ≤ 3, so it waits and
            // retries) and then reaches 4, which ends the loop. If the import returns a failed
            // ResultObject without throwing, the loop also ends, with no retry.
            do
            {
                try
                {
                    result = ImportTenantDomainsAndAdminUser(settings, orgItemId, userId);
                    exitRepeat = true;
                }
                catch (Exception)
                {
                    attemptNumber++;
                    if (RepeatCondition(attemptNumber, 3))
                    {
                        // Enter a 5-seconds idle to avoid causing any throttling to graph api due to multiple requests at the same time.
                        global::System.Threading.Thread.Sleep(EntraAccessGroupAddDelayMs);
                        // In a do-while, continue jumps to the condition check. exitRepeat is
                        // still false there, so the loop runs again.
                        continue;
                    }
                    exitRepeat = true;
                    result.IsSuccess = false;
                }
            } while (!exitRepeat);

            if (result.IsSuccess)
            {
                // Loads every password of the user in one page (index 0, size int.MaxValue) and
                // picks the first one whose description matches the admin user name, ignoring
                // case.
                var paswordItem = _passwordsController.Value.GetPasswordsPaged(userId, nameof(Password.Description), null, nameof(Password.Description), 0, int.MaxValue, null, false)
                   .Items
                   .ToList()
                   .Find(p => p.Description.EqualsCI(settings.Username));

                // If no stored password matches, an empty string is passed as the password.
                _organizationController.Value.SetUserPasswordAutorenewed(orgItemId, settings.Username, paswordItem?.Value ?? string.Empty);
            }

            // Queued whether or not the import succeeded. Its own errors are logged rather than
            // thrown.
            CreateDefaultExchangeOnlineTransportRulesTask(orgItemId, org.PackageId);
        }

        /// <summary>
        /// Queues a one-time scheduled job for the package that creates the default Exchange Online
        /// transport rules. The job receives the organization item id as its ORG_ITEM_ID Int32
        /// parameter.
        /// </summary>
        private void CreateDefaultExchangeOnlineTransportRulesTask(int orgItemId, int packageId)
        {
            try
            {
                var scheduleTaskParameters = new[]
                {
                    new ScheduleTaskParameterInfo
                    {
                        DataType = ScheduleTaskParameterType.Int32,
                        ParameterId = "ORG_ITEM_ID",
                        ParameterValue = orgItemId.ToString(CultureInfo.InvariantCulture)
                    },
                };

                int result = _schedulerController.Value.CreateOneTimeTask(packageId, "SCHEDULE_TASK_CREATE_DEFAULT_EXCHANGE_ONLINE_TRANSPORT_RULES", $"Creating default Exchange Online transport rules for organization item: {orgItemId}", scheduleTaskParameters, int.MaxValue, 5);
                // A negative return is treated as an error code and logged. Exceptions are also
                // only logged, so the caller's post-processing is never aborted here.
                if (result < 0)
                {
                    _taskManager.WriteError($"Error code: {result}");
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Allows another attempt while the count of failed attempts so far is at most the maximum.
        /// With a maximum of 3, counts 1 to 3 retry and count 4 stops.
        /// </summary>
        private static bool RepeatCondition(int attemptsNumber, int maxAttemptsNumber)
        {
            return attemptsNumber <= maxAttemptsNumber;
        }

        /// <summary>
        /// Registers the tenant's domains, taken from user principal names, then imports only the
        /// admin user with the admin location and service level from the settings. On success it
        /// returns a fresh plain success result in place of the import's own result.
        /// </summary>
        private ResultObject ImportTenantDomainsAndAdminUser(OrganizationO365Settings settings, int orgItemId, int selectedUserId)
        {
            var users = GetO365UsersForImportSimplify(orgItemId);
            var domains = users
                .Where(u => !string.IsNullOrEmpty(u.UserPrincipalName))
                .Select(u => u.UserPrincipalName.Split('@')[1])
                .Distinct()
                .ToArray();

            var syncDomainsResult = _office365SyncController.Value.SyncDomainsWithAAD(orgItemId, domains);
            // If the domain sync fails, its result is returned at once and no user is imported.
            if (!syncDomainsResult.IsSuccess)
                return syncDomainsResult;

            // Finds the admin by a case-insensitive match of the principal name against the saved
            // admin user name. If nothing matches, adminUser is null and that null goes into the
            // import list.
            var adminUser = Array.Find(users, u => u.UserPrincipalName.EqualsCI(settings.Username));
            var user = _userController.Value.GetUser(selectedUserId);

            // The selected user is passed to the import together with a false flag for this
            // single-account import.
            var result = ImportO365Users(orgItemId, new List<ExchangeAccount> { adminUser },
                settings.AdminLocationId, settings.AdminServiceLevel, user, false);

            if (result.IsSuccess) return new ResultObject { IsSuccess = true };

            return result;
        }

        /// <summary>
        /// Wraps the agreement e-mail so that any exception from it is discarded.
        /// </summary>
        private void TryToSendCloudAgreement(string emailForSendCustomerAgreement, int orgItemId, string portalAddress)
        {
            try
            {
                SendCloudAgreement(emailForSendCustomerAgreement, orgItemId, portalAddress);
            }
            catch
            {
                // We have to avoid failing of user creation if cloud agreement sending was failed.
            }
        }

        private void SendCloudAgreement(string emailForSendCustomerAgreement, int orgItemId, string portalAddress)
        {
            _microsoftCloudAgreementController.Value.SendMSCloudAgreementMessage(orgItemId, portalAddress, emailForSendCustomerAgreement);
        }

        /// <summary>
        /// Builds the partner invitation e-mail from the package owner's PartnerInvitationLetter
        /// template and sends it to the owner's own address. Any failure is logged and rethrown as
        /// a BusinessErrorException with code SendPartnerInvitationLetter and the original message.
        /// </summary>
        public void SendPartnerInvitationLetter(int itemId)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SendPartnerInvitationLetter"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);

                    var owner = _packageController.Value.GetPackageOwner(org.PackageId);

                    var template = _userController.Value.GetMailTemplate(owner.UserId, "PartnerInvitationLetter");

                    var from = template.From;
                    var cc = template.CC;
                    var subject = template.Subject;
                    var priority = template.Priority;

                    // The owner's HtmlMail preference picks the HTML or text body, and the same
                    // flag is passed to SendMessage so the body and format match.
                    var body = owner.HtmlMail ? template.HtmlBody : template.TextBody;
                    // Partner id and invitation link come from the owner's Azure policy parameters
                    // and fill the template's partner fields.
                    var azurePolicyParameters = new AzurePolicyParameters(owner.UserId, _userController.Value);

                    TemplateHashtable th = new PartnerInvitationLetter
                    {
                        User = owner,
                        CompanyName = owner.CompanyName,
                        Organization = org,
                        PartnerId = azurePolicyParameters.PartnerId,
                        PartnerInvitationLink = azurePolicyParameters.PartnerInvitationLink,
                    }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                    // Provider title and logo URL are added to the hashtable before evaluation so
                    // the subject and body can use them.
                    th.AddProviderTitle(owner.Id);
                    th.AddLogoUrl(owner.Id);

                    subject = _packageController.Value.EvaluateTemplate(subject, th);
                    body = _packageController.Value.EvaluateTemplate(body, th);

                    // From and CC come from the template, and the recipient is always the package
                    // owner.
                    var to = owner.Email;

                    _taskManager.WriteParameter("to", to);
                    _taskManager.WriteParameter("subject", subject);

                    _mailHelper.Value.SendMessage(from, to, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(owner.UserId), priority, owner.HtmlMail);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);

                    throw new BusinessErrorException(new[]
                    {
                        new BusinessError
                        {
                            Code = "SendPartnerInvitationLetter",
                            Message = ex.Message
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Asks the service whether the tenant has on-premises directory sync turned on. An
        /// organization without a tenant id gets a business error instead of a service call.
        /// </summary>
        public bool IsTenantOnPremiseSyncEnabled(int itemId)
        {
            OrganizationO365Settings o365Settings;
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, itemId);

            if (!o365Settings.TenantId.HasValue)
            {
                throw new BusinessErrorException(new[]
                            {
                                new BusinessError
                                {
                                    Message = $"Tenant ID is not set for the organization. Please check the O365 settings."
                                }
                            });
            }

            return service.IsTenantOnPremiseSyncEnabled(o365Settings.TenantId.Value);
        }

        /// <summary>
        /// Returns null in three cases: no service or tenant id, no incidents object from the
        /// service, or a result that carries errors. In the error case the API URL, the numeric
        /// status code and the response content are logged as a warning.
        /// </summary>
        public EsMicrosoftDefenderIncidents GetMicrosoftDefenderResolvedIncidents(int itemId)
        {
            OrganizationO365Settings o365Settings;
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, itemId);

            if (service == null || o365Settings?.TenantId == null)
            {
                return null;
            }

            var incidents = service.GetMicrosoftDefenderResolvedIncidents(o365Settings);
            if (incidents == null)
            {
                return null;
            }

            if (incidents.HasErrors)
            {
                _taskManager.WriteWarning($"Error on execute api call: '{incidents.ApiUrl}' for Organization Id:'{itemId}'." +
                    $" Status Code: '{(int)incidents.ErrorStatusCode}'. Error Content: '{incidents.ErrorResponseContent}'.");

                return null;
            }

            return new EsMicrosoftDefenderIncidents()
            {
                Count = incidents.Count,
                Incidents = incidents.Incidents,
            };
        }

        /// <summary>
        /// Report data is fetched only when a service exists and the tenant application is
        /// provisioned for the item. Otherwise the method returns null.
        /// </summary>
        public CustomerSnapshotReportScoresModel GetCustomerSnapshotReportData(int itemId)
        {
            OrganizationO365Settings o365Settings;
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, itemId);

            if (service != null && IsTenantApplicationProvisioned(o365Settings, itemId))
            {
                return service.GetCustomerSnapshotReportData(o365Settings);
            }

            return null;
        }

        /// <summary>
        /// Asks GetSecureScores for one entry and maps the first one into overall and identity
        /// scores with their comparison values. Any exception is logged and null is returned, which
        /// is the same result as having no score.
        /// </summary>
        public CustomerSnapshotReportScoresModel GetSecurityScoresForWidget(int itemId)
        {
            try
            {
                using (_taskManager.StartTask("GET_SECURITY_SCORES", "GetSecurityScoresForWidget", itemId))
                {
                    var secureScore = GetSecureScores(itemId, 1)?.FirstOrDefault();
                    if (secureScore != null)
                    {
                        return new CustomerSnapshotReportScoresModel
                        {
                            SecureScore = new SecureScoreInfo
                            {
                                Score = secureScore.CurrentScore,
                                MaxScore = secureScore.MaxScore,
                                DateCreated = DateTime.UtcNow,
                            },
                            IdentityScore = new SecureScoreInfo
                            {
                                Score = secureScore.IdentityCurrentScore,
                                MaxScore = secureScore.IdentityMaxScore,
                                DateCreated = DateTime.UtcNow,
                            },
                            ComparisonScore = secureScore.ComparisonScore,
                            IdentityComparisonScore = secureScore.IdentityComparisonScore,
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on GetSecurityScoresForWidget for itemId: {itemId}");
            }

            return null;
        }

        /// <summary>
        /// Returns a model that is filled step by step. If the unresolved incidents call reports
        /// errors, or the severity counts are missing, the fields not yet set keep their default
        /// values and the partial model is returned after logging.
        /// </summary>
        public IncidentsCountModel GetMicrosoftDefenderIncidentsCount(int packageId, int orgItemId)
        {
            using (_taskManager.StartTask("MONTHLY_RESOLVED_INCIDENTS", "GetMicrosoftDefenderIncidentsCount", orgItemId))
            {
                var result = new IncidentsCountModel();

                var incidents = GetMicrosoftDefenderUnresolvedIncidentsCount(orgItemId);
                if (incidents?.HasErrors == true)
                {
                    _taskManager.WriteError($"Error on getting unresolved incidents data. Error code: {incidents.ErrorStatusCode}. Message: {incidents.ErrorResponseContent}");

                    return result;
                }

                // A null incidents result counts as zero unresolved incidents, and the count is
                // narrowed to int.
                result.UnresolvedCount = (int)(incidents?.Count ?? 0);

                // The high, medium and low counts are recommendation counts for the package and
                // organization, taken from the compliance report logic.
                var severities = IncidentsHelper.GetSeveritiesCount(_userController.Value, _emsComplianceReportLogic.Value, packageId, orgItemId);
                if (severities == null)
                {
                    _taskManager.WriteError($"Error on getting severities count using packageId: {packageId} and orgItemId: {orgItemId}.");

                    return result;
                }

                result.HighSeverityCount = severities.HighSeverityRecommendationsCount;
                result.MediumSeverityCount = severities.MediumSeverityRecommendationsCount;
                result.LowSeverityCount = severities.LowSeverityRecommendationsCount;

                return result;
            }
        }

        /// <summary>
        /// True whenever a service can be resolved for the item, whether or not a tenant id is set.
        /// </summary>
        public bool HasMicrosoftOnlineService(int orgItemId)
        {
            OrganizationO365Settings o365Settings;
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, orgItemId);
            return service != null;
        }
    }
}
