/*
 * Exposes HTTP POST endpoints for Microsoft 365 backup policies, inclusion rules, restores,
 * billing and reports, plus Microsoft product, subscription and offer lookups, as one part of a
 * partial controller class. Every action carries a PeerRolesSecurity attribute that pairs a
 * permission with an access level (Read, Create, Full or Administrate), or grants unrestricted
 * access by name. Most actions pass their arguments unchanged to one of four injected controllers
 * and return what it returns. Backup actions take an itemId marked with the OrgItemId parameter
 * attribute, and many also address a policy by workload name plus policy id. Only the hosting-plan
 * lookup and the two O365 offer lookups do work of their own: the first filters by caller for
 * non-administrators, and the offer lookups route the offer list through ForCaller first.
 */
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Azure;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers;

public partial class esMicrosoftOnlineServicesController : ControllerBase
{
    #region AzureBackups (M365 Properties)
    /// <summary>
    /// Needs Full access on the backups permission; additions are passed as resource ids and
    /// removals as unit ids, so the two arrays hold different kinds of identifier.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupPolicyChangeResult UpdateM365BackupPolicyUnits([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, string workloadName, string policyId, string[] addResourceIds, string[] removeUnitIds)
        => _microsoftOnlineServicesController.UpdateM365BackupPolicyUnits(itemId, workloadName, policyId, addResourceIds, removeUnitIds);

    /// <summary>
    /// Protects a batch of resources under one policy in a single call, with Full access;
    /// displayName travels alongside the resource ids, and the result type is the same
    /// policy-change result as the single-policy edits above.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupPolicyChangeResult BulkProtectM365BackupUnits([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, string workloadName, string policyId, string displayName, string[] resourceIds)
        => _microsoftOnlineServicesController.BulkProtectM365BackupUnits(itemId, workloadName, policyId, displayName, resourceIds);

    /// <summary>
    /// Read-only status lookup for a bulk job, guarded by the separate View permission rather than
    /// the backups edit permission; the jobId is paired with the same workload and policy ids used
    /// to start the job.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackupsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupPolicyChangeResult GetM365BackupBulkJobStatus([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, string workloadName, string policyId, string jobId)
        => _microsoftOnlineServicesController.GetM365BackupBulkJobStatus(itemId, workloadName, policyId, jobId);

    /// <summary>
    /// The only action in this region that asks for Create access; the rule is passed as a raw
    /// expression string together with the policy it belongs to.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Create)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupRuleResult CreateM365BackupInclusionRule([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, string workloadName, string policyId, string expression)
        => _microsoftOnlineServicesController.CreateM365BackupInclusionRule(itemId, workloadName, policyId, expression);

    /// <summary>
    /// Requires Administrate access, while the matching activate action further down needs only
    /// Full, so granting Full alone lets a role activate but not deactivate a policy.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Administrate)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupPolicyChangeResult DeactivateM365BackupPolicy([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, string workloadName, string policyId)
        => _microsoftOnlineServicesController.DeactivateM365BackupPolicy(itemId, workloadName, policyId);

