// Stand-in for the models of ConnectWiseProxy.GeneratedProxy (the ConnectWise Manage REST API's objects), which no
// registry serves: plain data classes with only the properties TalleRex.EnterpriseServer.Code reads or sets, named as the API's JSON names them.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ConnectWiseProxy.GeneratedProxy
{
    public partial class AuditTrailEntry
    {
        public string AuditSource { get; set; }
        public string AuditSubType { get; set; }
        public string AuditType { get; set; }
        public string EnteredBy { get; set; }
        public string EnteredDate { get; set; }
        public string Text { get; set; }
    }

    public partial class BillingStatusReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class BillingTermsReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class BoardInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool? ProjectFlag { get; set; }
    }

    public partial class BoardItem
    {
        public BoardReference Board { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public partial class BoardReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class BoardStatus
    {
        public int? SortOrder { get; set; }
        public bool? CustomerPortalFlag { get; set; }
        public bool? Inactive { get; set; }
        public bool? ClosedStatus { get; set; }
        public BoardStatusEscalationStatus? EscalationStatus { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public partial class BoardStatusInfo
    {
        public bool? ClosedFlag { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public partial class BoardSubType
    {
        public BoardReference Board { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public ICollection<int> TypeAssociationIds { get; set; }
    }

    public partial class BoardType
    {
        public BoardReference Board { get; set; }
        public BoardTypeCategory? Category { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public partial class BoardTypeSubTypeItemAssociation
    {
        public ServiceItemReference Item { get; set; }
        public ServiceSubTypeReference SubType { get; set; }
        public ServiceTypeReference Type { get; set; }
    }

    public partial class Calendar
    {
        public string Name { get; set; }
    }

    public partial class CalendarReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class CallbackEntry
    {
        public string Description { get; set; }
        public string Url { get; set; }
        public int ObjectId { get; set; }
        public string Type { get; set; }
        public string Level { get; set; }
        public IDictionary<string, string> Links { get; set; }
        public IDictionary<string, object> AdditionalProperties { get; set; }
    }

    public partial class CatalogItem
    {
        public int Id { get; set; }
    }

    public partial class CatalogItemReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ChargeCode
    {
        public int Id { get; set; }
    }

    public partial class CommunicationTypeReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class Company
    {
        public CompanyReference BillToCompany { get; set; }
        public ContactReference BillingContact { get; set; }
        public SiteReference BillingSite { get; set; }
        public BillingTermsReference BillingTerms { get; set; }
        public ContactReference DefaultContact { get; set; }
        public int Id { get; set; }
        public string Identifier { get; set; }
        public MarketDescriptionReference Market { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public int? RevenueYear { get; set; }
        public SiteReference Site { get; set; }
        public CompanyStatusReference Status { get; set; }
        public SystemLocationReference Territory { get; set; }
        public TimeZoneSetupReference TimeZoneSetup { get; set; }
        public ICollection<CompanyTypeReference> Types { get; set; }
    }

    public partial class CompanyReference
    {
        public int? Id { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
    }

    public partial class CompanySite
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public CompanyReference Company { get; set; }
        public CountryReference Country { get; set; }
        public string FaxNumber { get; set; }
        public int Id { get; set; }
        public bool? InactiveFlag { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public StateReference StateReference { get; set; }
        public string Zip { get; set; }
        public IDictionary<string, string> _info { get; set; }
    }

    public partial class CompanyStatus
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public partial class CompanyStatusReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class CompanyTeam
    {
        public bool? AccountManagerFlag { get; set; }
        public SystemDepartmentReference Department { get; set; }
        public int Id { get; set; }
        public SystemLocationReference Location { get; set; }
        public MemberReference Member { get; set; }
        public bool? SalesFlag { get; set; }
        public TeamRoleReference TeamRole { get; set; }
        public bool? TechFlag { get; set; }
    }

    public partial class CompanyType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public partial class CompanyTypeAssociation
    {
        public int Id { get; set; }
        public CompanyTypeReference Type { get; set; }
    }

    public partial class CompanyTypeAssociation2
    {
        public CompanyReference Company { get; set; }
        public CompanyTypeReference Type { get; set; }
    }

    public partial class CompanyTypeReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class Contact
    {
        public ICollection<ContactCommunicationItem> CommunicationItems { get; set; }
        public CompanyReference Company { get; set; }
        public ICollection<CustomFieldValue> CustomFields { get; set; }
        public ContactDepartmentReference Department { get; set; }
        public string FacebookUrl { get; set; }
        public string FirstName { get; set; }
        public int Id { get; set; }
        public bool? IgnoreDuplicates { get; set; }
        public bool? InactiveFlag { get; set; }
        public string LastName { get; set; }
        public string LinkedInUrl { get; set; }
        public int? PortalSecurityLevel { get; set; }
        public SiteReference Site { get; set; }
        public string Title { get; set; }
        public string TwitterUrl { get; set; }
        public ICollection<ContactTypeReference> Types { get; set; }
        public IDictionary<string, string> _info { get; set; }
        public string DefaultPhoneNbr { get; set; }
        public string DefaultPhoneExtension { get; set; }
        public string DefaultPhoneType { get; set; }
    }

    public partial class ContactCommunication
    {
        public bool? DefaultFlag { get; set; }
        public string Value { get; set; }
        public CommunicationTypeReference Type { get; set; }
    }

    public partial class ContactCommunicationItem
    {
        public ContactCommunicationItemCommunicationType? CommunicationType { get; set; }
        public bool? DefaultFlag { get; set; }
        public string Extension { get; set; }
        public int? Id { get; set; }
        public CommunicationTypeReference Type { get; set; }
        public string Value { get; set; }
    }

    public partial class ContactDepartment
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public partial class ContactDepartmentReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ContactReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ContactType
    {
        public string Description { get; set; }
        public int Id { get; set; }
    }

    public partial class ContactTypeReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class Count
    {
        [JsonProperty("count")]
        public int Count1 { get; set; }
    }

    public partial class Country
    {
        public string CountryCode { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public partial class CountryReference
    {
        public int? Id { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
    }

    public partial class CurrencyReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
        public string CurrencyCode { get; set; }
    }

    public partial class CustomFieldValue
    {
        public string Caption { get; set; }
        public int? Id { get; set; }
        public object Value { get; set; }
    }

    public partial class DepartmentLocationInfo
    {
        public SystemDepartmentReference Department { get; set; }
        public SystemLocationReference Location { get; set; }
    }

    public partial class DocumentInfo
    {
        public int Id { get; set; }
    }

    public partial class Invoice
    {
        public double? ProductTotal { get; set; }
        public bool? AddToBatchEmailList { get; set; }
        public CompanyReference BillToCompany { get; set; }
        public CompanyReference Company { get; set; }
        public CurrencyReference Currency { get; set; }
        public string CustomerPO { get; set; }
        public DateTimeOffset? Date { get; set; }
        public DateTimeOffset? DueDate { get; set; }
        public int Id { get; set; }
        public string InternalNotes { get; set; }
        public string InvoiceNumber { get; set; }
        public string Reference { get; set; }
        public BillingStatusReference Status { get; set; }
        public InvoiceType Type { get; set; }
    }

    public partial class InvoiceInfo
    {
    }

    public partial class InvoiceReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class Location
    {
        public CalendarReference Calendar { get; set; }
    }

    public partial class MarketDescription
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public partial class MarketDescriptionReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class Member
    {
        public SystemDepartmentReference DefaultDepartment { get; set; }
        public bool? InactiveFlag { get; set; }
        public CalendarReference Calendar { get; set; }
        public SystemLocationReference DefaultLocation { get; set; }
        public int Id { get; set; }
        public string Identifier { get; set; }
        public bool? IsInactive { get; set; }
        public TimeZoneReference TimeZone { get; set; }
    }

    public partial class MemberReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class Opportunity
    {
        public CompanyReference BillToCompany { get; set; }
        public ContactReference BillToContact { get; set; }
        public SiteReference BillToSite { get; set; }
        public BillingTermsReference BillingTerms { get; set; }
        public int? BusinessUnitId { get; set; }
        public DateTimeOffset? CloseDate { get; set; }
        public DateTimeOffset? ClosedDate { get; set; }
        public CompanyReference Company { get; set; }
        public int? CompanyLocationId { get; set; }
        public ContactReference Contact { get; set; }
        public CurrencyReference Currency { get; set; }
        public DateTimeOffset ExpectedCloseDate { get; set; }
        public int Id { get; set; }
        public bool? IsDynamic { get; set; }
        public int? LocationId { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public MemberReference PrimarySalesRep { get; set; }
        public OpportunityPriorityReference Priority { get; set; }
        public OpportunityProbabilityReference Probability { get; set; }
        public CompanyReference ShipToCompany { get; set; }
        public ContactReference ShipToContact { get; set; }
        public SiteReference ShipToSite { get; set; }
        public SiteReference Site { get; set; }
        public string Source { get; set; }
        public OpportunityStageReference Stage { get; set; }
        public OpportunityStatusReference Status { get; set; }
        public OpportunityTypeReference Type { get; set; }
    }

    public partial class OpportunityPriorityReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class OpportunityProbabilityReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class OpportunityStage
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public partial class OpportunityStageReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class OpportunityStatusReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class OpportunityType
    {
        public string Description { get; set; }
    }

    public partial class OpportunityTypeReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class PatchOperation
    {
        public string Op { get; set; }
        public string Path { get; set; }
        public object Value { get; set; }
    }

    public partial class PortalSecurityLevel
    {
        public string Caption { get; set; }
        public string CaptionIdentifier { get; set; }
        public int Id { get; set; }
    }

    public partial class Priority
    {
        public int? SortOrder { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public partial class PriorityReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ProductItem
    {
        public ProductItemBillableOption? BillableOption { get; set; }
        public double? CalculatedPrice { get; set; }
        public CatalogItemReference CatalogItem { get; set; }
        public string CustomerDescription { get; set; }
        public string Description { get; set; }
        public InvoiceReference Invoice { get; set; }
        public double? Price { get; set; }
        public DateTimeOffset? PurchaseDate { get; set; }
        public double? Quantity { get; set; }
    }

    public partial class Project
    {
        public string Identifier { get; set; }
    }

    public partial class ProjectTicket
    {
        public double? ActualHours { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public AgreementReference Agreement { get; set; }
        public bool? AllowAllClientsPortalView { get; set; }
        public bool? Approved { get; set; }
        public string AutomaticEmailCc { get; set; }
        public bool? AutomaticEmailCcFlag { get; set; }
        public bool? AutomaticEmailContactFlag { get; set; }
        public bool? AutomaticEmailResourceFlag { get; set; }
        public TicketBillExpenses? BillExpenses { get; set; }
        public TicketBillProducts? BillProducts { get; set; }
        public TicketBillTime? BillTime { get; set; }
        public double? BillingAmount { get; set; }
        public TicketBillingMethod? BillingMethod { get; set; }
        public string City { get; set; }
        public string ClosedBy { get; set; }
        public string ContactEmailLookup { get; set; }
        public string ContactPhoneExtension { get; set; }
        public CountryReference Country { get; set; }
        public bool? CustomerUpdatedFlag { get; set; }
        public string DateResplan { get; set; }
        public SystemDepartmentReference Department { get; set; }
        public int? Duration { get; set; }
        public int? EscalationLevel { get; set; }
        public double? EstimatedExpenseCost { get; set; }
        public double? EstimatedExpenseRevenue { get; set; }
        public double? EstimatedProductCost { get; set; }
        public double? EstimatedProductRevenue { get; set; }
        public double? EstimatedTimeCost { get; set; }
        public double? EstimatedTimeRevenue { get; set; }
        public string ExternalXRef { get; set; }
        public bool? HasChildTicket { get; set; }
        public bool? HasMergedChildTicketFlag { get; set; }
        public double? HourlyRate { get; set; }
        public string InitialDescriptionFrom { get; set; }
        public string InitialInternalAnalysis { get; set; }
        public string InitialResolution { get; set; }
        public ICollection<string> IntegratorTags { get; set; }
        public bool? IsInSla { get; set; }
        public int? KnowledgeBaseCategoryId { get; set; }
        public int? KnowledgeBaseLinkId { get; set; }
        public TicketKnowledgeBaseLinkType? KnowledgeBaseLinkType { get; set; }
        public int? KnowledgeBaseSubCategoryId { get; set; }
        public int? LagDays { get; set; }
        public bool? LagNonworkingDaysFlag { get; set; }
        public int? MinutesBeforeWaiting { get; set; }
        public int? MinutesWaiting { get; set; }
        public string MobileGuid { get; set; }
        public OpportunityReference Opportunity { get; set; }
        public string PoNumber { get; set; }
        public bool? PredecessorClosedFlag { get; set; }
        public int? PredecessorId { get; set; }
        public TicketPredecessorType? PredecessorType { get; set; }
        public bool? ProcessNotifications { get; set; }
        public TicketRecordType? RecordType { get; set; }
        public bool? RequestForChangeFlag { get; set; }
        public int? ResPlanMinutes { get; set; }
        public int? ResolutionHours { get; set; }
        public int? ResolveMinutes { get; set; }
        public string ResolvedBy { get; set; }
        public string ResplanBy { get; set; }
        public int? ResplanHours { get; set; }
        public int? ResplanSkippedMinutes { get; set; }
        public int? RespondMinutes { get; set; }
        public string RespondedBy { get; set; }
        public int? RespondedHours { get; set; }
        public int? RespondedSkippedMinutes { get; set; }
        public ServiceLocationReference ServiceLocation { get; set; }
        public string SiteName { get; set; }
        public bool? SkipCallback { get; set; }
        public string SlaStatus { get; set; }
        public string StateIdentifier { get; set; }
        public double? SubBillingAmount { get; set; }
        public TicketSubBillingMethod? SubBillingMethod { get; set; }
        public string SubDateAccepted { get; set; }
        public ServiceTeamReference Team { get; set; }
        public WorkRoleReference WorkRole { get; set; }
        public WorkTypeReference WorkType { get; set; }
        public string Zip { get; set; }
        public string ClosedDate { get; set; }
        public BoardReference Board { get; set; }
        public double? BudgetHours { get; set; }
        public bool? ClosedFlag { get; set; }
        public CompanyReference Company { get; set; }
        public ContactReference Contact { get; set; }
        public string ContactEmailAddress { get; set; }
        public string ContactName { get; set; }
        public string ContactPhoneNumber { get; set; }
        public CurrencyReference Currency { get; set; }
        public string DateResolved { get; set; }
        public string DateResponded { get; set; }
        public string EscalationStartDateUTC { get; set; }
        public DateTimeOffset? EstimatedStartDate { get; set; }
        public int Id { get; set; }
        public TicketImpact? Impact { get; set; }
        public string InitialDescription { get; set; }
        public ServiceItemReference Item { get; set; }
        public SystemLocationReference Location { get; set; }
        public TicketReference MergedParentTicket { get; set; }
        public MemberReference Owner { get; set; }
        public PriorityReference Priority { get; set; }
        public DateTimeOffset RequiredDate { get; set; }
        public string Resources { get; set; }
        public TicketSeverity? Severity { get; set; }
        public SiteReference Site { get; set; }
        public SLAReference Sla { get; set; }
        public ServiceSourceReference Source { get; set; }
        public ServiceStatusReference Status { get; set; }
        public ServiceSubTypeReference SubType { get; set; }
        public string Summary { get; set; }
        public ServiceTypeReference Type { get; set; }
    }

    public partial class SLA
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? PlanWithinPercent { get; set; }
        public int? ResolutionPercent { get; set; }
        public int? RespondPercent { get; set; }
    }

    public partial class SLAPriority
    {
        public PriorityReference Priority { get; set; }
        public double? RespondHours { get; set; }
        public int? RespondPercent { get; set; }
        public double? PlanWithin { get; set; }
        public int? PlanWithinPercent { get; set; }
        public double? ResolutionHours { get; set; }
        public int? ResolutionPercent { get; set; }
    }

    public partial class SLAReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ScheduleEntry
    {
        public bool? CanDelete { get; set; }
        public bool? CanUpdate { get; set; }
        public bool? CompanyChat { get; set; }
        public bool? DispatchConfirmation { get; set; }
        public bool? Done { get; set; }
        public string EmailRelatedInfo { get; set; }
        public bool? EndedWithinSla { get; set; }
        public bool? EngineerDispatched { get; set; }
        public bool? Me { get; set; }
        public string NetMeetingURL { get; set; }
        public double? Score { get; set; }
        public bool? Sla { get; set; }
        public bool? TravelInSla { get; set; }
        public bool? TravelOutSla { get; set; }
        public IDictionary<string, string> _Info { get; set; }
        public string Name { get; set; }
        public ScheduleEntryWhere Where { get; set; }
        public string Description { get; set; }
        public double? Hours { get; set; }
        public bool? DoneFlag { get; set; }
        public bool? AcknowledgedFlag { get; set; }
        public bool? OwnerFlag { get; set; }
        public bool? MeetingFlag { get; set; }
        public bool? AllowScheduleConflictsFlag { get; set; }
        public bool? AddMemberToProjectFlag { get; set; }
        public int? ProjectRoleId { get; set; }
        public string MobileGuid { get; set; }
        public string AcknowledgedDate { get; set; }
        public string CloseDate { get; set; }
        public int Id { get; set; }
        public DateTimeOffset DateEnd { get; set; }
        public DateTimeOffset DateStart { get; set; }
        public MemberReference Member { get; set; }
        public int? ObjectId { get; set; }
    }

    public partial class ScheduleEntryReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ScheduleType
    {
        public string Name { get; set; }
    }

    public partial class ServiceItemReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ServiceNote
    {
        public ContactReference Contact { get; set; }
        public string CreatedBy { get; set; }
        public string DateCreated { get; set; }
        public bool? DetailDescriptionFlag { get; set; }
        public int Id { get; set; }
        public bool? InternalAnalysisFlag { get; set; }
        public bool? InternalFlag { get; set; }
        public MemberReference Member { get; set; }
        public bool? ProcessNotifications { get; set; }
        public bool? ResolutionFlag { get; set; }
        public string Text { get; set; }
        public IDictionary<string, string> _info { get; set; }
    }

    public partial class ServiceSourceReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ServiceStatusReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ServiceSubTypeReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ServiceTask
    {
        public int Id { get; set; }
        public string Notes { get; set; }
    }

    public partial class ServiceTemplate
    {
        public ServiceTypeReference Type { get; set; }
        public ServiceItemReference Item { get; set; }
        public ServiceSubTypeReference Subtype { get; set; }
        public ServiceLocationReference ServiceLocation { get; set; }
        public ServiceStatusReference Status { get; set; }
        public ServiceSourceReference Source { get; set; }
        public PriorityReference Priority { get; set; }
        public ServiceTeamReference Team { get; set; }
        public ContactReference Contact { get; set; }
        public SiteReference Site { get; set; }
        public bool? AssignedNotifyFlag { get; set; }
        public SystemLocationReference Location { get; set; }
        public SystemDepartmentReference Department { get; set; }
        public string Summary { get; set; }
        public string Problem { get; set; }
        public double? HoursBudget { get; set; }
        public string InternalAnalysis { get; set; }
        public bool? TimeBillableFlag { get; set; }
        public bool? ExpenseBillableFlag { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public string Reference { get; set; }
        public bool? BillComplete_Flag { get; set; }
        public bool? BillServiceSeparatelyFlag { get; set; }
        public double? BillingAmount { get; set; }
        public bool? BillUnapprovedTimeAndExpensesFlag { get; set; }
        public bool? OverrideFlag { get; set; }
        public bool? TimeInvoiceFlag { get; set; }
        public bool? ExpenseInvoiceFlag { get; set; }
        public bool? ProductInvoiceFlag { get; set; }
        public AgreementReference Agreement { get; set; }
        public ServiceTemplateBillingMethod? BillingMethod { get; set; }
        public TicketSeverity? Severity { get; set; }
        public TicketImpact? Impact { get; set; }
        public MemberReference AssignedBy { get; set; }
        public int? ScheduleDaysBefore { get; set; }
        public int? ServiceDaysBefore { get; set; }
        public bool? AttachScheduleToNewServiceFlag { get; set; }
        public bool? TemplateFlag { get; set; }
        public bool? EmailContactFlag { get; set; }
        public bool? EmailResourceFlag { get; set; }
        public bool? EmailCCFlag { get; set; }
        public string EmailCC { get; set; }
        public bool? RestrictDownpaymentFlag { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public IDictionary<string, string> _info { get; set; }
        public BoardReference Board { get; set; }
        public CompanyReference Company { get; set; }
    }

    public partial class ServiceTypeReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class SiteReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
        public IDictionary<string, object> AdditionalProperties { get; set; }
    }

    public partial class State
    {
        public CountryReference Country { get; set; }
        public int Id { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
    }

    public partial class StateReference
    {
        public int? Id { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
    }

    public partial class SuccessResponse
    {
    }

    public partial class SystemDepartmentReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class SystemLocationReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class TeamRole
    {
        public bool? AccountManagerFlag { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public bool? SalesFlag { get; set; }
        public bool? TechFlag { get; set; }
    }

    public partial class TeamRoleReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class Ticket
    {
        public ICollection<object> Activities { get; set; }
        public int? ActivityId { get; set; }
        public double? ActualHours { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public AgreementReference Agreement { get; set; }
        public bool? AllowAllClientsPortalView { get; set; }
        public ICollection<MemberReference> AllowedMembers { get; set; }
        public bool? Approved { get; set; }
        public MemberReference Approver { get; set; }
        public string AttachmentFilename { get; set; }
        public string AutomaticEmailCc { get; set; }
        public bool? AutomaticEmailCcFlag { get; set; }
        public bool? AutomaticEmailContactFlag { get; set; }
        public bool? AutomaticEmailResourceFlag { get; set; }
        public TicketBillExpenses? BillExpenses { get; set; }
        public TicketBillProducts? BillProducts { get; set; }
        public TicketBillTime? BillTime { get; set; }
        public double? BillingAmount { get; set; }
        public TicketBillingMethod? BillingMethod { get; set; }
        public bool? BudgetFlag { get; set; }
        public string City { get; set; }
        public string ClosedBy { get; set; }
        public ICollection<object> ConfigurationItems { get; set; }
        public string ContactEmailLookup { get; set; }
        public string ContactPhoneExtension { get; set; }
        public CountryReference Country { get; set; }
        public bool? CustomerUpdatedFlag { get; set; }
        public string DateResplan { get; set; }
        public SystemDepartmentReference Department { get; set; }
        public ICollection<object> Documents { get; set; }
        public int? Duration { get; set; }
        public int? EscalationLevel { get; set; }
        public double? EstimatedExpenseCost { get; set; }
        public double? EstimatedExpenseRevenue { get; set; }
        public double? EstimatedProductCost { get; set; }
        public double? EstimatedProductRevenue { get; set; }
        public double? EstimatedTimeCost { get; set; }
        public double? EstimatedTimeRevenue { get; set; }
        public ICollection<object> Expenses { get; set; }
        public string ExternalXRef { get; set; }
        public bool? HasChildTicket { get; set; }
        public bool? HasMergedChildTicketFlag { get; set; }
        public string HoldReason { get; set; }
        public double? HourlyRate { get; set; }
        public string InitialDescriptionFrom { get; set; }
        public string InitialInternalAnalysis { get; set; }
        public string InitialResolution { get; set; }
        public ICollection<string> IntegratorTags { get; set; }
        public bool? IsInSla { get; set; }
        public int? KnowledgeBaseCategoryId { get; set; }
        public int? KnowledgeBaseLinkId { get; set; }
        public TicketKnowledgeBaseLinkType? KnowledgeBaseLinkType { get; set; }
        public int? KnowledgeBaseSubCategoryId { get; set; }
        public int? LagDays { get; set; }
        public bool? LagNonworkingDaysFlag { get; set; }
        public ICollection<object> LimitedResourceOptions { get; set; }
        public ICollection<MemberReference> Members { get; set; }
        public int? MinutesBeforeWaiting { get; set; }
        public int? MinutesWaiting { get; set; }
        public string MobileGuid { get; set; }
        public ICollection<ServiceNote> Notes { get; set; }
        public OpportunityReference Opportunity { get; set; }
        public ICollection<string> OpportunityNumbers { get; set; }
        public int? ParentTicketId { get; set; }
        public string PoNumber { get; set; }
        public bool? PredecessorClosedFlag { get; set; }
        public int? PredecessorId { get; set; }
        public TicketPredecessorType? PredecessorType { get; set; }
        public ICollection<object> Priorities { get; set; }
        public bool? ProcessNotifications { get; set; }
        public ICollection<object> Products { get; set; }
        public TicketRecordType? RecordType { get; set; }
        public object RecurringTicketOption { get; set; }
        public bool? RequestForChangeFlag { get; set; }
        public ICollection<object> Requests { get; set; }
        public int? ResPlanMinutes { get; set; }
        public int? ResolutionHours { get; set; }
        public int? ResolveMinutes { get; set; }
        public string ResolvedBy { get; set; }
        public string ResplanBy { get; set; }
        public int? ResplanHours { get; set; }
        public int? ResplanSkippedMinutes { get; set; }
        public int? RespondMinutes { get; set; }
        public string RespondedBy { get; set; }
        public int? RespondedHours { get; set; }
        public int? RespondedSkippedMinutes { get; set; }
        public ICollection<object> SalesOrders { get; set; }
        public ICollection<ScheduleEntryReference> Schedule { get; set; }
        public ServiceLocationReference ServiceLocation { get; set; }
        public string SiteName { get; set; }
        public bool? SkipCallback { get; set; }
        public string SlaStatus { get; set; }
        public string StateIdentifier { get; set; }
        public double? SubBillingAmount { get; set; }
        public TicketSubBillingMethod? SubBillingMethod { get; set; }
        public string SubDateAccepted { get; set; }
        public ICollection<object> SurveyResults { get; set; }
        public ICollection<string> Tags { get; set; }
        public ICollection<ServiceTask> Tasks { get; set; }
        public ServiceTeamReference Team { get; set; }
        public ICollection<TimeEntryReference> TimeEntries { get; set; }
        public string WbsCode { get; set; }
        public WorkRoleReference WorkRole { get; set; }
        public WorkTypeReference WorkType { get; set; }
        public string Zip { get; set; }
        public string ClosedDate { get; set; }
        public BoardReference Board { get; set; }
        public double? BudgetHours { get; set; }
        public bool? ClosedFlag { get; set; }
        public CompanyReference Company { get; set; }
        public ContactReference Contact { get; set; }
        public string ContactEmailAddress { get; set; }
        public string ContactName { get; set; }
        public string ContactPhoneNumber { get; set; }
        public CurrencyReference Currency { get; set; }
        public string DateResolved { get; set; }
        public string DateResponded { get; set; }
        public string EscalationStartDateUTC { get; set; }
        public DateTimeOffset? EstimatedStartDate { get; set; }
        public int Id { get; set; }
        public TicketImpact? Impact { get; set; }
        public string InitialDescription { get; set; }
        public ServiceItemReference Item { get; set; }
        public SystemLocationReference Location { get; set; }
        public TicketReference MergedParentTicket { get; set; }
        public MemberReference Owner { get; set; }
        public PriorityReference Priority { get; set; }
        public DateTimeOffset RequiredDate { get; set; }
        public string Resources { get; set; }
        public TicketSeverity? Severity { get; set; }
        public SiteReference Site { get; set; }
        public SLAReference Sla { get; set; }
        public ServiceSourceReference Source { get; set; }
        public ServiceStatusReference Status { get; set; }
        public ServiceSubTypeReference SubType { get; set; }
        public string Summary { get; set; }
        public ServiceTypeReference Type { get; set; }
        public IDictionary<string, string> _info { get; set; }
    }

    public partial class TicketBundle
    {
        public ICollection<int> ChildTicketIds { get; set; }
    }

    public partial class TicketMerge
    {
        public ICollection<int> MergeTicketIds { get; set; }
        public ServiceStatusReference Status { get; set; }
    }

    public partial class TicketReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class TimeEntry
    {
        public double? ActualHours { get; set; }
        public TimeEntryBillableOption? BillableOption { get; set; }
        public int? ChargeToId { get; set; }
        public TimeEntryChargeToType? ChargeToType { get; set; }
        public string EnteredBy { get; set; }
        public double? HoursDeduct { get; set; }
        public int Id { get; set; }
        public MemberReference Member { get; set; }
        public string Notes { get; set; }
        public DateTimeOffset TimeEnd { get; set; }
        public DateTimeOffset TimeStart { get; set; }
        public WorkTypeReference WorkType { get; set; }
        public IDictionary<string, string> _info { get; set; }
    }

    public partial class TimeEntryReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class TimeZoneReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class TimeZoneSetupReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class UserDefinedField
    {
        public string Caption { get; set; }
        public int Id { get; set; }
    }

    public partial class WorkTypeReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum BoardTypeCategory
    {
        Reactive,
        Proactive
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketSeverity
    {
        Low,
        Medium,
        High
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketImpact
    {
        Low,
        Medium,
        High
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum InvoiceType
    {
        Agreement,
        CreditMemo,
        DownPayment,
        Miscellaneous,
        Progress,
        Standard
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProductItemBillableOption
    {
        Billable,
        DoNotBill,
        NoCharge
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TimeEntryBillableOption
    {
        Billable,
        DoNotBill,
        NoCharge,
        NoDefault
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TimeEntryChargeToType
    {
        ServiceTicket = 1,
        ProjectTicket = 2,
        ChargeCode = 3,
        Activity = 4
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum BoardStatusEscalationStatus
    {
        NotResponded,
        Responded,
        ResolutionPlan,
        Resolved,
        NoEscalation,
        WeAreWaitingDoNotEscalate,
        WeDoNotRespond,
        WeHaveCreatedAPlan,
        WeHaveResolved,
        WeHaveResponded
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ContactCommunicationItemCommunicationType
    {
        Phone,
        Fax,
        Email
    }

    public partial class WorkRoleReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ServiceTeamReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ServiceLocationReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class OpportunityReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class AgreementReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ProjectReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    public partial class ScheduleEntryWhere
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketRecordType
    {
        ServiceTicket,
        ProjectTicket,
        ProjectIssue
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketKnowledgeBaseLinkType
    {
        Activity,
        ProjectIssue,
        KnowledgeBaseArticle,
        ProjectTicket,
        ServiceTicket,
        Time
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketBillTime
    {
        Billable,
        DoNotBill,
        NoCharge,
        NoDefault
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketBillExpenses
    {
        Billable,
        DoNotBill,
        NoCharge,
        NoDefault
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketBillProducts
    {
        Billable,
        DoNotBill,
        NoCharge,
        NoDefault
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketPredecessorType
    {
        Ticket,
        Phase
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketBillingMethod
    {
        ActualRates,
        FixedFee,
        NotToExceed,
        OverrideRate
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketSubBillingMethod
    {
        ActualRates,
        FixedFee,
        NotToExceed,
        OverrideRate
    }

}
