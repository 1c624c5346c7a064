// Taken from 026 (026_TalleRexCoreCommonProvidersBase/src/ExchangeOnlineServices/ExchangeOnlineService.cs), the older copy of these contracts, under the namespace its callers here use.
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.StorageSpaces.S2D
{
    public enum VolumeDriveType
    {
        Unknown, InvalidRootPath, Removable, Fixed, Remote, CDROM, RAMDisk
    }
}

namespace TalleRex.Providers.Base.StorageSpaces
{
    public enum FolderType
    {
        Personal, Shared, DeletedUsersData, RdsCollectionProfileDisk, Package
    }
}

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection
{
    public enum Permission
    {
        Viewer, Reviewer, CoAuthor, CoOwner
    }
}

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public enum AlertType
    {
        ActivityLogAlert, MetricsAlert, LogAlert
    }

    public enum PublishingType
    {
        Undefined, NotPublished, HalfPublished, FullPublished
    }

    public enum AlertCategory
    {
        Administrative, Security, Recomendation, Policy, Autoscale
    }

    public enum AlertEventLevel
    {
        All, Critical, Error, Warning, Informational, Verbose
    }

    public enum AlertStatus
    {
        All, Failed, Started, Succeeded
    }
}

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter
{
    public enum SubscriptionStatus
    {
        /// <summary>
        /// None is last, so default(SubscriptionStatus) is Active, not None, and an unset field
        /// reads as an active subscription.
        /// </summary>
        Active, Suspended, Deleted, None
    }

    public enum BillingType
    {
        /// <summary>
        /// None is last, so default(BillingType) is License, not None.
        /// </summary>
        License, Usage, None
    }
}

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline
{
    public enum DomainStatus
    {
        Allowed, Blocked
    }

    public enum FederationExternalAccessType
    {
        OffCompletely, OnExceptForBlockingDomains, OnOnlyForAllowedDomains
    }
}

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    public enum O365ContractTypes
    {
        Unknown, ResellerPartnerContract, SupportPartnerContract
    }
}

namespace TalleRex.Providers.Base.MicrosoftOnlineServices
{
    public enum O365AgreementType
    {
        Corporate, Government, Academic
    }
}

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling
{
    public enum AzurePlanInvoicePeriod
    {
        Current, Previous
    }
}

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM
{
    public enum SkuNameEnum
    {
        Free, PerGB2018, PerNode, Premium, Standalone, Standard, Unlimited
    }
}