    /// <summary>
    /// Replaces the expression of an existing rule, identified by policy id plus rule id, and needs
    /// Full access rather than the Create access used when adding a rule.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupRuleResult UpdateM365BackupInclusionRule(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        string workloadName,
        string policyId,
        string ruleId,
        string expression)
        => _microsoftOnlineServicesController.UpdateM365BackupInclusionRule(itemId, workloadName, policyId, ruleId, expression);

    /// <summary>
    /// Requires Administrate access; both flags are forwarded as given, one choosing whether items
    /// enrolled through the rule are unprotected and the other carrying the caller's confirmation
    /// of the delete.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Administrate)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupRuleResult DeleteM365BackupInclusionRule(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        string workloadName,
        string policyId,
        string ruleId,
        bool unprotectEnrolledItems,
        bool confirmDeletion)
        => _microsoftOnlineServicesController.DeleteM365BackupInclusionRule(itemId, workloadName, policyId, ruleId, unprotectEnrolledItems, confirmDeletion);

    /// <summary>
    /// Renaming changes only the display name of a policy addressed by workload and id, and it
    /// needs Full access.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupPolicyChangeResult RenameM365BackupPolicy(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        string workloadName,
        string policyId,
        string displayName)
        => _microsoftOnlineServicesController.RenameM365BackupPolicy(itemId, workloadName, policyId, displayName);

    /// <summary>
    /// Administrate access is needed to delete a policy, and confirmDeletion is handed on
    /// unchanged, so any check that the flag is set happens in the called controller.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Administrate)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupPolicyChangeResult DeleteM365BackupPolicy(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        string workloadName,
        string policyId,
        bool confirmDeletion)
        => _microsoftOnlineServicesController.DeleteM365BackupPolicy(itemId, workloadName, policyId, confirmDeletion);

    /// <summary>
    /// Counterpart of the deactivate action above, but granted at the lower Full level.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupPolicyChangeResult ActivateM365BackupPolicy([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, string workloadName, string policyId)
        => _microsoftOnlineServicesController.ActivateM365BackupPolicy(itemId, workloadName, policyId);

    /// <summary>
    /// Read-only check scoped only to the organization item, with no workload or policy, under the
    /// View permission.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackupsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupPreflightResult CheckM365BackupPreflight([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        => _microsoftOnlineServicesController.CheckM365BackupPreflight(itemId);

    /// <summary>
    /// Reports takeover progress for the organization item; ResumeM365BackupTakeover below is the
    /// write-side action on the same takeover and needs Full access.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackupsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupTakeoverProgress GetM365BackupTakeoverProgress([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        => _microsoftOnlineServicesController.GetM365BackupTakeoverProgress(itemId);

    /// <summary>
    /// Read-only listing of billing policies; the same result type is returned by
    /// ProvisionM365BackupBillingPolicy, which creates one.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackupsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupBillingPolicyResult GetM365BackupBillingPolicies([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        => _microsoftOnlineServicesController.GetM365BackupBillingPolicies(itemId);

    /// <summary>
    /// Lists sites for the organization item under the View permission.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackupsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupSiteListResult GetM365BackupSites([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        => _microsoftOnlineServicesController.GetM365BackupSites(itemId);

    /// <summary>
    /// Returns directory groups as OrganizationSecurityGroup objects rather than a backup-specific
    /// result type.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackupsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public OrganizationSecurityGroup[] GetM365BackupDirectoryGroups([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        => _microsoftOnlineServicesController.GetM365BackupDirectoryGroups(itemId);

    /// <summary>
    /// Needs Full access; the authorization code and redirect URI are forwarded together with the
    /// recipient email, so the redirect URI passed here must be the one the code was issued for if
    /// the called controller redeems it.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupNotificationEnrolmentResult EnrolM365BackupNotificationRecipient(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        string authCode,
        string redirectUri,
        string email)
        => _microsoftOnlineServicesController.EnrolM365BackupNotificationRecipient(itemId, authCode, redirectUri, email);

    /// <summary>
    /// Resumes the takeover whose progress GetM365BackupTakeoverProgress reports; it takes only the
    /// organization item.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupTakeoverResult ResumeM365BackupTakeover([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        => _microsoftOnlineServicesController.ResumeM365BackupTakeover(itemId);

    /// <summary>
    /// Needs Full access; the Azure subscription id, resource group and region are forwarded
    /// unchanged.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupBillingPolicyResult ProvisionM365BackupBillingPolicy(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        string subscriptionId,
        string resourceGroup,
        string region)
        => _microsoftOnlineServicesController.ProvisionM365BackupBillingPolicy(itemId, subscriptionId, resourceGroup, region);

    /// <summary>
    /// Enables the billing service for the organization item and reports through the onboarding
    /// result type, which ReactivateM365BackupPolicies below shares.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupOnboardingResult EnableM365BackupBillingService([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        => _microsoftOnlineServicesController.EnableM365BackupBillingService(itemId);

    /// <summary>
    /// Takes no policy id, so it works on the policies of the whole organization item, with Full
    /// access.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupOnboardingResult ReactivateM365BackupPolicies([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        => _microsoftOnlineServicesController.ReactivateM365BackupPolicies(itemId);

    /// <summary>
    /// Uses the backups permission at Read level instead of the View permission used by the other
    /// read actions, so roles with View alone cannot call it; it accepts several protection units
    /// and a time window plus a preference string.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupRestorePointSearch SearchM365BackupRestorePoints(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        string[] protectionUnitIds,
        DateTime startDateTime,
        DateTime endDateTime,
        string preference)
        => _microsoftOnlineServicesController.SearchM365BackupRestorePoints(itemId, protectionUnitIds, startDateTime, endDateTime, preference);

    /// <summary>
    /// Unlike the search above it takes a single protection unit and a query expression, is not
    /// marked AiExposed, and needs Read on the backups permission.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupRestorePointSearch BrowseM365BackupRestorePoints(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        string protectionUnitId,
        DateTime startDateTime,
        DateTime endDateTime,
        string queryExpression)
        => _microsoftOnlineServicesController.BrowseM365BackupRestorePoints(itemId, protectionUnitId, startDateTime, endDateTime, queryExpression);

    /// <summary>
    /// Starts a restore from one or more restore points; destinationType and activate are passed
    /// through, and the session object returned is the one later looked up by id.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupRestoreSession StartM365BackupRestore(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        string workloadName,
        string[] restorePointIds,
        string destinationType,
        bool activate)
        => _microsoftOnlineServicesController.StartM365BackupRestore(itemId, workloadName, restorePointIds, destinationType, activate);

    /// <summary>
    /// Granular variant that takes a single restore point plus a searchResponseId, so a prior
    /// search that produced that response id is expected to exist.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackups, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupRestoreSession StartM365BackupGranularRestore(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        string workloadName,
        string restorePointId,
        string searchResponseId,
        string destinationType,
        bool activate)
        => _microsoftOnlineServicesController.StartM365BackupGranularRestore(itemId, workloadName, restorePointId, searchResponseId, destinationType, activate);

    /// <summary>
    /// Looks up one restore session by workload and session id, under the View permission at Read
    /// level.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackupsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupRestoreSession GetM365BackupRestoreSession(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        string workloadName,
        string restoreSessionId)
        => _microsoftOnlineServicesController.GetM365BackupRestoreSession(itemId, workloadName, restoreSessionId);

    /// <summary>
    /// Lists restore sessions for the organization item with no filter parameters.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackupsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public Providers.Base.MicrosoftOnlineServices.AzureBackups.M365BackupRestoreSessionList GetM365BackupRestoreSessions(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        => _microsoftOnlineServicesController.GetM365BackupRestoreSessions(itemId);

    /// <summary>
    /// Returns report events between start and end as passed; no bounds checking happens at this
    /// layer.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackupsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public BackupReportEvent[] GetM365BackupReportEvents(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        DateTime start,
        DateTime end)
        => _microsoftOnlineServicesController.GetM365BackupReportEvents(itemId, start, end);

    /// <summary>
    /// Returns an untyped DataTable for one date; result is nullable and forwarded as is, so null
    /// is passed through rather than replaced by a default.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesAzureBackupsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public DataTable GetM365BackupReportObjectsByDate(
        [PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId,
        DateTime date,
        int? result)
        => _microsoftOnlineServicesController.GetM365BackupReportObjectsByDate(itemId, date, result);
    #endregion (M365 Properties)

    #region Microsoft Content/Products
    /// <summary>
    /// Guarded by the NoAccess permission at Read level and takes no organization item, so it is
    /// not tied to any organization.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.NoAccess, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public List<MicrosoftProduct> GetMicrosoftProducts()
    {
        // Delegates to the products controller rather than the online services controller used by
        // the backup actions.
        return _microsoftProductsController.GetMicrosoftProducts();
    }

    /// <summary>
    /// Returns the service plans of the product whose id is passed, with the same NoAccess Read
    /// guard as the product list.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.NoAccess, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public List<MicrosoftProductServicePlan> GetProductServicePlans(string id)
    {
        return _microsoftProductsController.GetProductServicePlans(id);
    }

    /// <summary>
    /// Needs Full access under NoAccess and returns nothing, so callers get no result object from
    /// the import.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.NoAccess, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full)]
    public void ImportMicrosoftProductsFromInternet()
    {
        _microsoftProductsController.ImportMicrosoftProductsFromInternet();
    }
    #endregion Microsoft Content/Products

    #region Microsoft Subscriptions
    /// <summary>
    /// Subscription lookup guarded by the O365 licenses permission at Read level, served by the
    /// licenses controller.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.MicrosoftOnlineServicesMicrosoftO365Licenses, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public MosSubscription[] GetMosSubscriptions([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId)
        => _office365LicensesController.GetMosSubscriptions(itemId);

    /// <summary>
    /// Uses UnrestrictedAccess instead of a permission check; itemId still carries the OrgItemId
    /// marker, and activeSubscriptionsOnly is passed to the licenses controller.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.UnrestrictedAccess("GetMosSubscriptionsSimplify")]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public MosSubscription[] GetMosSubscriptionsSimplify([PeerRolesSecurity.ParameterAttributes.OrgItemId] int itemId, bool activeSubscriptionsOnly)
        => _office365LicensesController.GetMosSubscriptionsSimplify(itemId, activeSubscriptionsOnly);

    /// <summary>
    /// Carries two stacked Access attributes, one on AzureSubscriptions and one on NoAccess, both
    /// at Read level.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.AzureSubscriptions, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [PeerRolesSecurity.Access(PeerPerm.NoAccess, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public AzureOffer[] GetAzureOffers()
    {
        return _azureSubscriptionsController.GetAzureOffers();
    }

    /// <summary>
    /// The public action name GetAzureOfferById differs from the called method GetAzureOffer; the
    /// offer id is forwarded unchanged.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.NoAccess, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public AzureOffer GetAzureOfferById(string offerId)
    {
        return _azureSubscriptionsController.GetAzureOffer(offerId);
    }

    /// <summary>
    /// Needs Full access and also restricts AccountTypes to PeerAdminAccountAccess; offerIdBefore
    /// is forwarded with the edited offer, allowing the called controller to locate the existing
    /// offer under its previous id.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.NoAccess, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Full, AccountTypes = TalleRex.Base.Access.PeerPermContext.PeerAdminAccountAccess)]
    public ResultObject UpdateAzureOffer(AzureOffer offer, string offerIdBefore)
    {
        return _azureSubscriptionsController.UpdateAzureOffer(offer, offerIdBefore);
    }

    /// <summary>
    /// Returns the generated spreadsheet as a raw byte array built from the given filter.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.NoAccess, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    public byte[] GetO365OffersExcelData(O365OffersFilter filter)
    {
        return _office365LicensesController.GetO365OffersExcelData(filter);
    }

    /// <summary>
    /// Non-administrators get a filtered copy of the plans returned by the licenses controller;
    /// administrators get that array unchanged.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.NoAccess, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public HostingPlanInfo[] GetHostingPlansForO365Offer(string offerId)
    {
        var ret = _office365LicensesController.GetHostingPlansForO365Offer(offerId);
        // The caller check is made after the lookup, so the full list is always fetched and
        // trimmed here.
        if (!_securityContext.IsAdministrator)
        {
            // A plan is kept only if its UserId is non-zero and the caller has access to that
            // user; for plans with UserId 0, 5 and 9 where the caller can reach user 5 only, the
            // result holds just the plan for 5, and a plan with UserId 0 is dropped before
            // HasAccessToUserId is called.
            return [.. ret.Where(p => p.UserId != 0 && _securityContext.HasAccessToUserId(p.UserId))];
        }
        // Reached only by administrators, and returns the same array instance that came from the
        // licenses controller.
        return ret;
    }

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.NoAccess, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public O365Offer[] GetO365Offers()
    {
        // The offer list from the online services controller is passed through ForCaller before it
        // is returned.
        return ForCaller(_microsoftOnlineServicesController.GetO365Offers());
    }

    /// <summary>
    /// Builds the same ForCaller offer list as GetO365Offers and hands it to the licenses
    /// controller with the filter arguments; the nullable forSale and boundToAddon flags are
    /// forwarded as given, null included.
    /// </summary>
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.NoAccess, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
    [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
    public O365OfferLite[] GetO365OffersFiltered(string[] offerIds, string productId, string skuId, string tag, bool? forSale, bool? boundToAddon)
        => _office365LicensesController.GetO365OffersFiltered(ForCaller(_microsoftOnlineServicesController.GetO365Offers()), offerIds, productId, skuId, tag, forSale, boundToAddon);
    #endregion Microsoft Subscriptions
}
