using System;

namespace TalleRex.Providers.HostedSolution
{
    [AutoDataContract]
    public class OrganizationUserExtra : OrganizationUser
    {
        public OrganizationUserExtra()
        {
        }

        public string ServiceLevelName { get; set; }
        /// <summary>
        /// Not nullable, so an unset time reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastLoginTime { get; set; }
        public DateTime PasswordLastSet { get; set; }

        public int StorageUsage { get; set; }
        public int ArchiveMailStorageUsage { get; set; }
        public int LitigationMailStorageUsage { get; set; }

        public string LocationName { get; set; }

        public string SharedFoldersReadonlyAccess { get; set; }
        public string SharedFoldersReadwriteAccess { get; set; }

        public string PersonalFolder { get; set; }
        public string PersonalFolderAllocatedSpace { get; set; }
        public string PersonalFolderUsedSpace { get; set; }

        public bool IsHasSharedFolders { get; set; }

        public bool LocationExcludeFromManagerRequirement { get; set; }

        /// <summary>Left out of the inactive users report.</summary>
        public bool ExcludedFromIUReport { get; set; }

        public string Extension1 { get; set; }
        public string Extension2 { get; set; }
        /// <summary>Password expiry as the directory computes it; DateTime.MinValue when unknown.</summary>
        public DateTime RealPasswordExpirationDateTime { get; set; }
        public bool RealPasswordNeverExpires { get; set; }
        /// <summary>Names of the locations this user manages.</summary>
        public System.Collections.Generic.List<string> Locations { get; set; }
        /// <summary>The user's directory roles as text (the missing-user ticket of MicrosoftOnlineServicesController.BuildMissingO365UserDescription shows them).</summary>
        public string Roles { get; set; }
        /// <summary>MosMissingO365UserNotificationTask's outcome for a missing user (imported, skipped and why, error), shown in its report.</summary>
        public string ImportStatus { get; set; }
        /// <summary>The ConnectWise ticket MosMissingO365UserNotificationTask holds open for a missing user, and its status, shown in its report.</summary>
        public string ConnectWiseMissingO365UserTicketNumber { get; set; }
        public string ConnectWiseMissingO365UserTicketStatus { get; set; }
    }
}
