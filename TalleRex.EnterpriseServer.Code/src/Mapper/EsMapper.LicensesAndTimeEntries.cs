/*
 * Converts between database entity records and the shared domain and provider models. It covers
 * cloud agreement acceptances, user properties, Office 365 licenses, Microsoft products and
 * service plans, check-in time entries and their links, approval history, organization locations,
 * Windows agent applications and Defender recommendations. Most conversions are partial
 * declarations whose bodies Mapperly generates from matching properties. Where the shapes differ,
 * a private generated Core method does the bulk copy. A public hand-written wrapper then returns
 * null for null input, calls the Core method, and fills in the fields the generated copy leaves
 * unset or maps differently.
 */
using System.Diagnostics.CodeAnalysis;
using Riok.Mapperly.Abstractions;
using Microsoft.Graph.Models;
using TalleRex.EnterpriseServer.Code.HostedSolution.Models;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using OrganizationLocationData = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;
using OrganizationLocationEntityRecord = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.OrganizationLocationsEntity;
using MicrosoftAppServicePlan = TalleRex.EnterpriseServer.Base.Azure.MicrosoftServicePlan;
using MicrosoftAppServicePlanRecord = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.MicrosoftServicePlanEntity;
using MicrosoftAppProduct = TalleRex.EnterpriseServer.Base.Azure.MicrosoftProduct;
using MicrosoftAppProductRecord = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.MicrosoftProductsEntity;
using MicrosoftAppProductServicePlan = TalleRex.EnterpriseServer.Base.Azure.MicrosoftProductServicePlan;
using MicrosoftAppProductServicePlanRecord = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.MicrosoftProductsServicePlansEntity;
using CloudAgreementAcceptanceRecord = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.CloudAgreementAcceptancesEntity;
using OrganizationUserPropertyRecord = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.OrganizationUserPropertiesEntity;
using O365UserLicenseRecord = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.O365UserLicensesEntity;
using TimeEntryRecord = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TimeEntriesEntity;
using TimeEntryPointRecord = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TimeEntryPointsEntity;
using TimeEntryLinkRecord = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TimeEntryLinksEntity;
using AgentApplicationRecord = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ApplicationsEntity;
using CheckInApprovalHistoryRecord = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.CheckInApprovalHistoryEntity;
using AzureDefenderRecommendationEntry = TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP.WindowsDefenderRecommendation;

namespace TalleRex.EnterpriseServer.Code.Mapper
{
    public static partial class EsMapper
    {
        /// <summary>
        /// Each partial declaration like this has its body generated by Mapperly, and the
        /// NotNullIfNotNull return attribute tells nullable analysis that a non-null source always
        /// yields a non-null result, so callers need no null check after passing a known non-null
        /// value.
        /// </summary>
        [return: NotNullIfNotNull(nameof(source))]
        public static partial CloudAgreementAcceptance? ToCloudAgreementAcceptance(this CloudAgreementAcceptanceRecord? source);

        [return: NotNullIfNotNull(nameof(source))]
        public static partial CloudAgreementAcceptanceRecord? ToCloudAgreementAcceptancesEntity(CloudAgreementAcceptance? source);

        [return: NotNullIfNotNull(nameof(source))]
        public static partial OrganizationUserProperty? ToOrganizationUserProperty(OrganizationUserPropertyRecord? source);

        [return: NotNullIfNotNull(nameof(source))]
        public static partial OrganizationUserPropertyRecord? ToOrganizationUserPropertiesEntity(OrganizationUserProperty? source);

        [return: NotNullIfNotNull(nameof(source))]
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense? ToO365UserLicense(O365UserLicensesEntity? source);

        [return: NotNullIfNotNull(nameof(source))]
        public static partial O365UserLicensesEntity? ToO365UserLicensesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense? source);

        [return: NotNullIfNotNull(nameof(source))]
        public static partial MicrosoftAppServicePlan? ToMicrosoftServicePlan(MicrosoftAppServicePlanRecord? source);

        [return: NotNullIfNotNull(nameof(source))]
        public static partial MicrosoftAppServicePlanRecord? ToMicrosoftServicePlanEntity(MicrosoftAppServicePlan? source);

        [return: NotNullIfNotNull(nameof(source))]
        public static partial MicrosoftAppProduct? ToMicrosoftProduct(this MicrosoftAppProductRecord? source);

        [return: NotNullIfNotNull(nameof(source))]
        public static partial MicrosoftAppProductRecord? ToMicrosoftProductsEntity(this MicrosoftAppProduct? source);

