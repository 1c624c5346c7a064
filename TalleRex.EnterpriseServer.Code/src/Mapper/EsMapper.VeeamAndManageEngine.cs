/*
 * Converts between stored entity types, domain types and ConnectWise generated proxy types. It
 * covers ConnectWise tickets, API callbacks and email security alerts, OneDrive shortcuts, Veeam
 * O365 jobs, sessions, logs and objects, custom fields, and ManageEngine SDP tickets, notes and
 * mappings. Most methods are partial methods whose bodies the Mapperly source generator writes by
 * matching property names, with attributes to skip or rename members. Where a value cannot be
 * copied by name, a public wrapper first calls a private generated Core method and then sets those
 * fields itself.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.CustomFields;
using TalleRex.EnterpriseServer.Base.ManageEngine;
using TalleRex.EnterpriseServer.Base.ManageEngine.Mapping;
using TalleRex.EnterpriseServer.Base.SharePointOnline;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.SharePointOnlineServices;
using Riok.Mapperly.Abstractions;
using Ticket = ConnectWiseProxy.GeneratedProxy.Ticket;
using ProjectTicket = ConnectWiseProxy.GeneratedProxy.ProjectTicket;
using TicketSubBillingMethod = ConnectWiseProxy.GeneratedProxy.TicketSubBillingMethod;
using TicketKnowledgeBaseLinkType = ConnectWiseProxy.GeneratedProxy.TicketKnowledgeBaseLinkType;
using TicketBillTime = ConnectWiseProxy.GeneratedProxy.TicketBillTime;
using TicketBillExpenses = ConnectWiseProxy.GeneratedProxy.TicketBillExpenses;
using TicketBillProducts = ConnectWiseProxy.GeneratedProxy.TicketBillProducts;
using TicketPredecessorType = ConnectWiseProxy.GeneratedProxy.TicketPredecessorType;

namespace TalleRex.EnterpriseServer.Code.Mapper;

public static partial class EsMapper
{
        /// <summary>
        /// Extension method that copies every property the two ticket types share by name. Each
        /// ignored target is left at its default in the new Ticket, so callers needing notes,
        /// members, schedule, products and so on must fill them separately.
        /// </summary>
        [MapperIgnoreTarget(nameof(Ticket.TimeEntries))]
        [MapperIgnoreTarget(nameof(Ticket.Notes))]
        [MapperIgnoreTarget(nameof(Ticket.ActivityId))]
        [MapperIgnoreTarget(nameof(Ticket.Members))]
        [MapperIgnoreTarget(nameof(Ticket.SalesOrders))]
        [MapperIgnoreTarget(nameof(Ticket.Requests))]
        [MapperIgnoreTarget(nameof(Ticket.Tasks))]
        [MapperIgnoreTarget(nameof(Ticket.Activities))]
        [MapperIgnoreTarget(nameof(Ticket.Documents))]
        [MapperIgnoreTarget(nameof(Ticket.Expenses))]
        [MapperIgnoreTarget(nameof(Ticket.Schedule))]
        [MapperIgnoreTarget(nameof(Ticket.SurveyResults))]
        [MapperIgnoreTarget(nameof(Ticket.ConfigurationItems))]
        [MapperIgnoreTarget(nameof(Ticket.Products))]
        [MapperIgnoreTarget(nameof(Ticket.HoldReason))]
        [MapperIgnoreTarget(nameof(Ticket.ParentTicketId))]
        [MapperIgnoreTarget(nameof(Ticket.WbsCode))]
        [MapperIgnoreTarget(nameof(Ticket.Approver))]
        [MapperIgnoreTarget(nameof(Ticket.Priorities))]
        [MapperIgnoreTarget(nameof(Ticket.BudgetFlag))]
        [MapperIgnoreTarget(nameof(Ticket.AllowedMembers))]
        [MapperIgnoreTarget(nameof(Ticket.OpportunityNumbers))]
        [MapperIgnoreTarget(nameof(Ticket.Tags))]
        [MapperIgnoreTarget(nameof(Ticket.AttachmentFilename))]
        [MapperIgnoreTarget(nameof(Ticket.RecurringTicketOption))]
        [MapperIgnoreTarget(nameof(Ticket.LimitedResourceOptions))]
        public static partial Ticket ToTicket(this ProjectTicket source);
        
        /// <summary>
        /// ConnectWiseTicket is not populated, so the returned entry carries only the callback's
        /// own scalar fields.
        /// </summary>
        [MapperIgnoreTarget(nameof(ConnectWiseApiCallbackEntry.ConnectWiseTicket))]
        public static partial ConnectWiseApiCallbackEntry ToConnectWiseApiCallbackEntry(ConnectWiseProxy.GeneratedProxy.CallbackEntry source);
        
        /// <summary>
        /// Links and AdditionalProperties stay unset on the proxy object built from the stored
        /// entry.
        /// </summary>
        [MapperIgnoreTarget(nameof(ConnectWiseProxy.GeneratedProxy.CallbackEntry.Links))]
        [MapperIgnoreTarget(nameof(ConnectWiseProxy.GeneratedProxy.CallbackEntry.AdditionalProperties))]
        public static partial ConnectWiseProxy.GeneratedProxy.CallbackEntry ToCallbackEntry(ConnectWiseApiCallbackEntry source);

        /// <summary>
        /// The EsUser and Item navigation properties on the entity are deliberately not read. The
        /// result is completed by the public wrapper below.
        /// </summary>
        [MapperIgnoreSource(nameof(SharepointOnlineOneDriveShortcutsEntity.EsUser))]
        [MapperIgnoreSource(nameof(SharepointOnlineOneDriveShortcutsEntity.Item))]
        private static partial SharepointOnlineOneDriveShortcut ToSharepointOnlineOneDriveShortcutCore(SharepointOnlineOneDriveShortcutsEntity source);
    
        public static SharepointOnlineOneDriveShortcut ToSharepointOnlineOneDriveShortcut(SharepointOnlineOneDriveShortcutsEntity source)
        {
            // Null input short-circuits before the generated mapping is called.
            if (source == null) return null;
        
            var target = ToSharepointOnlineOneDriveShortcutCore(source);
            // SiteId is derived from the URL rather than copied, and it overwrites whatever the
            // core mapping produced. A null SiteUrl yields 0 instead of calling GetId.
            target.SiteId = source.SiteUrl == null ? 0 : SharePointOnlineSiteCollection.GetId(source.SiteUrl);
            return target;
        }

        /// <summary>
        /// Reverse direction is fully generated, with no hand-written step for SiteId or SiteUrl.
        /// </summary>
        public static partial SharepointOnlineOneDriveShortcutsEntity ToSharepointOnlineOneDriveShortcutsEntity(SharepointOnlineOneDriveShortcut source);
        
        public static partial VeeamO365Job ToVeeamO365Job(this VeeamO365JobsEntity source);
        public static partial VeeamO365JobsEntity ToVeeamO365JobsEntity(VeeamO365Job source);
        
        /// <summary>
        /// The entity's log collection is named differently from the domain's Logs, so it is routed
        /// explicitly. Mapperly converts each element with the log mapping declared below.
        /// </summary>
        [MapProperty(nameof(VeeamO365JobSessionsEntity.VeeamO365JobSessionLogs), nameof(VeeamO365JobSession.Logs))]
        public static partial VeeamO365JobSession ToVeeamO365JobSession(this VeeamO365JobSessionsEntity source);
        /// <summary>
        /// Mirror of the session mapping, sending Logs back into the entity's log collection.
        /// </summary>
        [MapProperty(nameof(VeeamO365JobSession.Logs), nameof(VeeamO365JobSessionsEntity.VeeamO365JobSessionLogs))]
        public static partial VeeamO365JobSessionsEntity ToVeeamO365JobSessionsEntity(VeeamO365JobSession source);
        
        public static partial VeeamO365JobSessionLog ToVeeamO365JobSessionLog(this VeeamO365JobSessionLogsEntity source);
        public static partial VeeamO365JobSessionLogsEntity ToVeeamO365JobSessionLogsEntity(VeeamO365JobSessionLog source);
        
        public static partial VeeamO365JobSessionObject ToVeeamO365JobSessionObject(this VeeamO365JobSessionObjectsEntity source);
        public static partial VeeamO365JobSessionObjectsEntity ToVeeamO365JobSessionObjectsEntity(VeeamO365JobSessionObject source);

        public static partial CustomField ToCustomField(CustomFieldsEntity source);
        public static partial CustomFieldsEntity ToCustomFieldsEntity(CustomField source);

        /// <summary>
        /// The notes collection on the new entity is left unset; notes are converted one by one
        /// with the note mappings further down.
        /// </summary>
        [MapperIgnoreTarget(nameof(ManageEngineSdpConnectWiseTicketEntity.ManageEngineSdpConnectWiseTicketNotes))]
        public static partial ManageEngineSdpConnectWiseTicketEntity ToManageEngineSdpConnectWiseTicketEntity(ManageEngineSdpConnectWiseTicket source);
        public static partial ManageEngineSdpConnectWiseTicket ToManageEngineSdpConnectWiseTicket(ManageEngineSdpConnectWiseTicketEntity source);

        /// <summary>
        /// Both enum properties are excluded here because the wrapper stores them as short values
        /// after the generated copy.
        /// </summary>
        [MapperIgnoreSource(nameof(ManageEngineSdpConnectWiseMapping.MappingType))]
        [MapperIgnoreSource(nameof(ManageEngineSdpConnectWiseMapping.FieldType))]
        private static partial ManageEngineSdpConnectWiseMappingEntity ToManageEngineSdpConnectWiseMappingEntityCore(ManageEngineSdpConnectWiseMapping source);
        
        public static ManageEngineSdpConnectWiseMappingEntity ToManageEngineSdpConnectWiseMappingEntity(ManageEngineSdpConnectWiseMapping source)
        {
            // Returns null despite the non-nullable signature; the null-forgiving operator only
            // silences the warning.
            if (source == null) return null!;

            var target = ToManageEngineSdpConnectWiseMappingEntityCore(source);
            // Enum values are narrowed to short, so each member must lie within the short range.
            // For example, an enum value of 3 is stored as 3.
            target.MappingType = (short)source.MappingType;
            target.FieldType = (short)source.FieldType;
            return target;
        }
        
        [MapperIgnoreTarget(nameof(ManageEngineSdpConnectWiseMapping.MappingType))]
        [MapperIgnoreTarget(nameof(ManageEngineSdpConnectWiseMapping.FieldType))]
        private static partial ManageEngineSdpConnectWiseMapping ToManageEngineSdpConnectWiseMappingCore(ManageEngineSdpConnectWiseMappingEntity source);
        
        public static ManageEngineSdpConnectWiseMapping ToManageEngineSdpConnectWiseMapping(ManageEngineSdpConnectWiseMappingEntity source)
        {
            if (source == null) return null!;

            var target = ToManageEngineSdpConnectWiseMappingCore(source);
            // Casting a short back to an enum does not check that a member is defined, so an
            // unknown stored number such as 99 comes through as that raw value.
            target.MappingType = (ManageEngineSdpMappingType)source.MappingType;
            target.FieldType = (ManageEngineSdpMappingFieldType)source.FieldType;
            return target;
        }
        
        /// <summary>
        /// The note's parent ticket reference is not read, so only the note's own fields reach the
        /// entity.
        /// </summary>
        [MapperIgnoreSource(nameof(ManageEngineSdpConnectWiseTicketNote.ManageEngineSdpConnectWiseTicket))]
        public static partial ManageEngineSdpConnectWiseTicketNoteEntity ToManageEngineSdpConnectWiseTicketNoteEntity(ManageEngineSdpConnectWiseTicketNote source);
        
        /// <summary>
        /// The parent ticket on the resulting note stays null; the caller must attach it if it is
        /// needed.
        /// </summary>
        [MapperIgnoreTarget(nameof(ManageEngineSdpConnectWiseTicketNote.ManageEngineSdpConnectWiseTicket))]
        public static partial ManageEngineSdpConnectWiseTicketNote ToManageEngineSdpConnectWiseTicketNote(ManageEngineSdpConnectWiseTicketNoteEntity source);

        /// <summary>
        /// Alerts convert in both directions purely by matching property names.
        /// </summary>
        public static partial ConnectWiseEmailSecurityAlertEntity ToConnectWiseEmailSecurityAlertEntity(ConnectWiseEmailSecurityAlert source);
        public static partial ConnectWiseEmailSecurityAlert ToConnectWiseEmailSecurityAlert(ConnectWiseEmailSecurityAlertEntity source);

        /// <summary>
        /// Only entity creation is mapped for DKIM signatures; no reverse conversion is declared
        /// alongside it.
        /// </summary>
        public static partial ConnectWiseDomainDkimSignatureEntity ToConnectWiseDomainDkimSignatureEntity(ConnectWiseDomainDkimSignature source);
}
