using TalleRex.Base.Common;
using TalleRex.Base.Extensions;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Azure;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System;
using System.Collections.Generic;
using System.Linq;
using HostedSolutionLib = TalleRex.EnterpriseServer.Code.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    /// <summary>
    /// Holds only the injected dependencies. Every per-organization value, such as the security
    /// settings, the Entra levels and the P2 account ids, lives in locals of one loop pass, so
    /// nothing carries over between organizations or between runs.
    /// </summary>
    public class MaintenanceMFATaskLogic : IMaintenanceMFATaskLogic
    {
        /// <summary>
        /// Every dependency except the task manager is held as a Defer wrapper and read through
        /// Value at each use. The constructor never reads Value.
        /// </summary>
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        /// <summary>
        /// Receives every log line, warning and error, and the "user" task parameter. It also
        /// supplies the cancellation point that is checked once per organization.
        /// </summary>
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<ISecurityComplianceService> _securityComplianceService;
        private readonly Defer<IGuestUsersController> _guestUsersController;

        /// <summary>
        /// Only stores the seven dependencies. No service is called and no wrapper's Value is read
        /// here.
        /// </summary>
        public MaintenanceMFATaskLogic(
            ITaskManager taskManager,
            Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IUserController> userController,
            Defer<ISecurityComplianceService> securityComplianceService,
            Defer<IGuestUsersController> guestUsersController
        )
        {
            _taskManager = taskManager;
            _organizationController = organizationController;
            _packageController = packageController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _userController = userController;
            _securityComplianceService = securityComplianceService;
            _guestUsersController = guestUsersController;
        }

        /// <summary>
        /// Entry point for the task. The package owner is looked up and written as the "user" task
        /// parameter before any organization is processed.
        /// </summary>
        public void Run(int parentPackageId, int organizationId)
        {
            var user = _packageController.Value.GetPackageOwner(parentPackageId);
            _taskManager.WriteParameter("user", user.Username);

            // Both ids are passed through unchanged. GetOrganizations decides between a single
            // organization and all organizations of the package.
            RunMaintenanceProcess(parentPackageId, organizationId);
        }

        /// <summary>
        /// Runs the enabled steps for each selected organization in a fixed order: free-user MFA,
        /// guest MFA, the MFA conditional access policy, the legacy authentication policy, then the
        /// four identity-protection risk policies.
        /// </summary>
        private void RunMaintenanceProcess(int parentPackageId, int organizationId)
        {
            // For example, organizationId 7 yields a one-element array, while organizationId 0
            // yields every organization of parentPackageId.
            var organizations = GetOrganizations(parentPackageId, organizationId);

            // Count() runs over the sequence once before the loop enumerates it again. Both
            // sources shown return materialized collections, an array or the controller result.
            _taskManager.Write($"Organizations Count: { organizations.Count() }.");

            // These are the global compliance settings, read once for the whole run and checked
            // against each organization's own Azure settings.
            var securityCompliancePolicySettings =_userController.Value.GetSecurityCompliancePolicySettingsInternal();

            // Each pass is independent of the others. A failing organization is logged by the
            // catch below and the loop moves on to the next one.
            foreach (var organization in organizations)
            {
                // Cancelation point
                _taskManager.InterruptionPoint();

                // This log line sits outside the try, so it is written even when the settings
                // lookup right after it fails.
                _taskManager.Write($"Start for Organization Id:'{ organization.Id }'. Org Name:'{ organization.Name }'.");

                // A failure in the settings, P2 or Entra level lookups, or in the
                // EmsSettingsHelper checks, lands in this try's catch and skips every remaining
                // step for this organization. The step methods wrap their work in their own try
                // blocks, so a failing step still lets the later steps run.
                try
                {
                    // Get Azure Security Settings
                    var azureSecuritySettings = _organizationController.Value.GetOrganizationAzureSecuritySettings(organization.Id);

                    // Stays null unless at least one of the four identity-protection settings is
                    // on. Each Verify call below runs only under one of those same four checks, so
                    // every Verify call made from this loop receives the value fetched here rather
                    // than the initial null.
                    HashSet<int>? accountIdsWithP2 = null;
                    if (EmsSettingsHelper.IdentityProtectionLowRiskySignInRequireMfaEnabled(azureSecuritySettings) ||
                        EmsSettingsHelper.IdentityProtectionLowRiskyUserRequirePwChangeEnabled(azureSecuritySettings) ||
                        EmsSettingsHelper.IdentityProtectionMedHighRiskySignInBlockEnabled(azureSecuritySettings) ||
                        EmsSettingsHelper.IdentityProtectionMedHighRiskyUserBlockEnabled(azureSecuritySettings))
                    {
                        // Account ids in the MicrosoftEntraIDP2 resource group are fetched once
                        // per organization and shared by all four Verify steps, instead of one
                        // lookup per policy.
                        accountIdsWithP2 = _organizationController.Value.GetAccountIdsWithResourceGroup(organization.Id, O365ResourceGroups.MicrosoftEntraIDP2);
                    }


                    // 2e
                    Dictionary<int, SecurityComplianceUserEntraAdLevel>? userEntraLevels = null;
                    // Entra levels are fetched once here and passed to both the free-user run and
                    // the MFA policy membership update, so a single lookup serves both. When
                    // neither setting is on, the value stays null and the free-user method fetches
                    // it itself.
                    if (EmsSettingsHelper.EmsSettingsEnforceMfaWithConditionalAccessRuleEnabled(azureSecuritySettings) || EmsSettingsHelper.IsEnforceMfaForEntraIdFreeUsersEnabled(azureSecuritySettings, securityCompliancePolicySettings))
                    {
                        userEntraLevels = _securityComplianceService.Value.GetAllUserEntraAdLevels(organization.Id);
                    }

                    // 1c
                    if (EmsSettingsHelper.IsEnforceMfaForEntraIdFreeUsersEnabled(azureSecuritySettings, securityCompliancePolicySettings))
                    {
                        // Run for FREE Entra ID users.
                        RunEnforceMfaForEntraIdFreeUsersForOrganization(organization, userEntraLevels);
                    }

                    // 2d
                    if (EmsSettingsHelper.IsEnforceMfaForEntraIdGuestUsersEnabled(azureSecuritySettings, securityCompliancePolicySettings))
                    {
                        // Run for Entra ID Guest users.
                        RunEnforceMfaForEntraIdGuestUsersForOrganization(organization);
                    }

                    // 2e
                    if (EmsSettingsHelper.EmsSettingsEnforceMfaWithConditionalAccessRuleEnabled(azureSecuritySettings))
                    {
                        // This runs after the per-user MFA state changes above, so the group
                        // membership update works from the same Entra levels that were used to
                        // enforce MFA per user.
                        CheckAndUpdateAllSettingsForMFAConditionalAccessPolicy(organization, azureSecuritySettings, userEntraLevels);
                    }

                    // 4d
                    if (EmsSettingsHelper.EmsSettingsBlockLegacyAuthenticationEnabled(azureSecuritySettings))
                    {
                        // Unlike the MFA policy step, this step takes no Entra levels. Its
                        // membership update works from the organization's settings alone.
                        CheckAndUpdateAllSettingsForBlockLegacyAuthenicationConditionalAccessPolicy(organization, azureSecuritySettings);
                    }

                    // 5d - 5e - 5f - 5g
                    if (EmsSettingsHelper.IdentityProtectionLowRiskySignInRequireMfaEnabled(azureSecuritySettings))
                    {
                        // The four risk policies are handled one after another. Each has its own
                        // group constants, policy name and exclude list, and a failure in one is
                        // caught inside it, so the next one still runs.
                        VerifyLowRiskySignInRequireMfaPolicy(organization, azureSecuritySettings, accountIdsWithP2);
                    }

                    if (EmsSettingsHelper.IdentityProtectionLowRiskyUserRequirePwChangeEnabled(azureSecuritySettings))
                    {
                        VerifyLowRiskyUserRequirePwChangePolicy(organization, azureSecuritySettings, accountIdsWithP2);
                    }

                    if (EmsSettingsHelper.IdentityProtectionMedHighRiskySignInBlockEnabled(azureSecuritySettings))
                    {
                        VerifyMedHighRiskySignInBlockPolicy(organization, azureSecuritySettings, accountIdsWithP2);
                    }

                    if (EmsSettingsHelper.IdentityProtectionMedHighRiskyUserBlockEnabled(azureSecuritySettings))
                    {
                        VerifyMedHighRiskyUserBlockPolicy(organization, azureSecuritySettings, accountIdsWithP2);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is let through so the whole run stops. Otherwise it would be
                    // logged as this organization's error and the loop would continue.
                    throw;
                }
                catch (Exception exception)
                {
                    // Any other exception is logged with the organization id, and the loop
                    // continues with the next organization.
                    _taskManager.WriteError(exception, $"Error on Maintenance MFA for organization id: { organization.Id }. Exception:{ exception.Message }.");
                }
            }
        }

        /// <summary>
        /// Makes sure that exactly one valid "CYNEDEX MFA Enforce" policy targets the hidden MFA
        /// group, then syncs that group's members. It does nothing unless the package has the
        /// MicrosoftOnlineServices service and O365 settings are set up.
        /// </summary>
        private void CheckAndUpdateAllSettingsForMFAConditionalAccessPolicy(Providers.Base.HostedSolution.Organization org, OrganizationAzureSecuritySettings azureSecuritySettings, Dictionary<int, SecurityComplianceUserEntraAdLevel>? userEntraLevels = null)
        {
            // The group creation, the policy work and the membership sync are all inside this try,
            // so no exception from this step reaches the organization loop.
            try
            {
                // The service is looked up through the organization's own PackageId, not through
                // the package id the task was started with.
                var hasO365 = _packageController.Value.GetPackageServiceId(org.PackageId, "MicrosoftOnlineServices") != 0;
                // If either check fails, the method returns without a log line and without
                // touching any group, policy or membership.
                if (hasO365 && _organizationController.Value.IsO365SettingsSetUp(org.Id))
                {
                    // Create Group
                    var mfaGroupId = _microsoftOnlineServicesController.Value.CreateO365SecurityGroupIfNotExists(org.Id, "CYNEDEX MFA Enforcement", "CYNEDEX MFA Enforcement", "MSPCMFAEnforcement");

                    // If the group id is empty, no policy is built, because a policy pointing at
                    // an empty group id would be invalid.
                    if (string.IsNullOrWhiteSpace(mfaGroupId))
                    {
                        // The returned group id is what both the validation and any new policy are
                        // tied to. An empty result ends the step here, before any policy is read
                        // or deleted.
                        _taskManager.WriteError($"Cannot create O365 group for MFA Enforcment. Org Id:'{org.Id}'.");
                        // Returning here also skips the membership sync, because there is no group
                        // id to sync.
                        return;
                    }

                    // Check for Conditional access rule (DELETE THE EXISTING ONE)
                    var mfaPolicyList = _microsoftOnlineServicesController.Value
                        .GetAllConditionalAccessPolicies(org.Id)
                        .Where(x => string.Equals(x.DisplayName, "CYNEDEX MFA Enforce", StringComparison.InvariantCultureIgnoreCase)).ToList();


                    // If even one matching policy passes validation against the current group,
                    // everything is left alone, duplicates included. Otherwise every matching
                    // policy is deleted first, so the new one never sits beside a stale one.
                    if (!mfaPolicyList.Exists(x => EmsSettingsHelper.ValidateMfaEnforceConditionalAccessPolicy(x, mfaGroupId, new string[0])))
                    {
                        // Runs only when no policy with the display name validates. For example,
                        // if two stale policies carry that name, both are deleted and one new
                        // policy is added, which leaves exactly one.
                        foreach (var policy in mfaPolicyList)
                        {
                            // Each policy is deleted by its own Id. If a delete throws, control
                            // goes to the catch below: the remaining policies stay in place, no
                            // new policy is added and the membership sync is skipped.
                            _microsoftOnlineServicesController.Value.DeleteConditionalAccessPolicy(org.Id, policy.Id);
                        }

                        //  1) exclude emergency access groups
                        AddConditionalAccessPolicy(org.Id,
                            EmsSettingsHelper.BuildMFAEnforceConditionalAccessPolicy(new List<string> { mfaGroupId },
                                new List<string>()));
                    }

                    // Membership is synced every run, even when the policy already existed,
                    // because users and levels change between runs.
                    _organizationController.Value.UpdateMFAGroupMembershipForConditionalAccessPolicy(org.Id, azureSecuritySettings, userEntraLevels);
                }
            }
            catch (Exception ex)
            {
                // The error kind is found by searching the exception text, including inner
                // exceptions. Security Defaults and Forbidden are tenant states the job cannot
                // change, so they are logged as warnings, not errors.
                if (ex.ToString().Contains("Security Defaults is enabled", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning($"Conditional Access Policy cannot be created because Security Defaults is enabled. Org Id:'{org.Id}'.");
                }
                else if (ex.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning($"Conditional Access Policy not authorized (tenant lacks premium license). Org Id:'{org.Id}'.");
                }
                else
                {
                    // Other failures are logged as errors together with the exception. The
                    // organization loop then goes on to the next step.
                    _taskManager.WriteError(ex, $"Error on update all settings for mfa Conditional Access Policy. Org Id:'{org.Id}'.");
                }
            }
        }

        /// <summary>
        /// This follows the same check, delete, create and sync order as the MFA policy. It differs
        /// in that the excluded users come from EmsSettingsBlockLegacyAuthenticationExcludeUsers,
        /// and only Forbidden is turned into a warning.
        /// </summary>
        private void CheckAndUpdateAllSettingsForBlockLegacyAuthenicationConditionalAccessPolicy(Providers.Base.HostedSolution.Organization org, OrganizationAzureSecuritySettings azureSecuritySettings)
        {
            // Uses the same guard as the MFA step: any non-zero MicrosoftOnlineServices service id
            // plus O365 setup, otherwise a silent return.
            try
            {
                var hasO365 = _packageController.Value.GetPackageServiceId(org.PackageId, "MicrosoftOnlineServices") != 0;
                if (hasO365 && _organizationController.Value.IsO365SettingsSetUp(org.Id))
                {
                    // Create Group
                    var blockLegacyAuthenicationGroupId = _microsoftOnlineServicesController.Value.CreateO365SecurityGroupIfNotExists(org.Id, "CYNEDEX Block Legacy Authentication Group", "CYNEDEX Block Legacy Authentication Group", "CYNEDEXBlockLegacyAuthentication");

                    // An empty group id ends the step with an error, before any policy is deleted
                    // or created.
                    if (string.IsNullOrWhiteSpace(blockLegacyAuthenicationGroupId))
                    {
                        _taskManager.WriteError($"Cannot create O365 group for Block Legacy Authentication. Org Id:'{org.Id}'.");
                        return;
                    }

                    // Check for Conditional access rule (DELETE THE EXISTING ONE)
                    var blockLegacyAuthenicationPolicyList = _microsoftOnlineServicesController.Value
                        .GetAllConditionalAccessPolicies(org.Id)
                        .Where(x => string.Equals(x.DisplayName, "CYNEDEX Block Legacy Authentication", StringComparison.InvariantCultureIgnoreCase)).ToList();


                    // Any on a List gives the same result as Exists. The validation receives only
                    // the policy and the group id, so the exclude users from the settings take
                    // effect only when a new policy is built below.
                    if (!blockLegacyAuthenicationPolicyList.Any(x => EmsSettingsHelper.ValidateBlockLegacyAuthenticationConditionalAccessPolicy(x, blockLegacyAuthenicationGroupId)))
                    {
                        foreach (var policy in blockLegacyAuthenicationPolicyList)
                        {
                            // Deletes every policy with this display name one by one, by Id,
                            // before the new policy is created.
                            _microsoftOnlineServicesController.Value.DeleteConditionalAccessPolicy(org.Id, policy.Id);
                        }

                        //  1) exclude emergency access groups
                        var excludeUsers = azureSecuritySettings.EmsSettingsBlockLegacyAuthenticationExcludeUsers ?? new();

                        // When the settings hold no exclude list, an empty collection of the same
                        // type is used, so the builder never gets null. The MFA step, by contrast,
                        // always builds its policy with an empty list.
                        AddConditionalAccessPolicy(org.Id, EmsSettingsHelper.BuildBlockLegacyAuthenticationConditionalAccessPolicy(new List<string> { blockLegacyAuthenicationGroupId }, excludeUsers));
                    }

                    // Membership is synced on every run, whether or not the policy was rebuilt,
                    // and it uses only the organization id and the settings.
                    _organizationController.Value.UpdateGroupMembershipForBlockLegacyAuthenticationConditionalAccessPolicy(org.Id, azureSecuritySettings);
                }
            }
            catch (Exception ex)
            {
                // Only Forbidden is turned into a warning here. A Security Defaults message falls
                // through to the error branch.
                if (ex.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning($"Block Legacy Authentication Conditional Access Policy not authorized (tenant lacks premium license). Org Id:'{org.Id}'.");
                }
                else
                {
                    _taskManager.WriteError(ex, $"Error on update all settings for Block Legacy Authentication Conditional Access Policy. Org Id:'{org.Id}'.");
                }
            }
        }

        // 5d
        private void VerifyLowRiskySignInRequireMfaPolicy(Providers.Base.HostedSolution.Organization org, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int>? accountIdsWithP2 = null)
        {
            // The guards below return early one at a time. The effect is the same silent return as
            // in the MFA step when the service or the O365 setup is missing.
            try
            {
                // This uses "> 0", while the MFA and legacy checks use "!= 0". For a negative
                // service id the two tests give different answers.
                var hasO365 = _packageController.Value.GetPackageServiceId(org.PackageId, "MicrosoftOnlineServices") > 0;
                if (!hasO365)
                {
                    return;
                }

                var organizationIsO365 = _organizationController.Value.IsO365SettingsSetUp(org.Id);
                if (!organizationIsO365)
                {
                    return;
                }

                // The hidden group name is passed as both the second and the third argument, and
                // the mail nickname comes from the same constants block. Each risk policy reads
                // its own constants block.
                var hiddenGroupId = _microsoftOnlineServicesController.Value.CreateO365SecurityGroupIfNotExists(
                    org.Id,
                    AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskySignInRequireMfa.AzureHiddenGroupName,
                    AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskySignInRequireMfa.AzureHiddenGroupName,
                    AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskySignInRequireMfa.AzureHiddenGroupMailNickName);

                // An empty group id stops the step with an error, before the exclude list or any
                // policy is read.
                if (string.IsNullOrWhiteSpace(hiddenGroupId))
                {
                    _taskManager.WriteError($"Cannot create O365 group for Low Risky Sign In - Re-Require MFA. Org Id:'{org.Id}'.");
                    return;
                }

                // Get Exclude Users
                var excludeUsers = azureSecuritySettings.IdentityProtectionLowRiskySignInRequireMfaExcludeUsers ?? Array.Empty<string>();

                // Check for Conditional access rule (DELETE THE EXISTING ONE)
                var policiesList = _microsoftOnlineServicesController.Value
                    .GetAllConditionalAccessPolicies(org.Id)
                    .Where(x => string.Equals(x.DisplayName, AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskySignInRequireMfa.PolicyName, StringComparison.InvariantCultureIgnoreCase)).ToList();

                // The policy is rebuilt only when none of the policies with this name validates
                // against the hidden group. This keeps a valid policy from being replaced on every
                // run.
                if (!policiesList.Exists(x => EmsSettingsHelper.ValidateIdentityProtectionLowRiskySignInRequireMfaPolicy(x, hiddenGroupId)))
                {
                    // For example, if one policy with this name exists but fails validation
                    // against the current hiddenGroupId, it is deleted here, and a single new
                    // policy for the current group and exclude list is created.
                    foreach (var policy in policiesList)
                    {
                        _microsoftOnlineServicesController.Value.DeleteConditionalAccessPolicy(org.Id, policy.Id);
                    }

                    // The create call goes through a retry of 5 attempts spaced 5 seconds apart.
                    // The old policies have already been deleted at this point, so if every
                    // attempt fails the tenant is left with no such policy until the next run.
                    AddConditionalAccessPolicy(org.Id,
                        EmsSettingsHelper.BuildIdentityProtectionLowRiskySignInRequireMfaPolicy(new[] { hiddenGroupId }, excludeUsers));
                }

                // The P2 account ids from the loop go to the membership update. When this method
                // is called with the default null, that update receives null.
                _organizationController.Value.UpdateGroupMembershipForLowRiskySignInRequireMfaConditionalAccessPolicy(org.Id, azureSecuritySettings, accountIdsWithP2);
            }
            catch (Exception ex)
            {
                // Neither branch rethrows, so the organization loop goes on to the next risk
                // policy.
                if (ex.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning($"Low Risky Sign In - Re-Require MFA Conditional Access Policy not authorized (tenant lacks premium license). Org Id:'{org.Id}'.");
                }
                else
                {
                    _taskManager.WriteError(ex, $"Error on update all settings for Low Risky Sign In - Re-Require MFA Conditional Access Policy. Org Id:'{org.Id}'.");
                }
            }
        }

        // 5e
        private void VerifyLowRiskyUserRequirePwChangePolicy(Providers.Base.HostedSolution.Organization org, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int>? accountIdsWithP2 = null)
        {
            // Follows the same guards, group, rebuild and membership order as the low-risk sign-in
            // step, but uses the password-change constants, exclude list, validator and builder.
            try
            {
                var hasO365 = _packageController.Value.GetPackageServiceId(org.PackageId, "MicrosoftOnlineServices") > 0;
                if (!hasO365)
                {
                    return;
                }

                var organizationIsO365 = _organizationController.Value.IsO365SettingsSetUp(org.Id);
                if (!organizationIsO365)
                {
                    return;
                }

                var hiddenGroupId = _microsoftOnlineServicesController.Value.CreateO365SecurityGroupIfNotExists(
                    org.Id,
                    AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskyUserRequirePwChange.AzureHiddenGroupName,
                    AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskyUserRequirePwChange.AzureHiddenGroupName,
                    AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskyUserRequirePwChange.AzureHiddenGroupMailNickName);

                // An empty group id ends this step with an error, before any policy is read.
                if (string.IsNullOrWhiteSpace(hiddenGroupId))
                {
                    _taskManager.WriteError($"Cannot create O365 group for Low Risky User - Require PW Change. Org Id:'{org.Id}'.");
                    return;
                }

                // Get Exclude Users
                var excludeUsers = azureSecuritySettings.IdentityProtectionLowRiskyUserRequirePwChangeExcludeUsers ?? Array.Empty<string>();

                // Check for Conditional access rule (DELETE THE EXISTING ONE)
                var policiesList = _microsoftOnlineServicesController.Value
                    .GetAllConditionalAccessPolicies(org.Id)
                    .Where(x => string.Equals(x.DisplayName, AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskyUserRequirePwChange.PolicyName, StringComparison.InvariantCultureIgnoreCase)).ToList();


                // Rebuild happens only when no policy with the password-change policy name
                // validates against hiddenGroupId. A valid policy is kept as it is.
                if (!policiesList.Exists(x => EmsSettingsHelper.ValidateIdentityProtectionLowRiskyUserRequirePwChangePolicy(x, hiddenGroupId)))
                {
                    foreach (var policy in policiesList)
                    {
                        _microsoftOnlineServicesController.Value.DeleteConditionalAccessPolicy(org.Id, policy.Id);
                    }

                    AddConditionalAccessPolicy(org.Id,
                        EmsSettingsHelper.BuildIdentityProtectionLowRiskyUserRequirePwChangePolicy(new[] { hiddenGroupId }, excludeUsers));
                }

                // Synced on every run, using the same P2 account ids that the other risk steps
                // receive.
                _organizationController.Value.UpdateGroupMembershipForLowRiskyUserRequirePwChangeConditionalAccessPolicy(org.Id, azureSecuritySettings, accountIdsWithP2);
            }
            catch (Exception ex)
            {
                // Forbidden becomes a warning and anything else an error. Neither is rethrown.
                if (ex.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning($"Low Risky User - Require PW Change Conditional Access Policy not authorized (tenant lacks premium license). Org Id:'{org.Id}'.");
                }
                else
                {
                    _taskManager.WriteError(ex, $"Error on update all settings for Low Risky User - Require PW Change Conditional Access Policy. Org Id:'{org.Id}'.");
                }
            }
        }

        // 5f
        private void VerifyMedHighRiskySignInBlockPolicy(Providers.Base.HostedSolution.Organization org, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int>? accountIdsWithP2 = null)
        {
            // Same sequence as the other risk steps, using the medium/high risky sign-in block
            // constants, exclude list, validator and builder.
            try
            {
                var hasO365 = _packageController.Value.GetPackageServiceId(org.PackageId, "MicrosoftOnlineServices") > 0;
                if (!hasO365)
                {
                    return;
                }

                var organizationIsO365 = _organizationController.Value.IsO365SettingsSetUp(org.Id);
                if (!organizationIsO365)
                {
                    return;
                }


                var hiddenGroupId = _microsoftOnlineServicesController.Value.CreateO365SecurityGroupIfNotExists(
                    org.Id,
                    AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskySignInBlock.AzureHiddenGroupName,
                    AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskySignInBlock.AzureHiddenGroupName,
                    AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskySignInBlock.AzureHiddenGroupMailNickName);

                // An empty group id ends this step with an error, before any policy is read.
                if (string.IsNullOrWhiteSpace(hiddenGroupId))
                {
                    _taskManager.WriteError($"Cannot create O365 group for Med/High Risky Sign In - Block. Org Id:'{org.Id}'.");
                    return;
                }

                // Get Exclude Users
                var excludeUsers = azureSecuritySettings.IdentityProtectionMedHighRiskySignInBlockExcludeUsers ?? Array.Empty<string>();

                // Check for Conditional access rule (DELETE THE EXISTING ONE)
                var policiesList = _microsoftOnlineServicesController.Value
                    .GetAllConditionalAccessPolicies(org.Id)
                    .Where(x => string.Equals(x.DisplayName, AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskySignInBlock.PolicyName, StringComparison.InvariantCultureIgnoreCase)).ToList();


                // Rebuild happens only when no policy with the sign-in block name validates
                // against hiddenGroupId.
                if (!policiesList.Exists(x => EmsSettingsHelper.ValidateIdentityProtectionMedHighRiskySignInBlockPolicy(x, hiddenGroupId)))
                {
                    foreach (var policy in policiesList)
                    {
                        _microsoftOnlineServicesController.Value.DeleteConditionalAccessPolicy(org.Id, policy.Id);
                    }

                    AddConditionalAccessPolicy(org.Id,
                        EmsSettingsHelper.BuildIdentityProtectionMedHighRiskySignInBlockPolicy(new[] { hiddenGroupId }, excludeUsers));
                }

                // Synced on every run, whether or not the policy was rebuilt.
                _organizationController.Value.UpdateGroupMembershipForMedHighRiskySignInBlockConditionalAccessPolicy(org.Id, azureSecuritySettings, accountIdsWithP2);
            }
            catch (Exception ex)
            {
                if (ex.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning($"Med/High Risky Sign In - Block Conditional Access Policy not authorized (tenant lacks premium license). Org Id:'{org.Id}'.");
                }
                else
                {
                    _taskManager.WriteError(ex, $"Error on update all settings for Med/High Risky Sign In - Block Conditional Access Policy. Org Id:'{org.Id}'.");
                }
            }
        }

        // 5g
        private void VerifyMedHighRiskyUserBlockPolicy(Providers.Base.HostedSolution.Organization org, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int>? accountIdsWithP2 = null)
        {
            // Same sequence as the other risk steps, using the medium/high risky user block
            // constants, exclude list, validator and builder.
            try
            {
                var hasO365 = _packageController.Value.GetPackageServiceId(org.PackageId, "MicrosoftOnlineServices") > 0;
                if (!hasO365)
                {
                    return;
                }

                var organizationIsO365 = _organizationController.Value.IsO365SettingsSetUp(org.Id);
                if (!organizationIsO365)
                {
                    return;
                }


                var hiddenGroupId = _microsoftOnlineServicesController.Value.CreateO365SecurityGroupIfNotExists(
                    org.Id,
                    AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskyUserBlock.AzureHiddenGroupName,
                    AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskyUserBlock.AzureHiddenGroupName,
                    AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskyUserBlock.AzureHiddenGroupMailNickName);

                // An empty group id ends this step with an error, before any policy is read.
                if (string.IsNullOrWhiteSpace(hiddenGroupId))
                {
                    _taskManager.WriteError($"Cannot create O365 group for Med/High Risky User - Block. Org Id:'{org.Id}'.");
                    return;
                }

                // Get Exclude Users
                var excludeUsers = azureSecuritySettings.IdentityProtectionMedHighRiskyUserBlockExcludeUsers ?? Array.Empty<string>();

                // Check for Conditional access rule (DELETE THE EXISTING ONE)
                var policiesList = _microsoftOnlineServicesController.Value
                    .GetAllConditionalAccessPolicies(org.Id)
                    .Where(x => string.Equals(x.DisplayName, AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskyUserBlock.PolicyName, StringComparison.InvariantCultureIgnoreCase)).ToList();


                // Rebuild happens only when no policy with the user block name validates against
                // hiddenGroupId.
                if (!policiesList.Exists(x => EmsSettingsHelper.ValidateIdentityProtectionMedHighRiskyUserBlockPolicy(x, hiddenGroupId)))
                {
                    foreach (var policy in policiesList)
                    {
                        _microsoftOnlineServicesController.Value.DeleteConditionalAccessPolicy(org.Id, policy.Id);
                    }

                    AddConditionalAccessPolicy(org.Id,
                        EmsSettingsHelper.BuildIdentityProtectionMedHighRiskyUserBlockPolicy(new[] { hiddenGroupId }, excludeUsers));
                }

                // Synced on every run, whether or not the policy was rebuilt.
                _organizationController.Value.UpdateGroupMembershipForMedHighRiskyUserBlockConditionalAccessPolicy(org.Id, azureSecuritySettings, accountIdsWithP2);
            }
            catch (Exception ex)
            {
                if (ex.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning($"Med/High Risky User - Block Conditional Access Policy not authorized (tenant lacks premium license). Org Id:'{org.Id}'.");
                }
                else
                {
                    _taskManager.WriteError(ex, $"Error on update all settings for Med/High Risky User - Block Conditional Access Policy. Org Id:'{org.Id}'.");
                }
            }
        }

        // 1c
        public void RunEnforceMfaForEntraIdFreeUsersForOrganization(Providers.Base.HostedSolution.Organization org, Dictionary<int, SecurityComplianceUserEntraAdLevel>? userEntraLevels = null)
        {
            // Written before the try and paired with the End line in finally, so every call writes
            // both lines, even when it returns early for a missing service or missing O365 setup.
            _taskManager.Write($"Start on run enforce MFA for Entra ID Free users. Org Id:'{org.Id}'.");

            try
            {
                var hasO365 = _packageController.Value.GetPackageServiceId(org.PackageId, "MicrosoftOnlineServices") > 0;
                if (!hasO365)
                {
                    return;
                }

                var organizationIsO365 = _organizationController.Value.IsO365SettingsSetUp(org.Id);
                if (!organizationIsO365)
                {
                    return;
                }

                // The levels may be null when this is called from outside the maintenance loop or
                // when the caller skipped the lookup, so they are loaded here in that case.
                if (userEntraLevels == null)
                {
                    // This lookup is inside the try, so if it fails the error is logged by the
                    // outer catch and no user is processed.
                    userEntraLevels = _securityComplianceService.Value.GetAllUserEntraAdLevels(org.Id);
                }

                // Only O365 accounts that are not opted out of MFA compliance are considered.
                var organizationUserAccounts = _organizationController.Value
                    .GetOrganizationAllUsersOptimized(org.Id)
                    .Where(x => x.IsO365Account && !x.ExcludeFromMFACompliance).ToList();

                // Registration data is fetched once for the whole organization and then matched by
                // UPN without regard to case, which avoids one call per user. A null result is
                // handled below through "?.".
                var userrRegDetails = _microsoftOnlineServicesController.Value.GetAADUsersStrongAuthenticationData(org.Id);

                // Each user is handled in its own try, so one user's failure does not stop the
                // others, except for the Forbidden case below.
                foreach (var user in organizationUserAccounts)
                {
                    try
                    {
                        // Users with no known Entra level are skipped rather than treated as Free.
                        if (!userEntraLevels.TryGetValue(user.AccountId, out var userEntraLevel))
                        {
                            // A user missing from the levels dictionary is skipped without a log
                            // line.
                            continue;
                        }

                        // Only users whose level is exactly EntraIDFree go on. Users at any other
                        // level are skipped without a log line.
                        if (userEntraLevel != SecurityComplianceUserEntraAdLevel.EntraIDFree)
                        {
                            continue;
                        }

                        // The current state is read through the compliance service with the whole
                        // account object. The change further down goes through the online services
                        // controller, using the Azure object id.
                        var userMfaState = _securityComplianceService.Value.GetUserMfaState(org.Id, user);
                        if (!userMfaState.HasValue)
                        {
                            _taskManager.WriteWarning($"User skipped because the actual MFA State could not be retrieved. Account Id: {user.AccountId}. UPN: {user.UserPrincipalName}.");
                            continue;
                        }

                        // Users who are already Enforced need no change and are skipped before any
                        // registration data is looked up.
                        if (userMfaState == SecurityComplianceUserMfaState.Enforced)
                        {
                            continue;
                        }

                        _taskManager.Write($"User {user.UserPrincipalName} has MFA State: {userMfaState}. Account Id: {user.AccountId}.");

                        // A missing registration record is only logged. ParseUserMfaCapable still
                        // gets the null, and the change below happens only if it reports Capable.
                        var aadUserRegistrationDetail = userrRegDetails?.FirstOrDefault(s => s.UserPrincipalName.EqualsCI(user.UserPrincipalName));
                        if (aadUserRegistrationDetail == null)
                        {
                            _taskManager.Write($"User registration details(MFA Capable data) do not exist. Account Id: {user.AccountId}. UPN: {user.UserPrincipalName}.");
                        }

                        // Capability is derived from the registration record matched above,
                        // whether or not one was found.
                        var userMfaCapable = EmsSettingsHelper.ParseUserMfaCapable(aadUserRegistrationDetail);
                        _taskManager.Write($"User {user.UserPrincipalName} has MFA Capable: {userMfaCapable}. Account Id: {user.AccountId}.");

                        // The change follows this table. Enabled and Capable becomes Enforced.
                        // Enabled and not Capable becomes Disabled. Disabled and Capable becomes
                        // Enforced. Disabled and not Capable stays as it is. Any other state
                        // leaves this null.
                        UserMfaStateEnum? newMfaState = null;

                        // Users who are Enabled but not capable are reset to Disabled. Once they
                        // become capable, a later run moves them from Disabled to Enforced.
                        if (userMfaState == SecurityComplianceUserMfaState.Enabled)
                        {
                            // The current state has type SecurityComplianceUserMfaState, while the
                            // new state is a UserMfaStateEnum, the type the update call takes.
                            newMfaState = userMfaCapable == SecurityComplianceUserMfaCapable.Capable
                                ? UserMfaStateEnum.Enforced
                                : UserMfaStateEnum.Disabled;
                        }
                        else if (userMfaState == SecurityComplianceUserMfaState.Disabled && userMfaCapable == SecurityComplianceUserMfaCapable.Capable)
                        {
                            newMfaState = UserMfaStateEnum.Enforced;
                        }

                        // No update call is made while this is null. For example, a Disabled user
                        // who is not Capable is left alone on each run until the registration data
                        // reports Capable.
                        if (newMfaState.HasValue)
                        {
                            _taskManager.Write($"Setting up user {user.UserPrincipalName} to the new MFA state: {newMfaState}. Account Id: {user.AccountId}.");
                            // The update is keyed by AzureObjectId. AccountId only appears in the
                            // log lines.
                            _microsoftOnlineServicesController.Value.UpdateUserMfaState(org.Id, user.AzureObjectId, newMfaState.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Forbidden means the tenant cannot change MFA at all, so the other users
                        // are skipped instead of each one failing in turn. Any other error affects
                        // only the current user.
                        if (ex.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase))
                        {
                            _taskManager.WriteWarning($"MFA enforcement not authorized (tenant lacks premium license), skipping remaining users. Org Id:'{org.Id}'.");
                            break;
                        }

                        // Any error other than Forbidden is logged with the user's UPN and account
                        // id, and the loop continues with the next user.
                        _taskManager.WriteError(ex, $"Error on run enforce MFA process for user {user.UserPrincipalName}. Account Id: {user.AccountId}. Org Id:'{org.Id}'.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside the per-user loop, such as the service, O365,
                // level, user list or registration lookups. From that point on, no user is
                // processed.
                _taskManager.WriteError(ex, $"Error on run enforce MFA for Entra ID Free users. Org Id:'{org.Id}'.");
            }
            finally
            {
                _taskManager.Write($"End on run enforce MFA for Entra ID Free users. Org Id:'{org.Id}'.");
            }
        }

        // 2d
        public void RunEnforceMfaForEntraIdGuestUsersForOrganization(Providers.Base.HostedSolution.Organization org)
        {
            // Uses the same Start/End pairing as the free-user run, with the End line in finally.
            _taskManager.Write($"Start on run enforce MFA for Entra ID Guest users. Org Id:'{org.Id}'.");

            try
            {
                // The same two guards as the free-user run: a positive MicrosoftOnlineServices
                // service id and O365 setup.
                var hasO365 = _packageController.Value.GetPackageServiceId(org.PackageId, "MicrosoftOnlineServices") > 0;
                if (!hasO365)
                {
                    return;
                }

                var organizationIsO365 = _organizationController.Value.IsO365SettingsSetUp(org.Id);
                if (!organizationIsO365)
                {
                    return;
                }

                // Guests come from the guest users controller, not from the organization's account
                // list. No Entra level filter and no ExcludeFromMFACompliance check apply, so
                // every returned guest is considered.
                var guestUsers = _guestUsersController.Value.GetGuestUsers(org.Id);
                // The result is read through Length, which makes it an array that the loop below
                // walks once.
                _taskManager.Write($"Guest Users Count: { guestUsers.Length }.");

                // Unlike the free-user run, state and registration data are fetched per guest, so
                // each guest costs up to three calls: state, registration data and the update.
                foreach (var user in guestUsers)
                {
                    try
                    {
                        // The object id is formatted as "D", the hyphenated GUID form with no
                        // braces, for every Graph-facing call on this guest.
                        var userMfaState = _microsoftOnlineServicesController.Value.GetUserMfaState(org.Id, user.ObjectId.ToString("D"));
                        if (!userMfaState.HasValue)
                        {
                            _taskManager.WriteWarning($"Guest user skipped because the actual MFA State could not be retrieved. AzureObjectId: {user.ObjectId}. UPN: {user.UserPrincipalName}.");
                            continue;
                        }

                        // Here the state is a UserMfaStateEnum read straight from the online
                        // services controller, the same type the update call takes.
                        if (userMfaState == UserMfaStateEnum.Enforced)
                        {
                            continue;
                        }

                        _taskManager.Write($"Guest user {user.UserPrincipalName} has MFA State: {userMfaState}. AzureObjectId: {user.ObjectId}. UPN: {user.UserPrincipalName}.");

                        // Registration data is requested for this guest alone. A null result is
                        // logged and still passed on to ParseUserMfaCapable.
                        var userRegistrationDetail = _microsoftOnlineServicesController.Value.GetAADUserStrongAuthenticationData(org.Id, user.ObjectId.ToString("D"));
                        if (userRegistrationDetail == null)
                        {
                            _taskManager.Write($"Guest user registration details(MFA Capable data) do not exist. AzureObjectId: {user.ObjectId}. UPN: {user.UserPrincipalName}.");
                        }

                        var userMfaCapable = EmsSettingsHelper.ParseUserMfaCapable(userRegistrationDetail);
                        _taskManager.Write($"Guest user {user.UserPrincipalName} has MFA Capable: {userMfaCapable}. AzureObjectId: {user.ObjectId}");

                        UserMfaStateEnum? newMfaState = null;

                        // Same transitions as for free users: Enabled becomes Enforced or Disabled
                        // depending on capability, and Disabled becomes Enforced only when
                        // Capable.
                        if (userMfaState == UserMfaStateEnum.Enabled)
                        {
                            newMfaState = userMfaCapable == SecurityComplianceUserMfaCapable.Capable
                                ? UserMfaStateEnum.Enforced
                                : UserMfaStateEnum.Disabled;
                        }
                        else if (userMfaState == UserMfaStateEnum.Disabled && userMfaCapable == SecurityComplianceUserMfaCapable.Capable)
                        {
                            newMfaState = UserMfaStateEnum.Enforced;
                        }

                        if (newMfaState.HasValue)
                        {
                            _taskManager.Write($"Setting up guest user {user.UserPrincipalName} to the new MFA state: {newMfaState}. AzureObjectId: {user.ObjectId}.");
                            // The update is keyed by the guest's object id in "D" form, the same
                            // id used for both reads above.
                            _microsoftOnlineServicesController.Value.UpdateUserMfaState(org.Id, user.ObjectId.ToString("D"), newMfaState.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Unlike the free-user loop, there is no Forbidden shortcut here, so each
                        // guest fails and is logged on its own.
                        _taskManager.WriteError(ex, $"Error on run enforce MFA process for guest user {user.UserPrincipalName}. AzureObjectId: {user.ObjectId}. Org Id:'{org.Id}'.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures in the guards or in the guest list lookup. In that case no
                // guest is processed.
                _taskManager.WriteError(ex, $"Error on run enforce MFA for Entra ID Guest users. Org Id:'{org.Id}'.");
            }
            finally
            {
                _taskManager.Write($"End on run enforce MFA for Entra ID Guest users. Org Id:'{org.Id}'.");
            }
        }

        /// <summary>
        /// A positive organization id limits the run to that single organization. Zero or a
        /// negative id covers every organization under the package, with the "true" flag passed to
        /// GetOrganizations.
        /// </summary>
        private IEnumerable<Providers.Base.HostedSolution.Organization> GetOrganizations(int packageId, int organizationId)
        {
            if (organizationId > 0)
            {
                // The single organization is fetched by its id alone, and packageId is not used on
                // this path.
                return new[] { _organizationController.Value.GetOrganization(organizationId) };
            }

            return _organizationController.Value.GetOrganizations(packageId, true);
        }

        /// <summary>
        /// itemId is the organization id at every call in this class.
        /// </summary>
        private void AddConditionalAccessPolicy(int itemId, AadConditionalAccessPolicy policy)
        {
            // Creation is tried up to 5 times with 5000 ms (5 s) between tries, to ride out brief
            // Graph failures. If the last attempt fails, the error propagates to the caller's
            // catch.
            Utils.RepeatingRunAttempts(5, 1000 * 5, () =>
            {
                // The same policy object is sent on each attempt.
                _microsoftOnlineServicesController.Value.AddConditionalAccessPolicy(itemId, policy);
            });
        }
    }
}
