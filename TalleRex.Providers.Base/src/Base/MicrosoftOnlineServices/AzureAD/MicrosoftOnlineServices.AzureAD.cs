/*
 * Plain data models for Azure AD, Intune, Sentinel watchlist and licensing operations, most of
 * them settable property bags with a few that carry small rules. DeviceGroupOperationResult takes
 * copies of its inputs once at construction and derives HasErrors from its two error maps.
 * GetConfirmationRank turns update-ring apply states into a sort key, and
 * IntuneAndroidManagedStoreSettings turns its status into display text. SettingOptionValue
 * converts its stored text to a requested type, and MsolAccountLicense formats its SKU Guid as
 * text. Several models inherit GeneralApiErrorModel so that one result can carry its data or the
 * URL, status code and body of a failed call. Settings-catalog values nest, with instances holding
 * choice or group values that hold child instances in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Common.Attributes;
using System.Net;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// Addresses the workspace through subscription, resource group and workspace name, then
    /// carries the watchlist's descriptive fields and its raw content. NumberOfLinesToSkip is a
    /// plain int with no range check here, so zero or a negative value reaches the consumer
    /// unchanged.
    /// </summary>
    public class CreateOrUpdateSentinelWatchlistRequest
    {
        public string SubscriptionId { get; set; }
        public string ResourceGroupName { get; set; }
        public string WorkspaceName { get; set; }
        public string WatchlistName { get; set; }
        public string DisplayName { get; set; }
        public string Source { get; set; }
        public string Provider { get; set; }
        public string Description { get; set; }
        public int NumberOfLinesToSkip { get; set; }
        public string RawContent { get; set; }
        public string ItemsSearchKey { get; set; }
        public string ContentType { get; set; }
    }

    /// <summary>
    /// Identifies a single item by watchlist alias plus item id. The create request uses
    /// WatchlistName, and nothing in these classes maps one to the other.
    /// </summary>
    public class DeleteSentinelWatchlistItemRequest
    {
        public string SubscriptionId { get; set; }
        public string ResourceGroupName { get; set; }
        public string WorkspaceName { get; set; }
        public string WatchlistAlias { get; set; }
        public string WatchlistItemId { get; set; }
    }

    /// <summary>
    /// Same addressing triple as the item delete, but without an item id, so the target is the
    /// whole watchlist named by alias.
    /// </summary>
    public class DeleteSentinelWatchlistRequest
    {
        public string SubscriptionId { get; set; }
        public string ResourceGroupName { get; set; }
        public string WorkspaceName { get; set; }
        public string WatchlistAlias { get; set; }
    }

    public class DeviceDetailModel
    {
        public string Browser { get; set; }
        public string DeviceId { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Nullable so that a value the source does not report stays null rather than reading as
        /// false.
        /// </summary>
        public bool? IsCompliant { get; set; }
        public bool? IsManaged { get; set; }
        public string OperatingSystem { get; set; }
        public string TrustType { get; set; }
    }

    /// <summary>
    /// Immutable result of adding devices to a group and optionally removing them from it. Every
    /// property is get-only and set once in the constructor.
    /// </summary>
    public class DeviceGroupOperationResult
    {
        /// <summary>
        /// Message texts exposed as constants. The class itself never inserts them into Errors, so
        /// callers put them there.
        /// </summary>
        public const string DeviceNotFoundError = "Device not found in Azure AD devices.";
        public const string UnifiedGroupNotSupportedError = "Target group is a Microsoft 365 (Unified) group; devices can only be added to security groups. Remove the group manually in Azure and it will be recreated as a security group and re-pointed to Autopilot/Intune assignments.";

        public string GroupName { get; }
        public string GroupId { get; }
        public string[] SucceededDeviceIds { get; }
        /// <summary>
        /// Both dictionaries are read-only views over copies the constructor makes, so the caller's
        /// own dictionaries can change afterwards without affecting the result.
        /// </summary>
        public IReadOnlyDictionary<string, string> Errors { get; }
        public string[] RemovedDeviceIds { get; }
        public IReadOnlyDictionary<string, string> RemoveErrors { get; }
        /// <summary>
        /// True when either map has an entry. For example, no add errors and one remove error still
        /// give true. This cannot throw on null, because the constructor replaces a null map with
        /// an empty one.
        /// </summary>
        public bool HasErrors => Errors.Count > 0 || RemoveErrors.Count > 0;

        public DeviceGroupOperationResult(
            string groupName,
            string groupId,
            IEnumerable<string> succeededDeviceIds,
            IDictionary<string, string> errors,
            IEnumerable<string> removedDeviceIds = null,
            IDictionary<string, string> removeErrors = null)
        {
            GroupName = groupName;
            GroupId = groupId;
            // ToArray copies the sequence and runs a lazy query exactly once. A null input becomes
            // an empty array, so readers never see null.
            SucceededDeviceIds = succeededDeviceIds?.ToArray() ?? Array.Empty<string>();
            // The copy uses the default key comparer rather than the source dictionary's comparer.
            // Keys that differ only by case therefore stay distinct here even if the caller's map
            // ignored case. A null input yields an empty map.
            Errors = new Dictionary<string, string>(errors ?? new Dictionary<string, string>());
            // The removal arguments default to null, so a caller that only adds gets empty removal
            // results instead of nulls.
            RemovedDeviceIds = removedDeviceIds?.ToArray() ?? Array.Empty<string>();
            RemoveErrors = new Dictionary<string, string>(removeErrors ?? new Dictionary<string, string>());
        }
    }

    public class DeviceRegistrationServicePolicy
    {
        /// <summary>
        /// Both lists start empty so that callers can Add without a null check. The setters can
        /// still assign null later.
        /// </summary>
        public DeviceRegistrationServicePolicy()
        {
            Users = new List<string>();
            Groups = new List<string>();
        }

        public DeviceRegistrationServicePolicyScopeEnum AllowedToAzureAdJoin { get; set; }

        public List<string> Users { get; set; }

        public List<string> Groups { get; set; }

        public DeviceRegistrationServicePolicyScopeEnum AllowedToWorkplaceJoin { get; set; }

        public bool RequireMultiFactorAuth { get; set; }

        /// <summary>
        /// No range is enforced, so zero or a negative count is stored as given.
        /// </summary>
        public int MaximumDevicesPerUser { get; set; }
    }

    public class DeviceUpdateRingState
    {
        public string RingId { get; set; }
        public string RingName { get; set; }
        public DeviceUpdateRingApplyState State { get; set; }
        public string SettingErrors { get; set; }
    }

    /// <summary>
    /// Sort key for ranking update ring apply states (Compliant / Remediated first, then
    /// Unknown / NotAssigned, then NotApplicable). Lower is better.
    /// </summary>
    public static class DeviceUpdateRingApplyStateExtensions
    {
        /// <summary>
        /// Ranking example: Remediated gives 0, Unknown gives 1 and NotApplicable gives 2, so an
        /// ascending sort of NotApplicable, Remediated, Unknown yields Remediated, Unknown,
        /// NotApplicable.
        /// </summary>
        public static int GetConfirmationRank(this DeviceUpdateRingApplyState state)
        {
            switch (state)
            {
                case DeviceUpdateRingApplyState.Compliant:
                case DeviceUpdateRingApplyState.Remediated:
                    return 0;
                case DeviceUpdateRingApplyState.Unknown:
                case DeviceUpdateRingApplyState.NotAssigned:
                    return 1;
                case DeviceUpdateRingApplyState.NotApplicable:
                    return 2;
                // Any value not listed above, including an integer cast to the enum that names no
                // member, ranks 3 and sorts after every known state.
                default:
                    return 3;
            }
        }
    }

    /// <summary>
    /// Inherits the error fields, so a failed read can return this type with HasErrors set and
    /// empty arrays instead of null.
    /// </summary>
    public class DiagnosticSettingsModel : GeneralApiErrorModel
    {
        public string Name { get; set; }

        public string WorkspaceId { get; set; }
        public DiagnosticSettingsModelLog[] Logs { get; set; }
        public DiagnosticSettingsModelMetric[] Metrics { get; set; }

        public DiagnosticSettingsModel()
        {
            // Empty arrays let callers enumerate Logs and Metrics without a null check until the
            // properties are assigned.
            Logs = Array.Empty<DiagnosticSettingsModelLog>();
            Metrics = Array.Empty<DiagnosticSettingsModelMetric>();
        }
    }

    public class DiagnosticSettingsModelLog
    {
        public string Category { get; set; }

        /// <summary>
        /// Carries a category group as a separate field from Category. Nothing here requires either
        /// one to be set.
        /// </summary>
        public string CategoryGroup { get; set; }

        public bool Enabled { get; set; }
    }

    public class DiagnosticSettingsModelMetric
    {
        public string Category { get; set; }

        public bool Enabled { get; set; }
    }

    public class DirectoriesPropertiesUpdateModel
    {
        /// <summary>
        /// Serialized under the camelCase name. The type is nullable so that leaving a setting
        /// untouched can differ from setting it to false; whether a null is written at all depends
        /// on the serializer settings in use.
        /// </summary>
        [JsonProperty("usersCanRegisterApps")]
        public bool? UsersCanRegisterApps { get; set; }

        [JsonProperty("restrictNonAdminUsers")]
        public bool? RestrictNonAdminUsers { get; set; }
    }

    public class DirectoryRole
    {
        public string RoleTemplateId { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }
    }

    public class EnterpriseStateRoaming
    {
        public EnterpriseStateRoaming()
        {
            // Starts as an empty list, so adding selected users needs no null check.
            SyncSelectedUsers = new List<UserAdInfoModel>();
        }

        public EnterpriseStateRoamingSyncSettingEnum SyncSetting { get; set; }

        public bool IsAdminConfigurable { get; set; }

        public bool IsRoamingSettingChanged { get; set; }

        public List<UserAdInfoModel> SyncSelectedUsers { get; set; }
    }

    /// <summary>
    /// Pairs a raw text with an optional enum value. The struct constraint makes T? a
    /// Nullable&lt;T&gt;. Nothing in this class parses Value or keeps the two fields in step.
    /// </summary>
    public class EnumParsedValueModel<T> where T : struct
    {
        public T? EnumValue { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Base for result models that may carry a failed call's URL, HTTP status and response body in
    /// place of data.
    /// </summary>
    public class GeneralApiErrorModel
    {
        public GeneralApiErrorModel()
        {
            HasErrors = false;
        }

        public bool HasErrors { get; set; }

        public string ApiUrl { get; set; }

        /// <summary>
        /// Defaults to 0 when no error is recorded, which is not a named HttpStatusCode member, so
        /// read it only when HasErrors is true.
        /// </summary>
        public HttpStatusCode ErrorStatusCode { get; set; }

        public string ErrorResponseContent { get; set; }
    }

    /// <summary>
    /// Addresses one watchlist, by alias, within a workspace for reading its items.
    /// </summary>
    public class GetSentinelWatchlistItemsRequest
    {
        public string SubscriptionId { get; set; }
        public string ResourceGroupName { get; set; }
        public string WorkspaceName { get; set; }
        public string WatchlistAlias { get; set; }
    }

    /// <summary>
    /// Lacks a watchlist field because it addresses the whole workspace.
    /// </summary>
    public class GetSentinelWatchlistsRequest
    {
        public string SubscriptionId { get; set; }
        public string ResourceGroupName { get; set; }
        public string WorkspaceName { get; set; }
    }

    public class GuestUser
    {
        /// <summary>
        /// A non-nullable Guid, so a guest built without an id holds the default Guid rather than
        /// null.
        /// </summary>
        public Guid ObjectId { get; set; }

        public string DisplayName { get; set; }

        public string UserPrincipalName { get; set; }

        public string EmailAddress { get; set; }

        public string SignInName { get; set; }

        /// <summary>
        /// The created and expiration times are DateTime, while the last sign-in is DateTimeOffset
        /// and keeps its offset.
        /// </summary>
        public DateTime? WhenCreated { get; set; }

        public DateTime? ExpirationTime { get; set; }

        public DateTimeOffset? LastSignInDateTime { get; set; }

        public bool? AccountEnabled { get; set; }
    }

    public class IntuneAndroidManagedStoreSettings
    {
        //https://docs.microsoft.com/en-us/graph/api/resources/intune-androidforwork-androidmanagedstoreaccountenterprisesettings?view=graph-rest-beta#properties
        public IntuneAndroidManagedStoreSettingsStatusEnum Status { get; set; }

        public string GoogleAccount { get; set; }

        public string Organization { get; set; }

        public DateTime? RegistrationDate { get; set; }

        /// <summary>
        /// Recomputed from Status on every read. It has no setter, so assigning Status is the only
        /// way to change it.
        /// </summary>
        public string StatusTextAzure
        {
            get { return GetStatusTextAzure(); }
        }

        private string GetStatusTextAzure()
        {
            // Mapping example: BoundAndValidated shows "Setup", while NotBound and any unlisted
            // value both show "Not Setup", so the two cases cannot be told apart from the text
            // alone.
            switch (Status)
            {
                case IntuneAndroidManagedStoreSettingsStatusEnum.NotBound:
                    return "Not Setup";

                case IntuneAndroidManagedStoreSettingsStatusEnum.Bound:
                    return "Bound";

                case IntuneAndroidManagedStoreSettingsStatusEnum.BoundAndValidated:
                    return "Setup";

                case IntuneAndroidManagedStoreSettingsStatusEnum.Unbinding:
                    return "Unbinding";

                default:
                    return "Not Setup";
            }
        }
    }

    public class IntuneApplePushNotificationCertificate
    {
        public string Id { get; set; }

        public IntuneApplePushNotificationCertificateStatusEnum Status { get; set; }

        /// <summary>
        /// Stored independently of ExpirationDate. Nothing here derives one from the other, so the
        /// two can disagree.
        /// </summary>
        public int DaysUntilExpiration { get; set; }

        public DateTime? LastUpdated { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public string AppleId { get; set; }

        public string SubjectId { get; set; }

        public string SerialNumber { get; set; }
    }

    public class IntuneAppleVppTokensModel : GeneralApiErrorModel
    {
        public IntuneAppleVppTokensModel()
        {
            HasErrors = false;
            // Tokens starts as an empty array so callers can iterate it even when the call failed.
            Tokens = Array.Empty<IntuneAppleVppToken>();
        }

        public IntuneAppleVppToken[] Tokens { get; set; }
    }

    public class IntuneAppleVppToken
    {
        public string Id { get; set; }

        public string OrganizationName { get; set; }

        public string AppleId { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// Wraps the state so that an unrecognised state keeps its original text in Value while
        /// EnumValue stays null.
        /// </summary>
        public EnumParsedValueModel<IntuneAppleVppTokenState> State { get; set; }

        public string CountryOrRegion { get; set; }

        public DateTime? ExpirationDateTime { get; set; }

        public DateTime? LastModifiedDateTime { get; set; }

        // Whether the token renews on its own (the ConnectWise sync skips such tokens); null where the answer does not say.
        public bool? EnableAutoRenew { get; set; }
    }

    public class IntuneComplianceProfile
    {
        public string Name { get; set; }

        public IntuneComplianceProfilePlatform Platform { get; set; }

        /// <summary>
        /// The profile and each setting both carry a Platform, and nothing here keeps them equal.
        /// </summary>
        public IntuneComplianceProfileSetting[] Settings { get; set; }
    }

    public class IntuneComplianceProfileSetting
    {
        public string Id { get; set; }

        public string Value { get; set; }

        public string ControlType { get; set; }

        public IntuneComplianceProfilePlatform Platform { get; set; }
    }

    /// <summary>
    /// One settings-catalog definition. Links to other settings are held as ids in DependentOn and
    /// DependedOnBy, not as object references, so resolving them needs a lookup over the
    /// definitions.
    /// </summary>
    public class IntuneConfigurationSettingDefinition
    {
        public string BaseUri { get; set; }

        public string OffsetUri { get; set; }

        public string RootDefinitionId { get; set; }

        public string CategoryId { get; set; }

        public string CategoryName { get; set; }

        public string UxBehavior { get; set; }

        public string Id { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }

        public String DisplayName { get; set; }

        public SettingApplicability Applicability { get; set; }

        public SettingOption[] Options { get; set; }

        public string SettingType { get; set; }

        /// <summary>
        /// A flag set by whoever builds the definition, and it is not computed here.
        /// </summary>
        public bool CategoryMissingInList { get; set; }

        public DependentOn[] DependentOn { get; set; }

        public DependedOnBy[] DependedOnBy { get; set; }

        public string DefaultValue { get; set; }

        public string Visibility { get; set; }
    }

    public class SettingApplicability
    {
        public string Description { get; set; }

        public string Platform { get; set; }

        public string DeviceMode { get; set; }

        public string Technologies { get; set; }
    }

    public class SettingOption
    {
        public string ItemId { get; set; }

        public String Description { get; set; }

        public String Name { get; set; }

        public String DisplayName { get; set; }

        public SettingOptionValue OptionValue { get; set; }

        public DependentOn[] DependentOn { get; set; }

        public DependedOnBy[] DependedOnBy { get; set; }
    }

    public class SettingOptionValue
    {
        /// <summary>
        /// The option value is kept as text. Get&lt;T&gt; converts it with the invariant culture,
        /// so "1.5" read as a double gives 1.5 whatever the thread culture is. Text that cannot
        /// convert, such as "abc" read as an int, throws a FormatException instead of returning the
        /// default.
        /// </summary>
        public string Value { get; set; }

        /// <summary>The value as T (MicrosoftOnlineServicesController.IntuneDevicesProfiles reads integer and string options); T's default when empty.</summary>
        public T Get<T>() => string.IsNullOrEmpty(Value)
            ? default
            : (T)Convert.ChangeType(Value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }

    public class DependentOn
    {
        /// <summary>
        /// Names the parent setting and the option item on it that this setting or option depends
        /// on.
        /// </summary>
        public string OptionItemId { get; set; }

        public string ParentSettingId { get; set; }
    }

    public class DependedOnBy
    {
        /// <summary>
        /// Points from a setting to one that depends on it, with Required marking that dependency.
        /// </summary>
        public string SettingId { get; set; }

        public bool Required { get; set; }
    }

    public class IntuneDevicesProfile
    {
        public string Name { get; set; }

        public string Platforms { get; set; }

        public string Technologies { get; set; }

        public Guid Id { get; set; }

        /// <summary>
        /// Left null until assigned, unlike the lists other models initialise in their
        /// constructors.
        /// </summary>
        public List<IntuneDeviceProfileSetting> Settings { get; set; }

        public string Content { get; set; }
    }

    public class IntuneDeviceProfileSetting
    {
        public string Id { get; set; }

        /// <summary>
        /// Holds the settings-catalog instance form, beside the flattened fields below.
        /// </summary>
        public IntuneSettingInstance SettingInstance { get; set; }

        // The settings-catalog form MicrosoftOnlineServicesController.IntuneDevicesProfiles builds a profile's settings in: the catalog
        // setting's type, the value chosen, its child settings and the catalog's options.
        public string Type { get; set; }

        /// <summary>
        /// Typed as object, so the runtime type of the chosen value depends on whoever fills it and
        /// must be checked before use.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Nests the same type, so a setting tree has no fixed depth. Code walking it must recurse
        /// and handle a null Children, because nothing initialises the list.
        /// </summary>
        public List<IntuneDeviceProfileSetting> Children { get; set; }

        public IntuneDeviceProfilePresetValue[] Options { get; set; }
    }

    /// <summary>
    /// Has several value slots: group collection, choice, simple and simple collection. Nothing
    /// here ties SettingType to which slot is filled, so readers must test each slot for null.
    /// </summary>
    public class IntuneSettingInstance
    {
        public string SettingDefinitionId { get; set; }

        public string RootDefinitionId { get; set; }

        public string SettingType { get; set; }

        public List<GroupSettingValue> GroupSettingCollectionValue { get; set; }

        public object SettingInstanceTemplateReference { get; set; }

        public IntuneChoiceSettingValue ChoiceSettingValue { get; set; }

        public List<IntuneSimpleSettingValue> SimpleSettingCollectionValue { get; set; }

        public IntuneSimpleSettingValue SimpleSettingValue { get; set; }
    }

    //"@odata.type": "#microsoft.graph.deviceManagementConfigurationGroupSettingCollectionValue",
    public class GroupSettingValue
    {
        public string Value { get; set; }

        /// <summary>
        /// Child instances make the structure recursive: instance, then value, then child
        /// instances, and so on.
        /// </summary>
        public List<IntuneSettingInstance> Children { get; set; }
    }

    //"@odata.type": "#microsoft.graph.deviceManagementConfigurationChoiceSettingValue",
    public class IntuneChoiceSettingValue
    {
        public string Value { get; set; }

        /// <summary>
        /// Same recursion as the group value. A choice can carry its own child instances.
        /// </summary>
        public List<IntuneSettingInstance> Children { get; set; }
    }

    //"@odata.type": "#microsoft.graph.deviceManagementConfigurationSimpleSettingValue",
    public class IntuneSimpleSettingValue
    {
        public string Value { get; set; }
    }

    public class IntuneEnrollmentStatusPage
    {
        public string Id { get; set; }

        /// <summary> The name of esp app </summary>
        public string DisplayName { get; set; }

        /// <summary> The description of esp app </summary>
        public string Description { get; set; }

        public bool ShowInstallationProgress { get; set; }

        public bool BlockDeviceSetupRetryByUser { get; set; }

        public bool AllowDeviceResetOnInstallFailure { get; set; }

        public bool AllowLogCollectionOnInstallFailure { get; set; }

        public string CustomErrorMessage { get; set; }

        /// <summary>
        /// A plain int of minutes with no range check here.
        /// </summary>
        public int InstallProgressTimeoutInMinutes { get; set; }

        public bool AllowDeviceUseOnInstallFailure { get; set; }

        /// <summary> The list of mobile App ids </summary>
        public string[] SelectedMobileAppIds { get; set; }

        public bool AllowNonBlockingAppInstallation { get; set; }

        public bool InstallQualityUpdates { get; set; }

        public bool TrackInstallProgressForAutopilotOnly { get; set; }

        public bool DisableUserStatusTrackingAfterFirstUser { get; set; }

        /// <summary>
        /// Assignments reuse the Autopilot target type, so the group and filter fields have the
        /// same meaning for both.
        /// </summary>
        public IntuneEnrollmentStatusPageAssignment[] Assignments { get; set; }
    }

    public class IntuneEnrollmentStatusPageAssignment
    {
        public string Id { get; set; }

        public string Source { get; set; }

        public string SourceId { get; set; }

        public IntuneWindowsAutopilotProfileAssignmentTarget Target { get; set; }
    }

    public class IntuneManagedDevice
    {
        public string Id { get; set; }

        public string DeviceName { get; set; }

        public string ManagementAgent { get; set; }

        public string OwnerType { get; set; }

        public string ComplianceState { get; set; }

        public string DeviceType { get; set; }

        public string UserId { get; set; }

        public string UserPrincipalName { get; set; }

        public string OsVersion { get; set; }

        /// <summary>
        /// Non-nullable, so a device built without a sync time holds DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime LastSyncDateTime { get; set; }

        public string DeviceRegistrationState { get; set; }

        public string ManagementState { get; set; }

        public string ExchangeAccessState { get; set; }

        public string ExchangeAccessStateReason { get; set; }

        public string DeviceEnrollmentType { get; set; }

        public string SerialNumber { get; set; }
    }

    public class IntuneWindowsAutopilotProfile
    {
        public string Id { get; set; }

        public String DisplayName { get; set; }

        public String Description { get; set; }

        public string Locale { get; set; }

        public IntuneWindowsAutopilotProfileOutOfBoxExperienceSetting OutOfBoxExperienceSetting { get; set; }

        public bool HardwareHashExtractionEnabled { get; set; }

        public string DeviceNameTemplate { get; set; }

        public string DeviceType { get; set; }

        public bool PreprovisioningAllowed { get; set; }

        public string[] RoleScopeTagIds { get; set; }

        public string ManagementServiceAppId { get; set; }

        /// <summary>
        /// Nullable, unlike the other flags on this profile, so an unset value stays
        /// distinguishable from false.
        /// </summary>
        public bool? HybridAzureADJoinSkipConnectivityCheck { get; set; }

        public IntuneWindowsAutopilotProfileAssignment[] Assignments { get; set; }
    }

    public class IntuneWindowsAutopilotProfileOutOfBoxExperienceSetting
    {
        public bool PrivacySettingsHidden { get; set; }

        public bool EulaHidden { get; set; }

        public string UserType { get; set; }

        public string DeviceUsageType { get; set; }

        public bool KeyboardSelectionPageSkipped { get; set; }

        public bool EscapeLinkHidden { get; set; }
    }

    public class IntuneWindowsAutopilotProfileAssignment
    {
        public string Id { get; set; }

        public string Source { get; set; }

        public string SourceId { get; set; }

        public IntuneWindowsAutopilotProfileAssignmentTarget Target { get; set; }
    }

    public class IntuneWindowsAutopilotProfileAssignmentTarget
    {
        /// <summary>
        /// Target kind as text, with an optional group id and an optional assignment filter id and
        /// type.
        /// </summary>
        public string Type { get; set; }

        public string DeviceAndAppManagementAssignmentFilterId { get; set; }

        public string DeviceAndAppManagementAssignmentFilterType { get; set; }

        public string GroupId { get; set; }
    }

    public class LoginTenantBrandings
    {
        /// <summary>
        /// Flags whether branding settings were found. When it is false, the other fields hold
        /// defaults rather than real values.
        /// </summary>
        public bool IsSettingsExist { get; set; }

        public string SignInPageBackgroundImage { get; set; }

        public string BannerLogo { get; set; }

        public string UsernameHint { get; set; }

        public string SignInPageText { get; set; }

        public string SignInPageBackgroundColor { get; set; }

        public string SquareLogoImage { get; set; }

        public string SquareLogoImageDarkTheme { get; set; }

        public bool ShowOptionToRemainSignedIn { get; set; }
    }

    public class MdmApplicationModel
    {
        public MdmApplicationModel()
        {
            // Both group lists start empty, so callers can add to them without null checks.
            MdmGroups = new List<UserAdInfoModel>();
            MamGroups = new List<UserAdInfoModel>();
        }

        public MdmApplicationUserScope MdmUserScope { get; set; }

        public List<UserAdInfoModel> MdmGroups { get; set; }

        public MdmApplicationUserScope MamUserScope { get; set; }

        public List<UserAdInfoModel> MamGroups { get; set; }
    }

    public class MfaExpandedTenantModel : GeneralApiErrorModel
    {
        public MfaExpandedTenantModel()
        {
            // Starts false, so a model that was never filled reports no settings.
            IsSettingsExist = false;
        }

        public string CallerId { get; set; }

        public bool SayExtensionDigits { get; set; }

        public int PinAttempts { get; set; }

        public bool IsSettingsExist { get; set; }
    }

    /// <summary>
    ///     Description of Microsoft.Online.Administration.AccountSku
    /// </summary>
    public class MsolAccountLicense
    {
        [PsObjectProperty()]
        public string AccountName { get; set; }

        [PsObjectProperty()]
        public Guid AccountObjectId { get; set; }

        [PsObjectProperty()]
        public string AccountSkuId { get; set; }

        [PsObjectProperty()]
        public int ActiveUnits { get; set; }

        [PsObjectProperty()]
        public int ConsumedUnits { get; set; }

        [PsObjectProperty()]
        public int LockedOutUnits { get; set; }

        [PsObjectProperty()]
        public Guid SkuId { get; set; }

        /// <summary>
        /// The "D" format writes 32 lowercase hex digits in 8-4-4-4-12 groups with hyphens, for
        /// comparing or joining against SKU ids held as strings.
        /// </summary>
        public string SkuIdString => SkuId.ToString("D", System.Globalization.CultureInfo.InvariantCulture);

        [PsObjectProperty()]
        public string SkuPartNumber { get; set; }

        /// <summary>
        /// Left null unless assigned, unlike ServicePlans below.
        /// </summary>
        [PsObjectProperty()]
        public List<string> SubscriptionIds { get; set; }

        /// <summary>
        /// Has no PsObjectProperty attribute, unlike SubscriptionIds.
        /// </summary>
        public MosSubscriptionExtra[] Subscriptions { get; set; }

        [PsObjectProperty()]
        public string TargetClass { get; set; }

        [PsObjectProperty()]
        public int SuspendedUnits { get; set; }

        [PsObjectProperty()]
        public int WarningUnits { get; set; }

        public string AppliesTo { get; set; }

        public string CapabilityStatus { get; set; }

        public string Id { get; set; }

        /// <summary>
        /// Initialised inline, so ServicePlans is never null unless a caller assigns null.
        /// </summary>
        public List<O365LicenseServicePlan> ServicePlans { get; set; } = new List<O365LicenseServicePlan>();
    }

    public class MsolRole
    {
        /// <summary>
        /// The role's ObjectId is a Guid, while MsolRoleMember.ObjectId is a string, so comparing
        /// them needs a conversion.
        /// </summary>
        public Guid ObjectId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    public class MsolRoleMember
    {
        public string ObjectId { get; set; }

        public string RoleMemberType { get; set; }

        public string DisplayName { get; set; }

        public string EmailAddress { get; set; }
    }

    public class O365AddressHolder
    {
        public string Address { get; set; }

        public string ObjectId { get; set; }

        public string ObjectType { get; set; }

        public string DisplayName { get; set; }

        public string UserPrincipalName { get; set; }
    }

    public class OAuth2PermissionGrantReportItem
    {
        public string GrantId { get; set; }

        public string ClientServicePrincipalId { get; set; }

        public string ClientAppId { get; set; }

        public string ClientDisplayName { get; set; }

        public string ClientPublisherName { get; set; }

        public string ClientAppOwnerOrganizationId { get; set; }

        public string ConsentType { get; set; }

        public string PrincipalId { get; set; }

        public string ResourceId { get; set; }

        public string ResourceDisplayName { get; set; }

        public string Scope { get; set; }
    }

    /// <summary>
    /// Pairs one page of grants with the token for the next page. This class does not define what
    /// marks the last page.
    /// </summary>
    public class OAuth2PermissionGrantsPage
    {
        public OAuth2PermissionGrantReportItem[] Items { get; set; }

        public string NextPageToken { get; set; }
    }

    public class OrganizationBranding
    {
        public bool IsSettingsExist { get; set; }

        public string BackgroundColor { get; set; }

        /// <summary>
        /// Holds the image and logo locations as relative URLs, so a base address must be added
        /// before fetching them.
        /// </summary>
        public string BackgroundImageRelativeUrl { get; set; }

        public string BannerLogoRelativeUrl { get; set; }

        public string SignInPageText { get; set; }

        public string SquareLogoRelativeUrl { get; set; }

        public string SquareLogoDarkRelativeUrl { get; set; }

        public string UsernameHintText { get; set; }
    }

    public class PasswordResetPoliciesModel : GeneralApiErrorModel
    {
        public PasswordResetPoliciesModel()
        {
            // Starts empty, so a result with no enabled groups has an empty list rather than null.
            EnabledGroups = new List<UserAdInfoModel>();
        }

        public PasswordResetPoliciesEnabledStatus EnabledStatus { get; set; }

        public List<UserAdInfoModel> EnabledGroups { get; set; }
    }

    public class PasswordResetPoliciesUpdateModel
    {
        public PasswordResetPoliciesEnabledStatus EnablementType { get; set; }

        /// <summary>
        /// Takes a single group id, while the read model returns a list of enabled groups.
        /// </summary>
        public string SelectedGroupId { get; set; }
    }

    public class RiskDetectionsModel : GeneralApiErrorModel
    {
        public RiskDetectionsModel()
        {
            HasErrors = false;
            // Starts empty, so a call that returns no detections still yields an empty list rather
            // than null.
            RiskDetections = new List<RiskDetection>();
        }

        public List<RiskDetection> RiskDetections { get; set; }
    }
}
