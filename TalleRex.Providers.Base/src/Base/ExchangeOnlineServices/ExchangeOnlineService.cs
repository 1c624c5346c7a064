using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.StorageSpaces.S2D
{
    public enum VolumeDriveType
    {
        Unknown, InvalidRootPath, Removable, Fixed, Remote, CDROM, RAMDisk,
        // A cluster shared volume (the volumes a storage space import offers).
        CSV = 7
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
        Viewer, Reviewer, CoAuthor, CoOwner,
        // The names AzureInformationProtectionController maps onto the protection service's rights (same levels, in order).
        View = Viewer, Comment = Reviewer, Edit = CoAuthor, Owner = CoOwner,
        // Rights that MailHelper.Protect combines with Edit into one value, so each is a bit of its own.
        Copy = 4, Print = 8
    }
}

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public enum AlertType
    {
        ActivityLogAlert, MetricsAlert, LogAlert,
        // The names the enterprise server's AzureAlertsController and the portal's alert templates give the same three kinds.
        ActivityLog = ActivityLogAlert, AzureActivityLogAlert = ActivityLogAlert,
        Metric = MetricsAlert, MetricAlert = MetricsAlert,
        Log = LogAlert, LogAlertAction = LogAlert, LogSearch = LogAlert
    }

    public enum PublishingType
    {
        Undefined, NotPublished, HalfPublished, FullPublished,
        // The names AzureAlertsController's publishing checks give the same states, by their place in the check (as the
        // older controllers' NotSpecified/Published/NotPublished/PartlyPublished): the state every template starts in, rules
        // for every resource, for none, for some organizations only.
        ToAll = Undefined, NotAvailable = Undefined, OffForAllOrgs = Undefined,
        ArmTemplate = FullPublished, OffForOneOrg = FullPublished,
        OperationalInsightsWeb = NotPublished, AllOrgs = NotPublished,
        AllResources = HalfPublished,
        // Still undetermined because an organization refused the check (access denied).
        ToUser = 4
    }

    public enum AlertCategory
    {
        Administrative, Security, Recomendation, Policy, Autoscale
    }

    public enum AlertEventLevel
    {
        All, Critical, Error, Warning, Informational, Verbose,
        // An imported Azure rule without a level condition (AzureAlertsController's comparison): no condition is every level.
        None = All
    }

    public enum AlertStatus
    {
        All, Failed, Started, Succeeded,
        // An imported Azure rule without a status condition (as AlertEventLevel.None).
        None = All
    }
}

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter
{
    public enum SubscriptionStatus
    {
        /// <summary>
        /// Active is first, so default(SubscriptionStatus) is Active, not None, and an unset field
        /// reads as an active subscription. Disabled and Expired, which the Partner Center client
        /// reads, follow None so the earlier numbers stay; so do Deactivated, Cancelled and Terminated, which the enterprise server names.
        /// </summary>
        Active, Suspended, Deleted, None, Disabled, Expired, Deactivated, Cancelled, Terminated
    }

    public enum BillingType
    {
        /// <summary>
        /// License is first, so default(BillingType) is License, not None. Unknown, which the
        /// Partner Center client reads, follows None so the earlier numbers stay.
        /// </summary>
        License, Usage, None, Unknown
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
        Unknown, ResellerPartnerContract, SupportPartnerContract,
        // Names that TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController uses.
        AAD = 3
    }
}

namespace TalleRex.Providers.Base.MicrosoftOnlineServices
{
    public enum O365AgreementType
    {
        Corporate, Government, Academic,
        // The new-commerce import's agreement kinds (MicrosoftOnlineServicesController.ImportNewCommerceOffers): trial or monthly.
        FreeTrial, MonthToMonth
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
