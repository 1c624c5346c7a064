/*
 * Declares Mapperly mapping methods that convert in both directions between database entity
 * classes and the Teams, privileged access, PIM and related domain types; the Mapperly source
 * generator supplies the bodies of these partial methods. Properties are paired by name unless a
 * MapProperty attribute pairs two differently spelled names, and a renamed property carries
 * mirrored attributes on both directions, so a rename has to be updated in both. NotNullIfNotNull
 * lets callers treat the result as non-null whenever the argument is non-null. A private Assign
 * helper either refills an existing collection in place or hands a new value to a setter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Riok.Mapperly.Abstractions;
using PrivilegedAccessManagementRequest = TalleRex.EnterpriseServer.Base.HostedSolution.PrivilegedAccessManagementRequest;

namespace TalleRex.EnterpriseServer.Code.Mapper;

#pragma warning disable CS8981 // Namenstypen sollten nicht ausschließlich aus Buchstaben in Kleinschreibung bestehen. Falls Sie mehrere aufeinanderfolgende Wörter darstellen möchten, ziehen Sie die Trennung durch Unterstriche oder die Verwendung der Pascal-Groß-/Kleinschreibung in Betracht.
public static partial class EsMapper
{
    #pragma warning disable CS8770
    #pragma warning disable CS8767
    #pragma warning disable CS8603
    #pragma warning disable CS8602
    /// <summary>
    /// The entity's TeamsOnlinePstnUsages becomes OnlinePstnUsages on the provider policy; all
    /// other properties pair by identical name.
    /// </summary>
    [MapProperty(nameof(source.TeamsOnlinePstnUsages), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.OnlineVoiceRoutingPolicy.OnlinePstnUsages))]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.OnlineVoiceRoutingPolicy? ToOnlineVoiceRoutingPolicy(TeamsOnlineVoiceRoutingPoliciesEntity? source);

    /// <summary>
    /// Mirrors the attribute on ToOnlineVoiceRoutingPolicy, so a round trip keeps the PSTN usages.
    /// </summary>
    [MapProperty(nameof(source.OnlinePstnUsages), nameof(TeamsOnlineVoiceRoutingPoliciesEntity.TeamsOnlinePstnUsages))]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial TeamsOnlineVoiceRoutingPoliciesEntity? ToTeamsOnlineVoiceRoutingPoliciesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.OnlineVoiceRoutingPolicy? source);

    /// <summary>
    /// With no attributes, only properties whose names match exactly are copied; a target property
    /// with no same-named source keeps its default value.
    /// </summary>
    [return: NotNullIfNotNull(nameof(source))]
    public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUser? ToTeamsUser(TeamsUsersEntity? source);

    [return: NotNullIfNotNull(nameof(source))]
    public static partial TeamsUsersEntity? ToTeamsUsersEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUser? source);

    /// <summary>
    /// Twelve plural entity properties map onto singular policy properties of the plan, for example
    /// TeamsDialPlans to DialPlan. Because of `this`, it can be called as an extension on an entity
    /// instance.
    /// </summary>
    [MapProperty(nameof(source.TeamsMeetingPolicies), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan.MeetingPolicy))]
    [MapProperty(nameof(source.TeamsMessagingPolicies), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan.MessagingPolicy))]
    [MapProperty(nameof(source.TeamsMeetingBroadcastPolicies), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan.MeetingBroadcastPolicy))]
    [MapProperty(nameof(source.TeamsCallParkPolicies), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan.CallParkPolicy))]
    [MapProperty(nameof(source.TeamsCallingPolicies), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan.CallingPolicy))]
    [MapProperty(nameof(source.TeamsCallerIdPolicies), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan.CallerIdPolicy))]
    [MapProperty(nameof(source.TeamsChannelsPolicies), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan.ChannelsPolicy))]
    [MapProperty(nameof(source.TeamsUpdateManagementPolicies), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan.UpdateManagementPolicy))]
    [MapProperty(nameof(source.TeamsEmergencyCallingPolicies), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan.EmergencyCallingPolicy))]
    [MapProperty(nameof(source.TeamsDialPlans), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan.DialPlan))]
    [MapProperty(nameof(source.TeamsOnlineVoiceRoutingPolicies), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan.OnlineVoiceRoutingPolicy))]
    [MapProperty(nameof(source.TeamsEmergencyCallRoutingPolicies), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan.EmergencyCallRoutingPolicy))]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan? ToTeamsUserPlan(this TeamsUserPlansEntity? source);

    /// <summary>
    /// Reverses the twelve pairings of ToTeamsUserPlan, listed here in alphabetical order of the
    /// source name; a policy added to one list and not the other would be lost on the way back.
    /// </summary>
    [MapProperty(nameof(source.CallParkPolicy), nameof(TeamsUserPlansEntity.TeamsCallParkPolicies))]
    [MapProperty(nameof(source.CallerIdPolicy), nameof(TeamsUserPlansEntity.TeamsCallerIdPolicies))]
    [MapProperty(nameof(source.CallingPolicy), nameof(TeamsUserPlansEntity.TeamsCallingPolicies))]
    [MapProperty(nameof(source.ChannelsPolicy), nameof(TeamsUserPlansEntity.TeamsChannelsPolicies))]
    [MapProperty(nameof(source.DialPlan), nameof(TeamsUserPlansEntity.TeamsDialPlans))]
    [MapProperty(nameof(source.EmergencyCallRoutingPolicy), nameof(TeamsUserPlansEntity.TeamsEmergencyCallRoutingPolicies))]
    [MapProperty(nameof(source.EmergencyCallingPolicy), nameof(TeamsUserPlansEntity.TeamsEmergencyCallingPolicies))]
    [MapProperty(nameof(source.MeetingBroadcastPolicy), nameof(TeamsUserPlansEntity.TeamsMeetingBroadcastPolicies))]
    [MapProperty(nameof(source.MeetingPolicy), nameof(TeamsUserPlansEntity.TeamsMeetingPolicies))]
    [MapProperty(nameof(source.MessagingPolicy), nameof(TeamsUserPlansEntity.TeamsMessagingPolicies))]
    [MapProperty(nameof(source.OnlineVoiceRoutingPolicy), nameof(TeamsUserPlansEntity.TeamsOnlineVoiceRoutingPolicies))]
    [MapProperty(nameof(source.UpdateManagementPolicy), nameof(TeamsUserPlansEntity.TeamsUpdateManagementPolicies))]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial TeamsUserPlansEntity? ToTeamsUserPlansEntity(this TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUserPlan? source);

    /// <summary>
    /// Uses name matching only, unlike its reverse, which lists some properties explicitly.
    /// </summary>
    [return: NotNullIfNotNull(nameof(source))]
    public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.UpdateManagementPolicy? ToUpdateManagementPolicy(TeamsUpdateManagementPoliciesEntity? source);

    /// <summary>
    /// Each of these three attributes pairs a property with the property of the same name on the
    /// entity; the remaining properties still pair by name.
    /// </summary>
    [MapProperty(nameof(source.UseDefault), nameof(TeamsUpdateManagementPoliciesEntity.UseDefault))]
    [MapProperty(nameof(source.Id), nameof(TeamsUpdateManagementPoliciesEntity.Id))]
    [MapProperty(nameof(source.TeamsUserPlanId), nameof(TeamsUpdateManagementPoliciesEntity.TeamsUserPlanId))]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial TeamsUpdateManagementPoliciesEntity? ToTeamsUpdateManagementPoliciesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.UpdateManagementPolicy? source);

    /// <summary>
    /// Source PAMRequestId and target PamRequestId differ only in letter case, and the attribute
    /// pins that pairing explicitly.
    /// </summary>
    [MapProperty(nameof(source.PAMRequestId), nameof(PamRequestEntraRole.PamRequestId))]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial PamRequestEntraRole? ToPamRequestEntraRole(PamRequestEntraRolesEntity? source);

    /// <summary>
    /// Reverses the casing pairing of ToPamRequestEntraRole.
    /// </summary>
    [MapProperty(nameof(source.PamRequestId), nameof(PamRequestEntraRolesEntity.PAMRequestId))]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial PamRequestEntraRolesEntity? ToPamRequestEntraRolesEntity(PamRequestEntraRole? source);

    /// <summary>
    /// The two shadow-group methods have no attributes, so both directions depend on identical
    /// property names.
    /// </summary>
    [return: NotNullIfNotNull(nameof(source))]
    public static partial UserPAMShadowGroup? ToUserPAMShadowGroup(UsersPAMShadowGroupEntity? source);

    [return: NotNullIfNotNull(nameof(source))]
    public static partial UsersPAMShadowGroupEntity? ToUsersPAMShadowGroupEntity(UserPAMShadowGroup? source);

    /// <summary>
    /// PIM is spelled in capitals on the entity but not on the domain type; only the type names
    /// differ, and properties still pair by name.
    /// </summary>
    [return: NotNullIfNotNull(nameof(source))]
    public static partial UserPimEligibleRole? ToUserPimEligibleRole(UsersPIMEligibleRolesEntity? source);

    [return: NotNullIfNotNull(nameof(source))]
    public static partial UsersPIMEligibleRolesEntity? ToUsersPIMEligibleRolesEntity(UserPimEligibleRole? source);

    /// <summary>
    /// Same name-only pairing as the eligible role methods.
    /// </summary>
    [return: NotNullIfNotNull(nameof(source))]
    public static partial UserPimEligibleGroup? ToUserPimEligibleGroup(UsersPIMEligibleGroupsEntity? source);

    [return: NotNullIfNotNull(nameof(source))]
    public static partial UsersPIMEligibleGroupsEntity? ToUsersPIMEligibleGroupsEntity(UserPimEligibleGroup? source);

    /// <summary>
    /// Declared as an extension method, unlike its reverse below, which has to be called with an
    /// explicit argument.
    /// </summary>
    [return: NotNullIfNotNull(nameof(source))]
    public static partial PimEligibleEntraGroup? ToPimEligibleEntraGroup(this PimEligibleEntraGroupsEntity? source);

    [return: NotNullIfNotNull(nameof(source))]
    public static partial PimEligibleEntraGroupsEntity? ToPimEligibleEntraGroupsEntity(PimEligibleEntraGroup? source);

    /// <summary>
    /// Applies the same PAMRequestId to PamRequestId pairing as the Entra role mapping.
    /// </summary>
    [MapProperty(nameof(source.PAMRequestId), nameof(PamRequestEntraGroup.PamRequestId))]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial PamRequestEntraGroup? ToPamRequestEntraGroup(PamRequestEntraGroupsEntity? source);

    /// <summary>
    /// Reverses ToPamRequestEntraGroup's casing pairing.
    /// </summary>
    [MapProperty(nameof(source.PamRequestId), nameof(PamRequestEntraGroupsEntity.PAMRequestId))]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial PamRequestEntraGroupsEntity? ToPamRequestEntraGroupsEntity(PamRequestEntraGroup? source);

    /// <summary>
    /// Both authorization-item methods are extensions, so either side can call the mapping directly
    /// on an instance.
    /// </summary>
    [return: NotNullIfNotNull(nameof(source))]
    public static partial PimAuthorizationRequiredItem? ToPimAuthorizationRequiredItem(this PimAuthorizationRequiredItemsEntity? source);

    [return: NotNullIfNotNull(nameof(source))]
    public static partial PimAuthorizationRequiredItemsEntity? ToPimAuthorizationRequiredItemsEntity(this PimAuthorizationRequiredItem? source);

    /// <summary>
    /// PrivilegedAccessManagementRequest here is the HostedSolution type named by the alias at the
    /// top.
    /// </summary>
    [return: NotNullIfNotNull(nameof(source))]
    public static partial PrivilegedAccessManagementRequest? ToPrivilegedAccessManagementRequest(PrivilegedAccessManagementRequestEntity? source);

    /// <summary>
    /// Reverse mapping for the same aliased request type.
    /// </summary>
    [return: NotNullIfNotNull(nameof(source))]
    public static partial PrivilegedAccessManagementRequestEntity? ToPrivilegedAccessManagementRequestEntity(PrivilegedAccessManagementRequest? source);

#pragma warning restore CS8603

#pragma warning restore CS8602
    /// <summary>
    /// Replaces a value either by mutating the current collection or by calling set. The in-place
    /// path runs only when inPlace is true, current is a non-array ICollection and value is an
    /// enumerable other than a string. Example: current is a list of 3 items and value is a
    /// 2-element array, so the list is cleared and refilled with those 2 and the same instance
    /// stays in place. If current is an array or null, or value is null or a string, set(value)
    /// runs instead.
    /// </summary>
    private static void Assign<T>(bool inPlace, T current, Action<T> set, T value)
    {
        // Try to assign value to existing object.
        if (inPlace && current is global::System.Collections.ICollection && current is not Array &&
            value is global::System.Collections.IEnumerable values and not string)
        {
            // Clear and Add are bound at run time through dynamic, since T gives no compile-time
            // access to them. An element the collection cannot accept therefore fails only when
            // Add runs.
            dynamic list = current;
            // Clearing first makes the collection end up with exactly the items of value, not old
            // items plus new ones.
            list.Clear();
            // Each element is added in the order value enumerates it.
            foreach (dynamic v in values)
                list.Add(v);
        }
        else
        {
            // Assign new value in all other cases.
            set(value);
        }
    }
    #pragma warning restore CS8600 // Das NULL-Literal oder ein möglicher NULL-Wert wird in einen Non-Nullable-Typ konvertiert.
    #pragma warning restore CS9169
    #pragma warning restore CS0618
#pragma warning restore CS8770
#pragma warning restore CS8767
}