        [return: NotNullIfNotNull(nameof(source))]
        public static partial MicrosoftAppProductServicePlan? ToMicrosoftProductServicePlan(this MicrosoftAppProductServicePlanRecord? source);

        [return: NotNullIfNotNull(nameof(source))]
        public static partial MicrosoftAppProductServicePlanRecord? ToMicrosoftProductsServicePlansEntity(MicrosoftAppProductServicePlan? source);

        /// <summary>
        /// Kept private so callers go through ToTimeEntriesEntity, which adds the account
        /// navigation that this generated copy does not build.
        /// </summary>
        [return: NotNullIfNotNull(nameof(source))]
        private static partial TimeEntryRecord? ToTimeEntriesEntityCore(TalleRex.EnterpriseServer.Base.CheckIn.TimeEntry? source);

        public static TimeEntryRecord? ToTimeEntriesEntity(TalleRex.EnterpriseServer.Base.CheckIn.TimeEntry? source)
        {
            if (source is null)
            {
                return null;
            }

            // The null-forgiving operator is sound because source was checked above and the Core
            // method promises a non-null result for non-null input.
            var entity = ToTimeEntriesEntityCore(source)!;

            // The account object is attached only when a user principal name is present; with a
            // null or empty name, Account keeps whatever the generated copy set. The attached
            // object is a new instance holding just AccountID and UserPrincipalName.
            if (!string.IsNullOrEmpty(source.UserPrincipalName))
            {
                entity.Account = new TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ExchangeAccountsEntity
                {
                    AccountID = source.AccountId,
                    UserPrincipalName = source.UserPrincipalName
                };
            }

            return entity;
        }

        [return: NotNullIfNotNull(nameof(source))]
        private static partial TalleRex.EnterpriseServer.Base.CheckIn.TimeEntry? ToTimeEntryCore(TimeEntryRecord? source);

        public static TalleRex.EnterpriseServer.Base.CheckIn.TimeEntry? ToTimeEntry(TimeEntryRecord? source)
        {
            if (source is null)
            {
                return null;
            }

            var timeEntry = ToTimeEntryCore(source)!;
            // Flattens the account navigation back onto the model; when the record has no loaded
            // Account, AccountId and UserPrincipalName keep the values the generated copy
            // produced.
            if (source.Account is not null)
            {
                timeEntry.AccountId = source.Account.AccountID;
                timeEntry.UserPrincipalName = source.Account.UserPrincipalName;
            }

            return timeEntry;
        }

        [return: NotNullIfNotNull(nameof(source))]
        public static partial TimeEntryPointRecord? ToTimeEntryPointsEntity(TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryPoint? source);

        [return: NotNullIfNotNull(nameof(source))]
        private static partial TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryPoint? ToTimeEntryPointCore(TimeEntryPointRecord? source);

        public static TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryPoint? ToTimeEntryPoint(TimeEntryPointRecord? source)
        {
            if (source is null)
            {
                return null;
            }

            var timeEntryPoint = ToTimeEntryPointCore(source)!;
            // Splits the single TimeEntryLinks collection into two lists by the integer Type
            // column, keeping each list in collection order; for example links typed ticket,
            // customer, ticket give two Tickets and one Customer. Links of any other type are left
            // out of both lists. TimeEntryLinks is dereferenced directly, so it must not be null.
            timeEntryPoint.Tickets = source.TimeEntryLinks
                .Where(x => x.Type == (int)TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryLinkType.AutoTaskTicket)
                .Select(ToCheckInTicket)
                .ToList();

            timeEntryPoint.Customers = source.TimeEntryLinks
                .Where(x => x.Type == (int)TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryLinkType.AutoTaskCustomer)
                .Select(ToCheckInCustomer)
                .ToList();

            return timeEntryPoint;
        }

        /// <summary>
        /// Builds the link by hand, setting only Type and Value. Convert.ToInt32 turns the ticket
        /// Id into the stored integer, so an Id it cannot convert throws here rather than returning
        /// null.
        /// </summary>
        public static TimeEntryLinkRecord? ToTimeEntryLinksEntity(TalleRex.EnterpriseServer.Base.CheckIn.CheckInTicket? source)
            => source is null
                ? null
                : new()
                {
                    Type = (int)TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryLinkType.AutoTaskTicket,
                    Value = Convert.ToInt32(source.Id)
                };

        [return: NotNullIfNotNull(nameof(source))]
        public static partial TalleRex.EnterpriseServer.Base.CheckIn.CheckInTicket? ToCheckInTicket(TimeEntryLinkRecord? source);

