/*
 * Manages delegated admin relationships between the partner and a hosted organization's Microsoft
 * 365 tenant, driven by the GDAP policy set stored in the AZURE_GDAP_POLICY user setting. Creating
 * a relationship and rebuilding its access assignments both go through ResolveEffectiveGdapPolicy,
 * which picks one policy by explicit name, organization default, role match or default flag, in
 * that order. Invitation letters are built from a mail template and sent to the package owner. The
 * existence checks compare active relationships against the policy set, and one of them caches its
 * answer in the organization's O365 settings. Most calls run inside a task-manager task, so
 * warnings and errors land in that task's log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Azure.AzureSecurity;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap;
using AdminRelationshipRequestAction = TalleRex.Providers.Base.MicrosoftOnlineServices.AdminRelationshipRequestAction;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// The policy set comes from the package user's AZURE_GDAP_POLICY setting, and the return
        /// value is whatever the service's create call returns.
        /// </summary>
        public DelegatedAdminRelationship CreateDelegatedAdminRelationship(int itemId, string policyName)
        {
            using (var task = _taskManager.StartTask(MicrosoftOnlineServices, nameof(CreateDelegatedAdminRelationship)))
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                var pacakge = _packageController.Value.GetPackage(org.PackageId);
                var gdapPolicy = new GdapPolicy(_userController.Value.GetUserSettings(pacakge.UserId, TalleRex.EnterpriseServer.Base.Users.UserSettings.AZURE_GDAP_POLICY));
                // No relationship is passed, so role matching is skipped and the order is:
                // policyName, then the organization default, then the policy flagged IsDefault,
                // then the first policy.
                var selectedPolicy = ResolveEffectiveGdapPolicy(itemId, gdapPolicy, null, policyName);

                // Given the fallback in ResolveEffectiveGdapPolicy, this is reached only when the
                // policy set holds no policies at all.
                if (selectedPolicy is null)
                {
                    _taskManager.WriteWarning($"No GDAP policy found for user {pacakge.UserId}");
                    throw new BusinessErrorException(new BusinessError[]
                    {
                        new BusinessError()
                        {
                            Code = "GDAP_POLICY_NOT_FOUND",
                            Message = "No GDAP policy found to create Delegated Admin Relationship."
                        }
                    });
                }

                // The list is used only to find a display name not already taken.
                var gdapRelationships = GetDelegatedAdminRelationships(false, false, false);
                var relationshipName = $"{selectedPolicy.PartnerName}-{org.OrganizationId}-gdap";
                var nameNumber = 1;
                // Finds the smallest free suffix, ignoring case and adding no separator: for
                // partner name "PartnerX" and organization "org1", if "PartnerX-org1-gdap1" and
                // "PartnerX-org1-gdap2" exist, nameNumber ends at 3.
                while (Array.Exists(gdapRelationships, element => element.DisplayName.Equals($"{relationshipName}{nameNumber}",
                                                                      StringComparison.OrdinalIgnoreCase)))
                {
                    nameNumber++;
                }
                // The tenant id must be set, since TenantId.Value below throws
                // InvalidOperationException when it has no value.
                var msolService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
                var relationship = new DelegatedAdminRelationship
                {
                    DisplayName = $"{relationshipName}{nameNumber}",
                    Duration = $"{selectedPolicy.Duration}",
                    Customer = new GdapCustomer
                    {
                        TenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture),
                        DisplayName = org.Name
                    },
                    AccessDetails = new AccessDetails()
                    {
                        UnifiedRoles = selectedPolicy.RoleDefinitionsIds.Select(r => new UnifiedRole() { RoleDefinitionId = r }).ToArray()
                    }
                };

                var response = msolService.CreateDelegatedAdminRelationship(relationship);

                // Logs the display name actually chosen, suffix included.
                _taskManager.Write($"{relationshipName}{nameNumber}");

                return response;
            }
        }

        /// <summary>
        /// Passing null roles means every access assignment of the resolved policy is recreated
        /// with that assignment's own role ids.
        /// </summary>
        public void CreateAdminRelationshipAccessAssignments(int itemId, DelegatedAdminRelationship relationship)
        {
            CreateAdminRelationshipAccessAssignments(itemId, relationship, null);
        }
        
        /// <summary>
        /// Passing the relationship's own roles limits creation to the admin agents group, which
        /// then gets all of the relationship's roles; AccessDetails itself is not null-checked.
        /// </summary>
        public void CreateAdminRelationshipAccessAssignmentsForDefault(int itemId, string tenantId, DelegatedAdminRelationship relationship)
        {
            ArgumentNullException.ThrowIfNull(relationship, nameof(relationship));
            CreateAdminRelationshipAccessAssignments(itemId, relationship, relationship.AccessDetails.UnifiedRoles);
        }

        /// <summary>
        /// Replaces the relationship's access assignments: all existing ones are deleted first,
        /// then new ones are created from the policy resolved with this relationship as the
        /// role-match candidate.
        /// </summary>
        private void CreateAdminRelationshipAccessAssignments(int itemId, DelegatedAdminRelationship relationship, UnifiedRole[] unifiedRoles)
        {
            using (var task = _taskManager.StartTask(MicrosoftOnlineServices, nameof(CreateAdminRelationshipAccessAssignments)))
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                var pacakge = _packageController.Value.GetPackage(org.PackageId);
                var gdapPolicy = new GdapPolicy(_userController.Value.GetUserSettings(pacakge.UserId, TalleRex.EnterpriseServer.Base.Users.UserSettings.AZURE_GDAP_POLICY));
                var selectedPolicy = ResolveEffectiveGdapPolicy(itemId, gdapPolicy, relationship, null);

                if (selectedPolicy is null)
                {
                    // Returns before any deletion, so existing assignments stay untouched when no
                    // policy resolves.
                    _taskManager.WriteWarning($"No GDAP policy found with roles matched for relationship {relationship.DisplayName}");
                    return;
                }

                var msolService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
             
                var existingAccessAssignments = msolService.GetAccessAssignments(relationship.Id);
                if (existingAccessAssignments.Any())
                {
                    // One call removes all assignments of the relationship; the loop below only
                    // logs, using the list fetched before the delete, and reports only the ones
                    // that were active.
                    msolService.DeleteAccessAssignments(relationship.Id);
                    foreach (var assignment in existingAccessAssignments.Where(a => a.Status.EqualsCI("active")))
                    {
                        _taskManager.Write($"Access assignment was deleted for group " + $"'{assignment.AccessContainer.AccessContainerName}'/{assignment.Status}/{assignment.Id}");
                    }
                }

                // With unifiedRoles null every policy assignment is kept; otherwise only the one
                // whose SecurityGroupId equals AdminAgentsGroupId, compared ignoring case.
                foreach (var assignment in selectedPolicy.AccessAssignments.Where(a => unifiedRoles is null || a.SecurityGroupId.EqualsCI(selectedPolicy.AdminAgentsGroupId)))
                {
                    var accessAssignment = new AccessAssignment()
                    {
                        AccessContainer = new AccessContainer
                        {
                            AccessContainerId = assignment.SecurityGroupId
                        },
                        AccessDetails = new AccessDetails
                        {
                            UnifiedRoles = unifiedRoles ?? assignment.RoleDefinitionsIds.Select(r => new UnifiedRole() { RoleDefinitionId = r }).ToArray()
                        }
                    };

                    // Each assignment is a separate call, so an exception partway leaves the
                    // earlier new ones created and the old ones already deleted.
                    msolService.CreateAccessAssignment(relationship.Id, accessAssignment);
                }
            }
        }

        /// <summary>
        /// Returns the first policy whose roles match the roles of the relationship.
        /// When no policy matches, the given policy is returned.
        /// </summary>
        /// <param name="relationship">Relationship that checked for matching with policy</param>
        /// <param name="gdapPolicy">Policy whose policies are checked</param>
        /// <returns>The matched policy, or the given policy when none matches</returns>
        public static GdapPolicy GetPolicyWithMatchedRoles(DelegatedAdminRelationship relationship, GdapPolicy gdapPolicy)
        {
            // Child policies are tried in the order AllPolicies yields them, and the first match
            // wins.
            foreach (var policy in gdapPolicy.AllPolicies)
            {
                if (CheckPolicyMatchForRelationshipRoles(relationship, policy)) 
                {
                    return policy; 
                }
            }
              
            // Returning the container object itself is the no-match signal that
            // ResolveEffectiveGdapPolicy tests by reference.
            return gdapPolicy;
        }

        /// <summary>
        /// Returns null only when AllPolicies is empty; any other case falls through to a default
        /// or first policy.
        /// </summary>
        public GdapPolicy ResolveEffectiveGdapPolicy(int itemId, GdapPolicy gdapPolicy, DelegatedAdminRelationship relationshipForRoleMatch = null, string explicitPolicyName = null)
        {
            if (!string.IsNullOrWhiteSpace(explicitPolicyName))
            {
                // A name that matches no policy is not an error; resolution just moves on to the
                // organization default.
                var byName = gdapPolicy.AllPolicies.FirstOrDefault(p => p.PolicyName.EqualsCI(explicitPolicyName));
                if (byName is not null)
                {
                    return byName;
                }
            }

            var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            // The null-conditional tolerates missing O365 settings for the item.
            if (!string.IsNullOrWhiteSpace(o365Settings?.DefaultGdapPolicyName))
            {
                var byOrgDefault = gdapPolicy.AllPolicies.FirstOrDefault(p => p.PolicyName.EqualsCI(o365Settings.DefaultGdapPolicyName));
                if (byOrgDefault is not null)
                {
                    return byOrgDefault;
                }
            }

            if (relationshipForRoleMatch is not null)
            {
                var policyFromRelationship = GetPolicyWithMatchedRoles(relationshipForRoleMatch, gdapPolicy);

                // The reference comparison with gdapPolicy tells a real match apart from
                // GetPolicyWithMatchedRoles' fallback return.
                if (policyFromRelationship != null && policyFromRelationship != gdapPolicy)
                {
                    return policyFromRelationship;
                }
            }

            // The IsDefault policy wins; without one, the first policy is used.
            return gdapPolicy.AllPolicies.FirstOrDefault(p => p.IsDefault) ?? gdapPolicy.AllPolicies.FirstOrDefault();
        }

        public string[] GetGdapPolicyNames()
        {
            // Policies are read from the settings of the SecurityContext.AdminId user, not from a
            // package owner.
            var settings = _userController.Value.GetUserSettings(SecurityContext.AdminId, TalleRex.EnterpriseServer.Base.Users.UserSettings.AZURE_GDAP_POLICY);
            var gdapPolicy = new GdapPolicy(settings);
            // OrderByDescending on a bool puts the IsDefault policies first and keeps the
            // remaining order; blank names are dropped after sorting.
            return gdapPolicy.AllPolicies
                .OrderByDescending(p => p.IsDefault)
                .Select(p => p.PolicyName)
                .Where(n => !string.IsNullOrWhiteSpace(n))
                .ToArray();
        }

        /// <summary>
        /// Uses the default Microsoft Online service rather than one tied to an organization item.
        /// </summary>
        public void CreateAdminRelationshipTerminateRequest(string relationshipId)
        {
            using (var task = _taskManager.StartTask(MicrosoftOnlineServices, nameof(CreateAdminRelationshipTerminateRequest)))
            {
                var defaultMsolServiceId = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();
                var msolService = GetMicrosoftOnlineServices(defaultMsolServiceId);

                msolService.CreateDelegatedAdminRelationshipRequest(relationshipId, AdminRelationshipRequestAction.TerminateRequest);
            }
        }

        /// <summary>
        /// Same default service as the terminate request, sending ApproveRequest instead.
        /// </summary>
        public void CreateAdminRelationshipApprovalRequest(string relationshipId)
        {
            using (var task = _taskManager.StartTask(MicrosoftOnlineServices, nameof(CreateAdminRelationshipApprovalRequest)))
            {
                var defaultMsolServiceId = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();
                var msolService = GetMicrosoftOnlineServices(defaultMsolServiceId);

                msolService.CreateDelegatedAdminRelationshipRequest(relationshipId, AdminRelationshipRequestAction.ApproveRequest);
            }
        }

        public void DeleteDelegatedAdminRelationship(int itemId, DelegatedAdminRelationship delegatedAdminRelationship)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, nameof(DeleteDelegatedAdminRelationship)))
            {
                // The settings out value is discarded; only the item's service is needed.
                var msolService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings _, itemId);
                msolService.DeleteDelegatedAdminRelationship(delegatedAdminRelationship);
            }
        }

        public void DeleteAccessAssignments(int itemId, string adminRelationshipId)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, nameof(DeleteAccessAssignments)))
            {
                var msolService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings _, itemId);
                msolService.DeleteAccessAssignments(adminRelationshipId);
            }
        }

        public DirectoryRole[] GetDirectoryRoles()
        {
            var defaultMsolServiceId = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();
            var msolService = GetMicrosoftOnlineServices(defaultMsolServiceId);
            // Reads directory roles through the default service, independent of any organization.
            return msolService.GetDirectoryRoles();
        }

        public AccessAssignment[] GetAccessAssignments(string adminRelationshipId)
        {
            var defaultMsolServiceId = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();
            var msolService = GetMicrosoftOnlineServices(defaultMsolServiceId);
            // Only assignments whose Status is "active", ignoring case, are returned.
            var assignments = msolService.GetAccessAssignments(adminRelationshipId)
                .Where(a => a.Status.EqualsCI("active"))
                .ToArray();
            return assignments;
        }

        public void SendAdminRelationshipInvitation(int itemId, string adminRelationshipId)
        {
            // With a null portal URL no password link is generated, so ShowPasswordLink ends
            // false.
            SendAdminRelationshipInvitation(itemId, adminRelationshipId, null, 0);
        }

        public void SendAdminRelationshipInvitation(int itemId, string adminRelationshipId, Uri basePortalUrl, int passwordId)
        {
            // The task is logged under the name "SendAdminRelationshipInvitationLetter", not the
            // method name.
            using (var task = _taskManager.StartTask(MicrosoftOnlineServices, "SendAdminRelationshipInvitationLetter"))
            {
                try
                {
                    var organization = _organizationController.Value.GetOrganization(itemId, false);

                    var owner = _packageController.Value.GetPackageOwner(organization.PackageId);
                    var template = _userController.Value
                        .GetMailTemplate(owner.UserId, "AdminRelationshipInvitationLetter");
                    var from = template.From;
                    var cc = template.CC;
                    var subject = template.Subject;
                    var priority = template.Priority;
                    // The owner's HtmlMail flag chooses the body here and is passed again to
                    // SendMessage, so format and body agree.
                    var body = owner.HtmlMail ? template.HtmlBody : template.TextBody;

                    // The access-token link covers just the one passwordId and is built only when
                    // basePortalUrl is supplied.
                    var url = (basePortalUrl is null) ? string.Empty
                        : _systemController.Value.GeneratePasswordsListAccessTokenLink(owner.UserId, new() { passwordId }, basePortalUrl.ToString(), owner.Email);

                    var templateData = new AdminRelationshipInvitationLetter
                    {
                        User = owner,
                        Customer = owner.CompanyName,
                        Organization = organization,
                        InvitationLink = $"https://admin.microsoft.com/AdminPortal/Home#/partners/invitation/granularAdminRelationships/{adminRelationshipId}",
                        PasswordLink = url,
                        ShowPasswordLink = url != string.Empty
                    };

                    // Provider title and logo URL are added to the hashtable before evaluation, so
                    // both subject and body can use them.
                    var templateHashtable = templateData.GetTemplateHashtable(_userController.Value, _organizationController.Value);
                    templateHashtable.AddProviderTitle(owner.Id);

                    templateHashtable.AddLogoUrl(owner.Id);
                    subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
                    body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

                    {
                        // The letter goes only to the owner's email, with the template's From and
                        // CC.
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
                }
                catch (Exception ex)
                {
                    // The failure is recorded in the task log and then rethrown unchanged.
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public bool CheckPolicyMatchRelationshipExistsWithSaving(int itemId)
        {
            // Passing false skips the cached value, so the check is always recomputed and its
            // result stored.
            return PolicyMatchRelationshipExists(itemId, false);
        }

        public bool PolicyMatchRelationshipExists(int itemId, bool useSavedValue)
        {
            var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            if (!o365Settings.TenantId.HasValue)
            {
                // With no tenant id there is nothing to compare, so this reports true and stores
                // nothing.
                return true;
            }

            if (useSavedValue)
            {
                // Only a cached true short-circuits; a cached false is still recomputed.
                if (o365Settings.GdapRelationshipsPolicyMatched.HasValue)
                {
                    if (o365Settings.GdapRelationshipsPolicyMatched.Value)
                    {
                        return true;
                    }
                }
            }

            var delegatedAdminRelationships = GetAllActiveRelationships(itemId);

            var org = _organizationController.Value.GetOrganization(itemId);
            var pacakge = _packageController.Value.GetPackage(org.PackageId);
            var systemGdapSettings = _userController.Value.GetUserSettings(pacakge.UserId, TalleRex.EnterpriseServer.Base.Users.UserSettings.AZURE_GDAP_POLICY);
            var gdapPolicy = new GdapPolicy(systemGdapSettings);

            // Uses CheckPolicyMatchForAdminRelationship, a different matcher from the roles-only
            // check in RelationshipWithPolicyMatchRolesExists.
            var relationshipExist = delegatedAdminRelationships.Exists(relationship => CheckPolicyMatchForAdminRelationship(relationship, gdapPolicy));

            // Settings are written only when the cached value is unset or differs, so an unchanged
            // result causes no update call.
            if (o365Settings.GdapRelationshipsPolicyMatched == null || o365Settings.GdapRelationshipsPolicyMatched.Value != relationshipExist)
            {
                // The stored value is what later calls with useSavedValue true read back.
                o365Settings.GdapRelationshipsPolicyMatched = relationshipExist;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
            }

            return relationshipExist;
        }

        public bool RelationshipWithPolicyMatchRolesExists(int itemId)
        {
            var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            // Unlike PolicyMatchRelationshipExists, a missing tenant id yields false here, and
            // nothing is cached.
            if (!o365Settings.TenantId.HasValue)
            {
                return false;
            }

            var delegatedAdminRelationships = GetAllActiveRelationships(itemId);

            var org = _organizationController.Value.GetOrganization(itemId);
            var pacakge = _packageController.Value.GetPackage(org.PackageId);
            var systemGdapSettings = _userController.Value.GetUserSettings(pacakge.UserId, TalleRex.EnterpriseServer.Base.Users.UserSettings.AZURE_GDAP_POLICY);
            var gdapPolicy = new GdapPolicy(systemGdapSettings);

            // True when any active relationship's roles match the policy set, as decided by
            // CheckPolicyMatchForRelationshipRoles.
            var relationshipExist = delegatedAdminRelationships.Exists(relationship => CheckPolicyMatchForRelationshipRoles(relationship, gdapPolicy));
            
            return relationshipExist;
         }

        private List<DelegatedAdminRelationship> GetAllActiveRelationships(int itemId)
        {
            // Keeps only relationships whose StatusType is Active; an empty list makes both
            // existence checks return false.
            return GetDelegatedAdminRelationshipsForOrg(itemId)
                .Where(r => r.StatusType == DelegatedAdminRelationshipStatus.Active)
                .ToList();
        }
    }
}
