/*
 * Declares two-way conversions between database entities and service models. It covers security
 * compliance columns, their values and value history, data collection rules, user invitations,
 * Exchange archives and Azure Monitor alert objects. The partial methods have no bodies here;
 * Mapperly generates them by matching properties by name. Attributes route the email receiver and
 * metric criteria collections to differently named properties, and skip the metric criteria's link
 * back to its template in both directions. ToBool and the ToList and ToArray helpers give null
 * handling that the generated mappings and callers can reuse.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Riok.Mapperly.Abstractions;
using System.Data;

namespace TalleRex.EnterpriseServer.Code.Mapper
{
    public static partial class EsMapper
    {
        /// <summary>
        /// Entity-to-model direction of the compliance column pair. Mapperly copies properties
        /// whose names and types match, so a property renamed on only one side stays unmapped
        /// unless an attribute links the two names.
        /// </summary>
        public static partial SecurityComplianceDataColumn ToSecurityComplianceDataColumn(SecurityComplianceDataColumnEntity source);

        /// <summary>
        /// Reverse of the mapping above. Keep both in step when a column property is added, or a
        /// round trip from model to entity and back loses that property.
        /// </summary>
        public static partial SecurityComplianceDataColumnEntity ToSecurityComplianceDataColumnEntity(
            SecurityComplianceDataColumn source);


        /// <summary>
        /// Column values use the same entity and model split. Where another mapping in this class
        /// meets a property of one of these types, Mapperly can call the matching method here
        /// rather than needing a separate conversion.
        /// </summary>
        public static partial SecurityComplianceDataColumnValue ToSecurityComplianceDataColumnValue(
            SecurityComplianceDataColumnValueEntity source);

        /// <summary>
        /// Model-to-entity direction for column values; properties present only on the entity side
        /// are left at their defaults in the new entity.
        /// </summary>
        public static partial SecurityComplianceDataColumnValueEntity ToSecurityComplianceDataColumnValueEntity(
            SecurityComplianceDataColumnValue source);


        /// <summary>
        /// History entries map like current values but are kept as their own types, so a change to
        /// the value types does not carry over here automatically.
        /// </summary>
        public static partial SecurityComplianceDataColumnValueHistory ToSecurityComplianceDataColumnValueHistory(
            SecurityComplianceDataColumnValueHistoryEntity source);

        /// <summary>
        /// Reverse history mapping; builds a fresh entity from the model on each call.
        /// </summary>
        public static partial SecurityComplianceDataColumnValueHistoryEntity ToSecurityComplianceDataColumnValueHistoryEntity(
            SecurityComplianceDataColumnValueHistory source);

        /// <summary>
        /// Collapses a missing nullable flag to false, so null and false can no longer be told
        /// apart after mapping; for example null gives false and true stays true. Because it is a
        /// method of the mapper class with a bool? to bool signature, Mapperly can use it for such
        /// property conversions.
        /// </summary>
        private static bool ToBool(bool? value) => value ?? false;


        /// <summary>
        /// Applies map to each element eagerly and returns a new list, turning a null sequence into
        /// an empty list instead of throwing. For example, null gives [] while [1, 2] with x =&gt;
        /// x * 2 gives [2, 4]. The delegate runs for every element during this call, so its
        /// exceptions surface here.
        /// </summary>
        public static List<TDest> ToList<TSource, TDest>(this IEnumerable<TSource>? source, Func<TSource, TDest> map)
            => source is null ? [] : source.Select(map).ToList();

        /// <summary>
        /// Array counterpart of the list helper with the same null rule. A null source returns the
        /// shared instance from Array.Empty, so callers should not expect a distinct array for each
        /// empty result.
        /// </summary>
        public static TDest[] ToArray<TSource, TDest>(this IEnumerable<TSource>? source, Func<TSource, TDest> map)
            => source is null ? Array.Empty<TDest>() : source.Select(map).ToArray();

        // DataCollectionRuleModel
        public static partial 
            Data.Entity.Entities.DataCollectionRulesEntity 
            ToDataCollectionRulesEntity(
            TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules.DataCollectionRuleModel source
        );

        // DataCollectionRulesEntity
        public static partial 
            TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules.DataCollectionRuleModel
            ToDataCollectionRuleModel(
                this Data.Entity.Entities.DataCollectionRulesEntity source
                );

        // UserInvitationsEntity
        public static partial UserInvitation ToUserInvitation(UserInvitationsEntity source);

        // UserInvitation
        public static partial UserInvitationsEntity ToUserInvitationsEntity(UserInvitation source);

        // ExchangeAccountArchive
        public static partial TalleRex.Providers.Base.HostedSolution.ExchangeAccountArchive ToExchangeAccountArchive(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ExchangeAccountsArchivesEntity source);

        // ExchangeAccountsArchivesEntity
        public static partial Data.Entity.Entities.ExchangeAccountsArchivesEntity ToExchangeAccountsArchivesEntity(TalleRex.Providers.Base.HostedSolution.ExchangeAccountArchive source);

        // ActionGroupObject
        [MapProperty(nameof(AlertsActionGroupsEntity.AlertsEmailReceivers), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.ActionGroupObject.EmailReceivers))]
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.ActionGroupObject ToActionGroupObject(this AlertsActionGroupsEntity source);

        // AlertsActionGroupsEntity
        public static partial AlertsActionGroupsEntity ToAlertsActionGroupsEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.ActionGroupObject source);

        // EmailReceiver
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.EmailReceiver ToEmailReceiver(AlertsEmailReceiversEntity source);

        // AlertsEmailReceiversEntity
        public static partial AlertsEmailReceiversEntity ToAlertsEmailReceiversEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.EmailReceiver source);

        // ActivityLogAlertTemplate
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate ToActivityLogAlertTemplate(this AlertsActivityLogAlertTemplatesEntity source);

        // AlertsActivityLogAlertTemplatesEntity
        public static partial AlertsActivityLogAlertTemplatesEntity ToAlertsActivityLogAlertTemplatesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate source);

        // AlertTemplate
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate ToAlertTemplate(this AlertsTemplatesEntity source);

        // AlertsTemplatesEntity
        public static partial AlertsTemplatesEntity ToAlertsTemplatesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate source);

        // LogAlertActionTemplate
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.LogAlertActionTemplate ToLogAlertActionTemplate(this AlertsLogAlertActionTemplatesEntity source);

        // AlertsLogAlertActionTemplatesEntity
        public static partial AlertsLogAlertActionTemplatesEntity ToAlertsLogAlertActionTemplatesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.LogAlertActionTemplate source);

        // MetricCriteriaObject
        [MapperIgnoreTarget(nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaObject.MetricAlertTemplate))]
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaObject ToMetricCriteriaObject(AlertsMetricCriteriasEntity source);

        // AlertsMetricCriteriasEntity
        [MapperIgnoreTarget(nameof(AlertsMetricCriteriasEntity.MetricAlertTemplate))]
        public static partial AlertsMetricCriteriasEntity ToAlertsMetricCriteriasEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaObject source);
        
        // MetricAlertTemplate
        [MapProperty(nameof(AlertsMetricAlertTemplatesEntity.AlertsMetricCriterias), nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricAlertTemplate.Criterias))]
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricAlertTemplate ToMetricAlertTemplate(this AlertsMetricAlertTemplatesEntity source);

        // AlertsMetricAlertTemplatesEntity
        public static partial AlertsMetricAlertTemplatesEntity ToAlertsMetricAlertTemplatesEntity(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricAlertTemplate source);

        // SavedSearchObject
        public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.SavedSearchObject ToSavedSearchObject(this AlertsSavedSearchesEntity source);

        // AlertsSavedSearchesEntity
        public static partial AlertsSavedSearchesEntity ToAlertsSavedSearchesEntity(this TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.SavedSearchObject source);
    }
}
