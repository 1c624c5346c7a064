/*
 * Converts ConnectWise data between three shapes: database entities, the generated ConnectWise
 * proxy types and the program's own ConnectWise model types. Riok.Mapperly generates the bodies of
 * the partial methods at build time by matching members. Some members cannot be matched that way:
 * SettingId changes between a stored number and the SecurityComplianceBaselinePolicySetting enum,
 * and the template audit fields come out of a dictionary. For those, a private Core partial leaves
 * the member out, and a public wrapper calls the Core method and then fills the member by hand.
 * Each wrapper returns null for null input before the Core method runs.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Riok.Mapperly.Abstractions;

namespace TalleRex.EnterpriseServer.Code.Mapper;

public static partial class EsMapper
{
    /// <summary>
    /// The Setting navigation on the entity is not copied, and the generated code does not touch
    /// SettingId. That leaves the enum conversion to the public wrapper below, so this Core method
    /// must only be called through it.
    /// </summary>
    [MapperIgnoreSource(nameof(SecurityComplianceBaselinePolicySettingStateEntity.Setting))]
    [MapperIgnoreTarget(nameof(SecurityComplianceBaselinePolicySettingState.SettingId))]
    private static partial SecurityComplianceBaselinePolicySettingState ToSecurityComplianceBaselinePolicySettingStateCore(
        SecurityComplianceBaselinePolicySettingStateEntity source);

    /// <summary>
    /// Builds the model from the Core mapping and then supplies the one member the Core method
    /// skips, so the result has every mapped member plus the typed SettingId.
    /// </summary>
    public static SecurityComplianceBaselinePolicySettingState ToSecurityComplianceBaselinePolicySettingState(
        SecurityComplianceBaselinePolicySettingStateEntity source)
    {
        // Returning early means neither the generated Core code nor the SettingId read ever
        // receives null.
        if (source == null) return null;

        var s = ToSecurityComplianceBaselinePolicySettingStateCore(source);
        // An explicit enum cast does no range check. A stored 3 becomes the enum member whose
        // underlying value is 3, and a number with no defined member still passes through as an
        // unnamed enum value.
        s.SettingId = (SecurityComplianceBaselinePolicySetting)source.SettingId;
        return s;
    }
    
    /// <summary>
    /// The entity's SettingId is filled by the wrapper, and its ConnectWiseConfiguration navigation
    /// is not assigned at all. The new entity keeps whatever that property holds after
    /// construction, and the caller links it if needed.
    /// </summary>
    [MapperIgnoreTarget(nameof(ConnectWiseSecurityComplianceBaselinePolicyTicketEntity.SettingId))]
    [MapperIgnoreTarget(nameof(ConnectWiseSecurityComplianceBaselinePolicyTicketEntity.ConnectWiseConfiguration))]
    private static partial ConnectWiseSecurityComplianceBaselinePolicyTicketEntity ToConnectWiseSecurityComplianceBaselinePolicyTicketEntityCore(
        ConnectWiseSecurityComplianceBaselinePolicyTicket source);

    /// <summary>
    /// Extension method that maps the model ticket to a new entity for storage, the reverse of
    /// ToConnectWiseSecurityComplianceBaselinePolicyTicket below.
    /// </summary>
    public static ConnectWiseSecurityComplianceBaselinePolicyTicketEntity ToConnectWiseSecurityComplianceBaselinePolicyTicketEntity(
        this ConnectWiseSecurityComplianceBaselinePolicyTicket source)
    {
        if (source == null) return null;

        // The Core result is complete except for SettingId, which is set next.
        var e = ToConnectWiseSecurityComplianceBaselinePolicyTicketEntityCore(source);
        // Stores the enum's underlying value in the byte column, so a member with value 3 is saved
        // as 3. The explicit cast is what allows the enum to go into a byte.
        e.SettingId = (byte)source.SettingId;
        return e;
    }
    
    /// <summary>
    /// Both navigation properties, Setting and ConnectWiseConfiguration, are skipped on the way out
    /// of the database, so the model never carries them. SettingId is skipped here and converted in
    /// the wrapper.
    /// </summary>
    [MapperIgnoreTarget(nameof(ConnectWiseSecurityComplianceBaselinePolicyTicket.SettingId))]
    [MapperIgnoreSource(nameof(ConnectWiseSecurityComplianceBaselinePolicyTicketEntity.Setting))]
    [MapperIgnoreSource(nameof(ConnectWiseSecurityComplianceBaselinePolicyTicketEntity.ConnectWiseConfiguration))]
    private static partial ConnectWiseSecurityComplianceBaselinePolicyTicket ToConnectWiseSecurityComplianceBaselinePolicyTicketCore(
        ConnectWiseSecurityComplianceBaselinePolicyTicketEntity source);

    /// <summary>
    /// Extension method that reads a stored ticket entity back into the model type and restores
    /// SettingId as an enum.
    /// </summary>
    public static ConnectWiseSecurityComplianceBaselinePolicyTicket ToConnectWiseSecurityComplianceBaselinePolicyTicket(
        this ConnectWiseSecurityComplianceBaselinePolicyTicketEntity source)
    {
        if (source == null) return null;

        var t = ToConnectWiseSecurityComplianceBaselinePolicyTicketCore(source);
        // Same enum conversion as in the state mapping above: the stored number becomes the enum
        // member with that underlying value, with no range check.
        t.SettingId = (SecurityComplianceBaselinePolicySetting)source.SettingId;
        return t;
    }
    
    /// <summary>
    /// Plain member-by-member mappings from proxy types to model types, generated entirely by
    /// Mapperly. When a source member and a target member have the types of one of the reference
    /// mappings declared next, Mapperly can use that method for the nested member.
    /// </summary>
    public static partial ConnectWiseTimeEntry ToConnectWiseTimeEntry(ConnectWiseProxy.GeneratedProxy.TimeEntry source);

    public static partial ConnectWiseCompanyReference ToConnectWiseCompanyReference(
        ConnectWiseProxy.GeneratedProxy.CompanyReference source);

    /// <summary>
    /// The member reference is the only type in this group that is also mapped back, from the model
    /// to the proxy type on the next line. This lets a model member reference be turned into a
    /// proxy reference before a request is sent.
    /// </summary>
    public static partial ConnectWiseMemberReference ToConnectWiseMemberReference(ConnectWiseProxy.GeneratedProxy.MemberReference source);
    public static partial ConnectWiseProxy.GeneratedProxy.MemberReference ToMemberReference(ConnectWiseMemberReference source);
    /// <summary>
    /// Each of these references maps to its own model type, rather than to a shared id/name type as
    /// in the template section.
    /// </summary>
    public static partial ConnectWiseWorkTypeReference ToConnectWiseWorkTypeReference(ConnectWiseProxy.GeneratedProxy.WorkTypeReference source);
    public static partial ConnectWiseWorkRoleReference ToConnectWiseWorkRoleReference(ConnectWiseProxy.GeneratedProxy.WorkRoleReference source);
    public static partial ConnectWiseTicketReference ToConnectWiseTicketReference(ConnectWiseProxy.GeneratedProxy.TicketReference source);
    public static partial ConnectWiseProjectReference ToConnectWiseProjectReference(ConnectWiseProxy.GeneratedProxy.ProjectReference source);
    public static partial ConnectWiseTimeEntryStatus ToConnectWiseTimeEntryStatus(ConnectWiseProxy.GeneratedProxy.TimeEntryStatus source);
    
    /// <summary>
    /// Every MapProperty pairs the same-named property on ServiceTemplate and
    /// ConnectWiseApiTemplate, which spells out each pairing explicitly. Nested reference members
    /// are converted by the reference mappings at the end of the class. Which overload is used
    /// depends on each property's source type.
    /// </summary>
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Board), nameof(ConnectWiseApiTemplate.Board))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Type), nameof(ConnectWiseApiTemplate.Type))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Item), nameof(ConnectWiseApiTemplate.Item))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Subtype), nameof(ConnectWiseApiTemplate.Subtype))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.ServiceLocation), nameof(ConnectWiseApiTemplate.ServiceLocation))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Status), nameof(ConnectWiseApiTemplate.Status))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Source), nameof(ConnectWiseApiTemplate.Source))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Priority), nameof(ConnectWiseApiTemplate.Priority))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Team), nameof(ConnectWiseApiTemplate.Team))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Company), nameof(ConnectWiseApiTemplate.Company))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Contact), nameof(ConnectWiseApiTemplate.Contact))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Site), nameof(ConnectWiseApiTemplate.Site))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.AssignedNotifyFlag), nameof(ConnectWiseApiTemplate.AssignedNotifyFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Location), nameof(ConnectWiseApiTemplate.Location))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Department), nameof(ConnectWiseApiTemplate.Department))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Summary), nameof(ConnectWiseApiTemplate.Summary))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Problem), nameof(ConnectWiseApiTemplate.Problem))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.HoursBudget), nameof(ConnectWiseApiTemplate.HoursBudget))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.InternalAnalysis), nameof(ConnectWiseApiTemplate.InternalAnalysis))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.TimeBillableFlag), nameof(ConnectWiseApiTemplate.TimeBillableFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.ExpenseBillableFlag), nameof(ConnectWiseApiTemplate.ExpenseBillableFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.PurchaseOrderNumber), nameof(ConnectWiseApiTemplate.PurchaseOrderNumber))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Reference), nameof(ConnectWiseApiTemplate.Reference))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.BillComplete_Flag), nameof(ConnectWiseApiTemplate.BillComplete_Flag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.BillServiceSeparatelyFlag), nameof(ConnectWiseApiTemplate.BillServiceSeparatelyFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.BillingAmount), nameof(ConnectWiseApiTemplate.BillingAmount))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.BillUnapprovedTimeAndExpensesFlag), nameof(ConnectWiseApiTemplate.BillUnapprovedTimeAndExpensesFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.OverrideFlag), nameof(ConnectWiseApiTemplate.OverrideFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.TimeInvoiceFlag), nameof(ConnectWiseApiTemplate.TimeInvoiceFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.ExpenseInvoiceFlag), nameof(ConnectWiseApiTemplate.ExpenseInvoiceFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.ProductInvoiceFlag), nameof(ConnectWiseApiTemplate.ProductInvoiceFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Agreement), nameof(ConnectWiseApiTemplate.Agreement))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Severity), nameof(ConnectWiseApiTemplate.Severity))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.Impact), nameof(ConnectWiseApiTemplate.Impact))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.AssignedBy), nameof(ConnectWiseApiTemplate.AssignedBy))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.ScheduleDaysBefore), nameof(ConnectWiseApiTemplate.ScheduleDaysBefore))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.ServiceDaysBefore), nameof(ConnectWiseApiTemplate.ServiceDaysBefore))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.AttachScheduleToNewServiceFlag), nameof(ConnectWiseApiTemplate.AttachScheduleToNewServiceFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.TemplateFlag), nameof(ConnectWiseApiTemplate.TemplateFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.EmailContactFlag), nameof(ConnectWiseApiTemplate.EmailContactFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.EmailResourceFlag), nameof(ConnectWiseApiTemplate.EmailResourceFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.EmailCCFlag), nameof(ConnectWiseApiTemplate.EmailCCFlag))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.EmailCC), nameof(ConnectWiseApiTemplate.EmailCC))]
    [MapProperty(nameof(ConnectWiseProxy.GeneratedProxy.ServiceTemplate.RestrictDownpaymentFlag), nameof(ConnectWiseApiTemplate.RestrictDownpaymentFlag))]
    private static partial ConnectWiseApiTemplate ToConnectWiseApiTemplateCore(ConnectWiseProxy.GeneratedProxy.ServiceTemplate source);


    /// <summary>
    /// Produces the full template: first the generated property copy, then the four audit fields
    /// read from the proxy's _info dictionary.
    /// </summary>
    public static ConnectWiseApiTemplate ToConnectWiseApiTemplate(ConnectWiseProxy.GeneratedProxy.ServiceTemplate source)
    {
        if (source == null) return null;

        // Everything except the four audit strings is already set by this call.
        var t = ToConnectWiseApiTemplateCore(source);
        // Each lookup uses a fixed camelCase key, for example _info["lastUpdated"] goes into
        // LastUpdated. The values stay strings and are not parsed into dates. Calling
        // GetValueOrDefault as a static method on Base.Extensions picks that class's helper by
        // name, not by extension-method resolution.
        t.LastUpdated = Base.Extensions.GetValueOrDefault<string, string>(source._info, "lastUpdated");
        t.UpdatedBy = Base.Extensions.GetValueOrDefault<string, string>(source._info, "updatedBy");
        t.DateEntered = Base.Extensions.GetValueOrDefault<string, string>(source._info, "dateEntered");
        t.EnteredBy = Base.Extensions.GetValueOrDefault<string, string>(source._info, "enteredBy");
        return t;
    }
    
    /// <summary>
    /// Reference mappings used for the nested members of the service template. Each one is
    /// generated by Mapperly from matching member names.
    /// </summary>
    public static partial ConnectWiseApiBoardInfo ToConnectWiseApiBoardInfo(ConnectWiseProxy.GeneratedProxy.BoardReference source);
    public static partial ConnectWiseApiTicketType ToConnectWiseApiTicketType(ConnectWiseProxy.GeneratedProxy.ServiceTypeReference source);
    public static partial ConnectWiseApiTicketItem ToConnectWiseApiTicketItem(ConnectWiseProxy.GeneratedProxy.ServiceItemReference source);
    public static partial ConnectWiseApiTicketSubType ToConnectWiseApiTicketSubType(ConnectWiseProxy.GeneratedProxy.ServiceSubTypeReference source);
    /// <summary>
    /// All ToConnectWiseApiIdName overloads differ only in their parameter type. C# overload
    /// resolution picks one by the proxy reference type, so several different proxy references end
    /// up as the same ConnectWiseApiIdName target.
    /// </summary>
    public static partial ConnectWiseApiIdName ToConnectWiseApiIdName(ConnectWiseProxy.GeneratedProxy.ServiceLocationReference source);
    public static partial ConnectWiseApiTicketStatus ToConnectWiseApiTicketStatus(ConnectWiseProxy.GeneratedProxy.ServiceStatusReference source);
    public static partial ConnectWiseApiIdName ToConnectWiseApiIdName(ConnectWiseProxy.GeneratedProxy.ServiceSourceReference source);
    public static partial ConnectWiseApiIdName ToConnectWiseApiIdName(ConnectWiseProxy.GeneratedProxy.PriorityReference source);
    public static partial ConnectWiseApiIdName ToConnectWiseApiIdName(ConnectWiseProxy.GeneratedProxy.ServiceTeamReference source);
    /// <summary>
    /// The same proxy CompanyReference is also mapped to ConnectWiseCompanyReference near the top.
    /// The target type decides which mapping applies: ConnectWiseApiCompany here, for templates.
    /// </summary>
    public static partial ConnectWiseApiCompany ToConnectWiseApiCompany(ConnectWiseProxy.GeneratedProxy.CompanyReference source);
    public static partial ConnectWiseApiIdName ToConnectWiseApiIdName(ConnectWiseProxy.GeneratedProxy.ContactReference source);
    public static partial ConnectWiseApiIdName ToConnectWiseApiIdName(ConnectWiseProxy.GeneratedProxy.SiteReference source);
    public static partial ConnectWiseApiIdName ToConnectWiseApiIdName(ConnectWiseProxy.GeneratedProxy.SystemLocationReference source);
    public static partial ConnectWiseApiIdName ToConnectWiseApiIdName(ConnectWiseProxy.GeneratedProxy.SystemDepartmentReference source);
    public static partial ConnectWiseApiIdName ToConnectWiseApiIdName(ConnectWiseProxy.GeneratedProxy.AgreementReference source);
    /// <summary>
    /// The proxy MemberReference likewise has a second mapping: here it becomes a
    /// ConnectWiseApiIdName, while ToConnectWiseMemberReference gives the time-entry model type.
    /// </summary>
    public static partial ConnectWiseApiIdName ToConnectWiseApiIdName(ConnectWiseProxy.GeneratedProxy.MemberReference source);
}
