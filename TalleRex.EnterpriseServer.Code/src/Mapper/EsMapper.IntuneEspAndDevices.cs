/*
 * Converts between persistence entities and service-side info objects for Intune apps, Enrollment
 * Status Page profiles, device local users and groups, managed and agent devices, Teams channel
 * documents and schedules. Every method returns null for a null input and otherwise builds a new
 * object from the source's fields. Integer columns become enums when reading and enum values
 * become integers when writing. The ESP profile converters descend from a profile to its
 * organization profiles and from those to their group assignments through list helpers, so one
 * call converts a profile together with its nested rows. Several converters that build entities or
 * info objects copy a nullable field only when it has a value, so the new object's initial value
 * stays in place otherwise.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.Intune;
using TalleRex.Providers.Base.Intune.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments;
using DeviceInfo = TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo;

namespace TalleRex.EnterpriseServer.Code.Mapper;

public static partial class EsMapper
{
    /// <summary>
    /// Extension method, usable as entity.ToIntuneAppInfo(). Os and Type are stored as integers and
    /// cast straight to enums, which never throws: a stored 1 becomes the member whose value is 1,
    /// and a stored 99 with no matching member is kept as an unnamed enum value 99.
    /// </summary>
    public static IntuneAppInfo? ToIntuneAppInfo(this IntuneAppsEntity? source)
    {
        // A null entity maps to null rather than to an empty info, so callers must check the
        // result.
        if (source == null)
        {
            return null;
        }

        return new IntuneAppInfo
        {
            Os = (IntuneAppOs)source.Os,
            Type = (IntuneAppType)source.Type,
            Name = source.Name,
            Description = source.Description,
            Publisher = source.Publisher,
            IsFeatured = ToBool(source.IsFeatured),
            InformationUrl = source.InformationUrl,
            PrivacyInformationUrl = source.PrivacyInformationUrl,
            Developer = source.Developer,
            Owner = source.Owner,
            Notes = source.Notes,
        };
    }

    /// <summary>
    /// Reverse of ToIntuneAppInfo, called as a plain static method. Name, Description and Publisher
    /// are copied only when non-null, so a null in the info leaves whatever value the new
    /// IntuneAppsEntity starts with. The remaining reference fields are copied as they are,
    /// including nulls.
    /// </summary>
    public static IntuneAppsEntity? ToIntuneAppsEntity(IntuneAppInfo? source)
    {
        if (source == null)
        {
            return null;
        }

        var intuneAppsEntity = new IntuneAppsEntity();

        if (source.Name != null)
        {
            intuneAppsEntity.Name = source.Name;
        }

        // Enums are stored by their numeric value, the inverse of the casts in ToIntuneAppInfo, so
        // an enum value round-trips unchanged.
        intuneAppsEntity.Os = (int)source.Os;
        intuneAppsEntity.Type = (int)source.Type;

        if (source.Description != null)
        {
            intuneAppsEntity.Description = source.Description;
        }

        if (source.Publisher != null)
        {
            intuneAppsEntity.Publisher = source.Publisher;
        }

        // IsFeatured is assigned directly here, while the read direction passes it through ToBool.
        intuneAppsEntity.IsFeatured = source.IsFeatured;
        intuneAppsEntity.InformationUrl = source.InformationUrl;
        intuneAppsEntity.PrivacyInformationUrl = source.PrivacyInformationUrl;
        intuneAppsEntity.Developer = source.Developer;
        intuneAppsEntity.Owner = source.Owner;
        intuneAppsEntity.Notes = source.Notes;

        return intuneAppsEntity;
    }

    /// <summary>
    /// Builds the ESP profile with all its settings, ids and audit dates, and converts its
    /// organization-profile collection through MapToListOfIntuneEspOrganizationProfile.
    /// ToIntuneEspOrganizationProfile in turn converts each organization profile's assignments,
    /// which yields the profile tree.
    /// </summary>
    public static IntuneEspProfile? ToIntuneEspProfile(IntuneEspProfileEntity? source)
    {
        if (source == null)
        {
            return null;
        }

        var intuneEspProfile = new IntuneEspProfile
        {
            Id = source.Id,
            OrgItemId = source.OrgItemId,
            DisplayName = source.DisplayName,
            Description = source.Description,
            ShowInstallationProgress = source.ShowInstallationProgress,
            BlockDeviceSetupRetryByUser = source.BlockDeviceSetupRetryByUser,
            AllowDeviceResetOnInstallFailure = source.AllowDeviceResetOnInstallFailure,
            AllowLogCollectionOnInstallFailure = source.AllowLogCollectionOnInstallFailure,
            CustomErrorMessage = source.CustomErrorMessage,
            InstallProgressTimeoutInMinutes = source.InstallProgressTimeoutInMinutes,
            AllowDeviceUseOnInstallFailure = source.AllowDeviceUseOnInstallFailure,
            SelectedMobileAppIds = source.SelectedMobileAppIds,
            AllowNonBlockingAppInstallation = source.AllowNonBlockingAppInstallation,
            InstallQualityUpdates = source.InstallQualityUpdates,
            TrackInstallProgressForAutopilotOnly = source.TrackInstallProgressForAutopilotOnly,
            DisableUserStatusTrackingAfterFirstUser = source.DisableUserStatusTrackingAfterFirstUser,
            IsDefault = source.IsDefault,
            CreatedBy = source.CreatedBy,
            CreatedDate = source.CreatedDate,
            ModifiedDate = source.ModifiedDate,
            IntuneEspOrganizationProfile = MapToListOfIntuneEspOrganizationProfile(source.IntuneEspOrganizationProfile)
        };

        return intuneEspProfile;
    }

    /// <summary>
    /// Counterpart of ToIntuneEspProfile. The initializer takes over all scalar settings, ids and
    /// audit dates. DisplayName and the organization-profile list are set afterwards, and only when
    /// the info has them, so a null in either keeps the entity's initial value.
    /// </summary>
    public static IntuneEspProfileEntity? ToIntuneEspProfileEntity(IntuneEspProfile? source)
    {
        if (source == null)
        {
            return null;
        }

        var intuneEspProfileEntity = new IntuneEspProfileEntity
        {
            Id = source.Id,
            OrgItemId = source.OrgItemId,
            Description = source.Description,
            ShowInstallationProgress = source.ShowInstallationProgress,
            BlockDeviceSetupRetryByUser = source.BlockDeviceSetupRetryByUser,
            AllowDeviceResetOnInstallFailure = source.AllowDeviceResetOnInstallFailure,
            AllowLogCollectionOnInstallFailure = source.AllowLogCollectionOnInstallFailure,
            CustomErrorMessage = source.CustomErrorMessage,
            InstallProgressTimeoutInMinutes = source.InstallProgressTimeoutInMinutes,
            AllowDeviceUseOnInstallFailure = source.AllowDeviceUseOnInstallFailure,
            SelectedMobileAppIds = source.SelectedMobileAppIds,
            AllowNonBlockingAppInstallation = source.AllowNonBlockingAppInstallation,
            InstallQualityUpdates = source.InstallQualityUpdates,
            TrackInstallProgressForAutopilotOnly = source.TrackInstallProgressForAutopilotOnly,
            DisableUserStatusTrackingAfterFirstUser = source.DisableUserStatusTrackingAfterFirstUser,
            IsDefault = source.IsDefault,
            CreatedBy = source.CreatedBy,
            CreatedDate = source.CreatedDate,
            ModifiedDate = source.ModifiedDate,
        };

        if (source.DisplayName != null)
        {
            intuneEspProfileEntity.DisplayName = source.DisplayName;
        }

        if (source.IntuneEspOrganizationProfile != null)
        {
            // ToList turns the mapped sequence into a list for the entity's collection. This step
            // is skipped when the info carries no collection.
            intuneEspProfileEntity.IntuneEspOrganizationProfile = MapToListOfIntuneEspOrganizationProfileEntity(source.IntuneEspOrganizationProfile).ToList();
        }

        return intuneEspProfileEntity;
    }


    /// <summary>
    /// Converts one organization-level link of an ESP profile. EspProfileId points to the parent
    /// profile, GraphId is carried over as stored, and the assignment collection is converted
    /// through MapToListOfIntuneEspProfileAssignment.
    /// </summary>
    public static IntuneEspOrganizationProfile? ToIntuneEspOrganizationProfile(IntuneEspOrganizationProfileEntity? source)
    {
        if (source == null)
        {
            return null;
        }

        var intuneEspOrganizationProfile = new IntuneEspOrganizationProfile
        {
            Id = source.Id,
            EspProfileId = source.EspProfileId,
            GraphId = source.GraphId,
            IntuneEspProfileAssignment = MapToListOfIntuneEspProfileAssignment(source.IntuneEspProfileAssignment)
        };

        return intuneEspOrganizationProfile;
    }

    /// <summary>
    /// Inverse of ToIntuneEspOrganizationProfile. The ids are copied in the initializer, and the
    /// assignment list is replaced only when the info carries one.
    /// </summary>
    public static IntuneEspOrganizationProfileEntity? ToIntuneEspOrganizationProfileEntity(IntuneEspOrganizationProfile? source)
    {
        if (source == null)
        {
            return null;
        }

        var intuneEspOrganizationProfileEntity = new IntuneEspOrganizationProfileEntity
        {
            Id = source.Id,
            EspProfileId = source.EspProfileId,
            GraphId = source.GraphId
        };

        if (source.IntuneEspProfileAssignment != null)
        {
            intuneEspOrganizationProfileEntity.IntuneEspProfileAssignment = MapToListOfIntuneEspProfileAssignmentEntity(source.IntuneEspProfileAssignment).ToList();
        }

        return intuneEspOrganizationProfileEntity;
    }

    /// <summary>
    /// Leaf of the ESP tree. An assignment ties an organization profile, through
    /// EspOrganizationProfileId, to a group id, and it has no nested collections to convert.
    /// </summary>
    public static IntuneEspProfileAssignment? ToIntuneEspProfileAssignment(IntuneEspProfileAssignmentEntity? source)
    {
        if (source == null)
        {
            return null;
        }

        var intuneEspProfileAssignment = new IntuneEspProfileAssignment
        {
            Id = source.Id,
            EspOrganizationProfileId = source.EspOrganizationProfileId,
            GroupId = source.GroupId
        };

        return intuneEspProfileAssignment;
    }

    /// <summary>
    /// GroupId is assigned only when present, so a null group id keeps the entity's initial GroupId
    /// instead of writing null.
    /// </summary>
    public static IntuneEspProfileAssignmentEntity? ToIntuneEspProfileAssignmentEntity(IntuneEspProfileAssignment? source)
    {
        if (source == null)
        {
            return null;
        }

        var intuneEspProfileAssignmentEntity = new IntuneEspProfileAssignmentEntity
        {
            Id = source.Id,
            EspOrganizationProfileId = source.EspOrganizationProfileId
        };

        if (source.GroupId != null)
        {
            intuneEspProfileAssignmentEntity.GroupId = source.GroupId;
        }

        return intuneEspProfileAssignmentEntity;
    }

    /// <summary>
    /// Copies a local group reported for a device, field by field. DeviceId links the group to its
    /// device, and LastUpdate is copied unchanged.
    /// </summary>
    public static DeviceLocalGroup? ToDeviceLocalGroup(DeviceLocalGroupEntity? source)
    {
        if (source == null)
        {
            return null;
        }

        var deviceLocalGroup = new DeviceLocalGroup
        {
            Id = source.Id,
            DeviceId = source.DeviceId,
            LastUpdate = source.LastUpdate,
            Caption = source.Caption,
            Description = source.Description,
            Domain = source.Domain,
            InstallDate = source.InstallDate,
            Name = source.Name,
            SID = source.SID,
            Status = source.Status,
        };

        return deviceLocalGroup;
    }

    /// <summary>
    /// Copies a device's local user account. LocalAccount passes through ToBool, while every other
    /// flag and date is copied as stored, including the password and lockout fields.
    /// </summary>
    public static DeviceLocalUser? ToDeviceLocalUser(DeviceLocalUserEntity? source)
    {
        if (source == null)
        {
            return null;
        }

        var deviceLocalUser = new DeviceLocalUser
        {
            LocalAccount = ToBool(source.LocalAccount),
            Loaded = source.Loaded,
            OrgAccountType = source.OrgAccountType,
            Id = source.Id,
            DeviceId = source.DeviceId,
            LastUpdate = source.LastUpdate,
            AccountType = source.AccountType,
            Caption = source.Caption,
            Description = source.Description,
            Disabled = source.Disabled,
            Domain = source.Domain,
            FullName = source.FullName,
            InstallDate = source.InstallDate,
            Lockout = source.Lockout,
            Name = source.Name,
            PasswordChangeable = source.PasswordChangeable,
            PasswordExpires = source.PasswordExpires,
            PasswordRequired = source.PasswordRequired,
            PasswordExpired = source.PasswordExpired,
            LastLogin = source.LastLogin,
            LastPasswordSet = source.LastPasswordSet,
            SID = source.SID,
            Status = source.Status,
        };

        return deviceLocalUser;
    }

    /// <summary>
    /// Builds a managed-device entity from its info. DeviceId and ObjectId arrive as strings and
    /// are parsed with Guid.Parse, which throws FormatException for text that is not a GUID, such
    /// as "abc", so one bad id fails the whole conversion. A null id skips parsing and leaves the
    /// entity's initial value.
    /// </summary>
    public static ManagedDeviceEntity? ToManagedDeviceEntity(ManagedDeviceInfo? source)
    {
        if (source == null)
        {
            return null;
        }

        var managedDeviceEntity = new ManagedDeviceEntity
        {
            IsCompliant = source.IsCompliant
        };

        if (source.DisplayName != null)
        {
            managedDeviceEntity.DisplayName = source.DisplayName;
        }

        if (source.DeviceId != null)
        {
            managedDeviceEntity.DeviceId = Guid.Parse(source.DeviceId);
        }

        if (source.ObjectId != null)
        {
            managedDeviceEntity.ObjectId = Guid.Parse(source.ObjectId);
        }

        managedDeviceEntity.Enabled = source.Enabled;
        managedDeviceEntity.OperatingSystem = source.OperatingSystem;
        managedDeviceEntity.Version = source.Version;
        managedDeviceEntity.JoinType = source.JoinType;
        managedDeviceEntity.Owner = source.Owner;
        managedDeviceEntity.UserPrincipalName = source.UserPrincipalName;
        managedDeviceEntity.ManagementAgent = source.ManagementAgent;

        // Registered is nullable in the info. Only a present value is unwrapped with .Value, so a
        // null keeps the entity's initial Registered.
        if (source.Registered != null)
        {
            managedDeviceEntity.Registered = source.Registered.Value;
        }

        managedDeviceEntity.Activity = source.Activity;
        managedDeviceEntity.Groups = source.Groups;
        managedDeviceEntity.Ownership = source.Ownership;
        managedDeviceEntity.SerialNumber = source.SerialNumber;

        return managedDeviceEntity;
    }

    /// <summary>
    /// Extension method that reverses ToManagedDeviceEntity. The GUID ids are turned back into
    /// strings with ToString, and all other fields are copied directly, including IsCompliant and
    /// DisplayName.
    /// </summary>
    public static ManagedDeviceInfo? ToManagedDeviceInfo(this ManagedDeviceEntity? source)
    {
        if (source == null)
        {
            return null;
        }

        var managedDeviceInfo = new ManagedDeviceInfo
        {
            DeviceId = source.DeviceId.ToString(),
            ObjectId = source.ObjectId.ToString(),
            Enabled = source.Enabled,
            OperatingSystem = source.OperatingSystem,
            Version = source.Version,
            JoinType = source.JoinType,
            Owner = source.Owner,
            UserPrincipalName = source.UserPrincipalName,
            ManagementAgent = source.ManagementAgent,
            Registered = source.Registered,
            Activity = source.Activity,
            Groups = source.Groups,
            Ownership = source.Ownership,
            SerialNumber = source.SerialNumber,
            IsCompliant = source.IsCompliant,
            DisplayName = source.DisplayName
        };

        return managedDeviceInfo;
    }

    /// <summary>
    /// Converts a device row to DeviceInfo. AssetName and SettingName are read through the related
    /// Asset and Setting objects with ?., so each is null when its related object is null. AssetId
    /// and SettingId come from the row itself. The integer columns DeviceType,
    /// IntuneCompliantStatus, AzureAdMigrationStatus, CloudUpdateReadiness and
    /// CloudUpdateReadinessReasons become enums by plain casts.
    /// </summary>
    public static DeviceInfo? ToDeviceInfo(DeviceEntity? source)
    {
        if (source == null)
        {
            return null;
        }

        var deviceInfo = new DeviceInfo
        {
            Settings = source.Settings,
            AssetId = source.AssetId,
            AssetName = source.Asset?.Name,
            ID = source.ID,
            Guid = source.Guid,
            Name = source.Name,
            FriendlyName = source.FriendlyName,
            LastHeartbeat = source.LastHeartbeat,
            Deleted = source.Deleted,
            IsRemoteAd = ToBool(source.IsRemoteAd),
            IoTName = source.IoTName,
            OrganizationLocationId = source.OrganizationLocationId,
            DeviceType = (DeviceType)source.DeviceType,
            SettingId = source.SettingId,
            SettingName = source.Setting?.Name,
            IntuneCompliantStatus = (IntuneCompliantStatus)source.IntuneCompliantStatus,
            IpGeolocationDataId = source.IpGeolocationDataId,
            UpdateInProcess = source.UpdateInProcess,
            DisableIpBasedLocation = source.DisableIpBasedLocation,
            ExcludeFromIntuneCompliance = source.ExcludeFromIntuneCompliance,
            ExclusionReason = source.ExclusionReason,
            ExclusionReasonUpdatedBy = source.ExclusionReasonUpdatedBy,
            ExclusionReasonUpdatedOn = source.ExclusionReasonUpdatedOn,
            AzureAdMigrationStatus = (AzureAdMigrationStatus)source.AzureAdMigrationStatus,
            AzureAdMigrationStatusDescription = source.AzureAdMigrationStatusDescription,
            PrimaryUserPrincipalName = source.PrimaryUserPrincipalName,
            CloudUpdateReadiness = (CloudUpdateReadiness)source.CloudUpdateReadiness,
            CloudUpdateReadinessReasons = (CloudUpdateReadinessReasons)source.CloudUpdateReadinessReasons,
            CloudUpdateReadinessEvaluatedUtc = source.CloudUpdateReadinessEvaluatedUtc,
            IntuneLastSyncUtc = source.IntuneLastSyncUtc
        };

        // ItemID is nullable on the entity. When it has no value, DeviceInfo keeps its own initial
        // ItemID.
        if (source.ItemID.HasValue)
        {
            deviceInfo.ItemID = source.ItemID.Value;
        }

        return deviceInfo;
    }

    /// <summary>
    /// Inverse of ToDeviceInfo. Enum fields are stored as their integer values. Only the keys
    /// AssetId and SettingId are written; the names that ToDeviceInfo reads through Asset and
    /// Setting have no counterpart here. ItemID is assigned directly, without the HasValue check
    /// used in the other direction.
    /// </summary>
    public static DeviceEntity? ToDeviceEntity(DeviceInfo? source)
    {
        if (source == null)
        {
            return null;
        }

        return new DeviceEntity
        {
            ID = source.ID,
            Guid = source.Guid,
            Name = source.Name,
            FriendlyName = source.FriendlyName,
            LastHeartbeat = source.LastHeartbeat,
            Deleted = source.Deleted,
            IsRemoteAd = source.IsRemoteAd,
            Settings = source.Settings,
            ItemID = source.ItemID,
            IoTName = source.IoTName,
            OrganizationLocationId = source.OrganizationLocationId,
            DeviceType = (int)source.DeviceType,
            SettingId = source.SettingId,
            UpdateInProcess = source.UpdateInProcess,
            IntuneCompliantStatus = (int)source.IntuneCompliantStatus,
            ExcludeFromIntuneCompliance = source.ExcludeFromIntuneCompliance,
            ExclusionReason = source.ExclusionReason,
            ExclusionReasonUpdatedBy = source.ExclusionReasonUpdatedBy,
            ExclusionReasonUpdatedOn = source.ExclusionReasonUpdatedOn,
            IpGeolocationDataId = source.IpGeolocationDataId,
            AssetId = source.AssetId,
            AzureAdMigrationStatus = (int)source.AzureAdMigrationStatus,
            AzureAdMigrationStatusDescription = source.AzureAdMigrationStatusDescription,
            DisableIpBasedLocation = source.DisableIpBasedLocation,
            PrimaryUserPrincipalName = source.PrimaryUserPrincipalName,
            CloudUpdateReadiness = (int)source.CloudUpdateReadiness,
            CloudUpdateReadinessReasons = (int)source.CloudUpdateReadinessReasons,
            CloudUpdateReadinessEvaluatedUtc = source.CloudUpdateReadinessEvaluatedUtc,
            IntuneLastSyncUtc = source.IntuneLastSyncUtc
        };
    }


    /// <summary>
    /// Wraps a Teams channel document from the provider layer in its extended type. It copies the
    /// drive item id, parent folder, name, size, file and folder flags, MIME type, timestamps,
    /// editors and web URL.
    /// </summary>
    public static TeamChannelDocumentExt? ToTeamChannelDocumentExt(TeamChannelDocument? source)
    {
        if (source == null)
        {
            return null;
        }

        return new TeamChannelDocumentExt
        {
            DriveItemId = source.DriveItemId,
            ParentFolderId = source.ParentFolderId,
            Name = source.Name,
            Size = source.Size,
            IsFile = source.IsFile,
            IsFolder = source.IsFolder,
            MimeType = source.MimeType,
            CreatedDateTime = source.CreatedDateTime,
            LastModifiedDateTime = source.LastModifiedDateTime,
            CreatedEditor = source.CreatedEditor,
            LastModifiedEditor = source.LastModifiedEditor,
            WebUrl = source.WebUrl,
        };
    }

    /// <summary>
    /// The reverse direction adds only the null check and hands the copy to
    /// EsCopyMapper.CopyAsTeamChannelDocument.
    /// </summary>
    public static TeamChannelDocument? ToTeamChannelDocument(TeamChannelDocumentExt? source)
    {
        return source == null ? null : EsCopyMapper.CopyAsTeamChannelDocument(source);
    }
    
    /// <summary>
    /// Extension method that turns a schedule row into a ScheduleInfo. Non-nullable columns are
    /// assigned directly. Each nullable column is unwrapped only when it has a value; these are
    /// PackageID, Interval, FromTime, ToTime, StartTime, LastRun, NextRun, MonthDay, WeekDays,
    /// HistoriesNumber and MaxExecutionTime. When a column is empty, ScheduleInfo keeps its own
    /// initial value.
    /// </summary>
    public static ScheduleInfo? ToScheduleInfo(this ScheduleEntity? source)
    {
        if (source == null)
        {
            return null;
        }

        var scheduleInfo = new ScheduleInfo();

        scheduleInfo.ScheduleId = source.ScheduleID;
        scheduleInfo.TaskId = source.TaskID;

        if (source.PackageID.HasValue)
        {
            scheduleInfo.PackageId = source.PackageID.Value;
        }

        scheduleInfo.ScheduleTypeId = source.ScheduleTypeID;
        scheduleInfo.ScheduleName = source.ScheduleName;

        if (source.Interval.HasValue)
        {
            scheduleInfo.Interval = source.Interval.Value;
        }

        if (source.FromTime.HasValue)
        {
            scheduleInfo.FromTime = source.FromTime.Value;
        }

        if (source.ToTime.HasValue)
        {
            scheduleInfo.ToTime = source.ToTime.Value;
        }

        if (source.StartTime.HasValue)
        {
            scheduleInfo.StartTime = source.StartTime.Value;
        }

        if (source.LastRun.HasValue)
        {
            scheduleInfo.LastRun = source.LastRun.Value;
        }

        if (source.NextRun.HasValue)
        {
            scheduleInfo.NextRun = source.NextRun.Value;
        }

        scheduleInfo.Enabled = source.Enabled;

        if (source.MonthDay.HasValue)
        {
            scheduleInfo.MonthDay = source.MonthDay.Value;
        }

        if (source.WeekDays.HasValue)
        {
            // WeekDays is stored as an integer and cast to ScheduleWeekDays. ToScheduleEntity
            // casts it back with (int), so a stored 5 reads as the enum value 5 and is saved as 5
            // again.
            scheduleInfo.WeekDays = (ScheduleWeekDays)source.WeekDays.Value;
        }

        scheduleInfo.PriorityId = source.PriorityID;

        if (source.HistoriesNumber.HasValue)
        {
            scheduleInfo.HistoriesNumber = source.HistoriesNumber.Value;
        }

        if (source.MaxExecutionTime.HasValue)
        {
            scheduleInfo.MaxExecutionTime = source.MaxExecutionTime.Value;
        }

        scheduleInfo.MinimumRecordSeverityForSave = source.MinimumRecordSeverityForSave;

        return scheduleInfo;
    }

    /// <summary>
    /// Reverse of ToScheduleInfo. TaskId is assigned only when non-null, and every other info value
    /// is assigned straight to its entity column.
    /// </summary>
    public static ScheduleEntity? ToScheduleEntity(ScheduleInfo? source)
    {
        if (source == null)
        {
            return null;
        }

        var scheduleEntity = new ScheduleEntity();

        scheduleEntity.ScheduleID = source.ScheduleId;

        if (source.TaskId != null)
        {
            scheduleEntity.TaskID = source.TaskId;
        }

        scheduleEntity.PackageID = source.PackageId;
        scheduleEntity.ScheduleName = source.ScheduleName;
        scheduleEntity.ScheduleTypeID = source.ScheduleTypeId;
        scheduleEntity.Interval = source.Interval;
        scheduleEntity.FromTime = source.FromTime;
        scheduleEntity.ToTime = source.ToTime;
        scheduleEntity.StartTime = source.StartTime;
        scheduleEntity.LastRun = source.LastRun;
        scheduleEntity.NextRun = source.NextRun;
        scheduleEntity.Enabled = source.Enabled;
        scheduleEntity.PriorityID = source.PriorityId;
        scheduleEntity.HistoriesNumber = source.HistoriesNumber;
        scheduleEntity.MaxExecutionTime = source.MaxExecutionTime;
        scheduleEntity.MonthDay = source.MonthDay;
        scheduleEntity.MinimumRecordSeverityForSave = source.MinimumRecordSeverityForSave;
        // WeekDays is written as the integer of its enum value, the inverse of the cast in
        // ToScheduleInfo.
        scheduleEntity.WeekDays = (int)source.WeekDays;

        return scheduleEntity;
    }
}