        [return: NotNullIfNotNull(nameof(source))]
        private static partial TimeEntryLinkRecord? ToTimeEntryLinksEntityCore(TalleRex.EnterpriseServer.Base.CheckIn.CheckInCustomer? source);

        /// <summary>
        /// Overload for customers: the generated Core copy fills the remaining fields, then Type is
        /// forced to the customer kind, so ToTimeEntryPoint puts the link in its Customers list
        /// when read back.
        /// </summary>
        public static TimeEntryLinkRecord? ToTimeEntryLinksEntity(TalleRex.EnterpriseServer.Base.CheckIn.CheckInCustomer? source)
        {
            if (source is null)
            {
                return null;
            }

            var timeEntryLink = ToTimeEntryLinksEntityCore(source)!;

            timeEntryLink.Type = (int)TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryLinkType.AutoTaskCustomer;

            return timeEntryLink;
        }

        [return: NotNullIfNotNull(nameof(source))]
        public static partial TalleRex.EnterpriseServer.Base.CheckIn.CheckInCustomer? ToCheckInCustomer(TimeEntryLinkRecord? source);

        /// <summary>
        /// Tickets is excluded from the generated copy because the target holds it as a single
        /// string, which the wrapper below builds.
        /// </summary>
        [MapperIgnoreSource(nameof(TalleRex.EnterpriseServer.Base.CheckIn.CheckInApprovalHistoryItemData.Tickets))]
        [return: NotNullIfNotNull(nameof(source))]
        private static partial TalleRex.EnterpriseServer.Base.CheckIn.CheckInApprovalHistoryItem? ToCheckInApprovalHistoryItemCore(TalleRex.EnterpriseServer.Base.CheckIn.CheckInApprovalHistoryItemData? source);

        public static TalleRex.EnterpriseServer.Base.CheckIn.CheckInApprovalHistoryItem? ToCheckInApprovalHistoryItem(TalleRex.EnterpriseServer.Base.CheckIn.CheckInApprovalHistoryItemData? source)
        {
            if (source is null)
            {
                return null;
            }

            var historyItem = ToCheckInApprovalHistoryItemCore(source)!;
            // Joins the ticket entries with a comma and space, so entries 101 and 102 become "101,
            // 102"; an empty collection gives an empty string, while a null collection stays null.
            historyItem.Tickets = source.Tickets is null ? null : string.Join(", ", source.Tickets);

            return historyItem;
        }

        /// <summary>
        /// Location mappings in both directions are generated as they stand, with no hand-written
        /// adjustment.
        /// </summary>
        [return: NotNullIfNotNull(nameof(source))]
        public static partial OrganizationLocationData? ToOrganizationLocation(OrganizationLocationEntityRecord? source);

        [return: NotNullIfNotNull(nameof(source))]
        public static partial OrganizationLocationEntityRecord? ToOrganizationLocationsEntity(OrganizationLocationData? source);

        /// <summary>
        /// The settings key navigation is skipped by the generated copy; the wrapper below reduces
        /// it to its name.
        /// </summary>
        [MapperIgnoreSource(nameof(AgentApplicationRecord.WinAgentSettingsKey))]
        [return: NotNullIfNotNull(nameof(source))]
        private static partial TalleRex.EnterpriseServer.Base.WindowsAgent.ApplicationInfo? ToApplicationInfoCore(AgentApplicationRecord? source);

        public static TalleRex.EnterpriseServer.Base.WindowsAgent.ApplicationInfo? ToApplicationInfo(AgentApplicationRecord? source)
        {
            if (source is null)
            {
                return null;
            }

            var appInfo = ToApplicationInfoCore(source)!;
            // Stores only the key's Name, or null when the application has no settings key
            // attached.
            appInfo.WinAgentSettingsKey = source.WinAgentSettingsKey?.Name;

            return appInfo;
        }

        [return: NotNullIfNotNull(nameof(source))]
        public static partial AgentApplicationRecord? ToApplicationsEntity(TalleRex.EnterpriseServer.Base.WindowsAgent.ApplicationInfo? source);

        /// <summary>
        /// The Defender recommendation is mapped from the provider model into its entity by the
        /// generated code alone, with no wrapper or post-processing step.
        /// </summary>
        [return: NotNullIfNotNull(nameof(source))]
        public static partial AzureDefenderRecommendationEntity? ToAzureDefenderRecommendationEntity(AzureDefenderRecommendationEntry? source);
    }
}
