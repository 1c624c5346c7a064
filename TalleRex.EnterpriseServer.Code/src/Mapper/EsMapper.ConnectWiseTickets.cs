/*
 * Converts ConnectWise ticket data and an organization user record into this server's own index
 * and bot models, with Riok.Mapperly generating the bodies of the partial methods at build time.
 * Each public method for a whole object returns null for null input, calls a generated Core
 * mapping, and then fills the few fields that cannot be copied by name. Those fields include audit
 * values read from the ticket's _info dictionary and a yes/no string turned into a bool. The small
 * reference conversions at the end give the generator ready methods for nested ConnectWise
 * reference objects, which it can reuse when a member of that type is mapped. MapProperty
 * attributes choose which source member feeds which target member, and MapperIgnoreSource
 * attributes mark source members left out on purpose.
 */
namespace TalleRex.EnterpriseServer.Code.Mapper;

using Base.Bot;
using ConnectWise.Models.Ticket;
using ConnectWise.Models.Ticket.Base;
using ConnectWise.Services.Models;
using ConnectWiseProxy.GeneratedProxy;
using Base;
using ConnectWiseProxy;
using Providers.Base.HostedSolution;
using Riok.Mapperly.Abstractions;

public static partial class EsMapper
{
	/// <summary>
	/// Builds a BotUser in two stages: generated property copying, then hand-written conversions
	/// for two fields whose source form does not match the target type.
	/// </summary>
	public static BotUser? ToBotUser(OrganizationUserExtra? source)
	{
		// Null input returns null before any generated code runs, so callers can pass a missing
		// user straight through.
		if (source == null)
			return null;

		// ToBotUserCore is declared to return a nullable BotUser, but the source is known to be
		// non-null here, so the result is used without a further check.
		var bot = ToBotUserCore(source);
		// The comparison is exact and case-sensitive: only the string "yes" gives true, while
		// "Yes", "no", an empty string or null all give false.
		bot.HasPersonalFolder = source.PersonalFolder == "yes";
		// DateTime.MinValue is treated as "no expiration date" and becomes null; any other value
		// is copied unchanged. For example, a default-constructed DateTime on the source yields a
		// null PasswordExpirationDateTime.
		bot.PasswordExpirationDateTime = source.RealPasswordExpirationDateTime != DateTime.MinValue
			? source.RealPasswordExpirationDateTime
			: null;
		return bot;
	}

	/// <summary>
	/// Pairs whose names differ are listed explicitly, and same-named members are matched by the
	/// generator on its own. "Manager.DisplayName" and "Manager.UserPrincipalName" are string paths
	/// because nameof cannot name a nested member; they flatten the manager object into two plain
	/// target fields. HasPersonalFolder and PasswordExpirationDateTime are assigned afterwards in
	/// ToBotUser, so those assignments win over anything generated for them here.
	/// </summary>
	[MapProperty(nameof(OrganizationUserExtra.IsHasSharedFolders), nameof(BotUser.HasSharedFolders))]
	[MapProperty(nameof(OrganizationUserExtra.RealPasswordNeverExpires), nameof(BotUser.PasswordNeverExpires))]
	[MapProperty(nameof(OrganizationUserExtra.BusinessPhone), nameof(BotUser.PhoneNumber))]
	[MapProperty(nameof(OrganizationUserExtra.Extension1), nameof(BotUser.PhoneNumberExtension))]
	[MapProperty(nameof(OrganizationUserExtra.Extension2), nameof(BotUser.DirectPhoneExtension))]
	[MapProperty(nameof(OrganizationUserExtra.LocationName), nameof(BotUser.Location))]
	[MapProperty("Manager.DisplayName", nameof(BotUser.ManagerName))]
	[MapProperty("Manager.UserPrincipalName", nameof(BotUser.ManagerEmail))]
	[MapProperty(nameof(OrganizationUserExtra.Locations), nameof(BotUser.ManagerOfLocations))]
	private static partial BotUser? ToBotUserCore(OrganizationUserExtra? source);

	/// <summary>
	/// Extension method that turns a ConnectWise Ticket into a TicketIndex. The generated Core step
	/// copies the mapped members, and this method then adds the audit fields that exist only inside
	/// the ticket's _info dictionary.
	/// </summary>
	public static TicketIndex? ToTicketIndex(this Ticket? source)
	{
		// A null ticket maps to null, so the extension can be called on a possibly missing ticket
		// without a guard at the call site.
		if (source == null)
			return null;

		// The source is non-null here, so the Core result is used directly, as in ToBotUser.
		var index = ToTicketIndexCore(source);
		// Guarantees that IntegratorTags is a list after mapping; if the generated copy left it
		// null, an empty list is put in its place. Code reading the index can therefore enumerate
		// the tags without a null check.
		index.IntegratorTags ??= new List<string>();
		// _info is keyed by strings; GetValueOrDefault returns the type's default (null for a
		// reference type) when a key is absent, so a ticket without "lastUpdated" yields a null
		// LastUpdated rather than an exception.
		index.LastUpdated = source._info.GetValueOrDefault("lastUpdated");
		// Same lookup for "updatedBy"; the key must match the spelling in _info exactly, since
		// dictionary keys are compared as given.
		index.UpdatedBy = source._info.GetValueOrDefault("updatedBy");
		// Reads "dateEntered" the same way; these audit values are copied as stored in _info, with
		// no conversion here.
		index.DateEntered = source._info.GetValueOrDefault("dateEntered");
		// Reads "enteredBy"; the four lookups are independent, so any mix of present and missing
		// keys is handled.
		index.EnteredBy = source._info.GetValueOrDefault("enteredBy");
		return index;
	}

	/// <summary>
	/// Almost every pair maps a member to the same name, which pins the list of copied fields
	/// explicitly. EscalationStartDateUTC is renamed to EscalationStartDateUtc, which differs only
	/// in case. IntegratorTags passes through IntegratorTagsOrEmpty and MergedParentTicket through
	/// ToTicketReferenceIndex, both named methods chosen with Use. Nested reference members such as
	/// Board or Status can be converted by the reference methods declared further down when their
	/// types match. The _info audit fields are not mapped here because ToTicketIndex fills them by
	/// hand.
	/// </summary>
	[MapProperty(nameof(Ticket.Id), nameof(TicketIndex.Id))]
	[MapProperty(nameof(Ticket.Sla), nameof(TicketIndex.Sla))]
	[MapProperty(nameof(Ticket.Currency), nameof(TicketIndex.Currency))]
	[MapProperty(nameof(Ticket.IntegratorTags), nameof(TicketIndex.IntegratorTags), Use = nameof(IntegratorTagsOrEmpty))]
	[MapProperty(nameof(Ticket.Department), nameof(TicketIndex.Department))]
	[MapProperty(nameof(Ticket.Location), nameof(TicketIndex.Location))]
	[MapProperty(nameof(Ticket.Team), nameof(TicketIndex.Team))]
	[MapProperty(nameof(Ticket.Owner), nameof(TicketIndex.Owner))]
	[MapProperty(nameof(Ticket.Priority), nameof(TicketIndex.Priority))]
	[MapProperty(nameof(Ticket.ServiceLocation), nameof(TicketIndex.ServiceLocation))]
	[MapProperty(nameof(Ticket.Source), nameof(TicketIndex.Source))]
	[MapProperty(nameof(Ticket.Opportunity), nameof(TicketIndex.Opportunity))]
	[MapProperty(nameof(Ticket.Agreement), nameof(TicketIndex.Agreement))]
	[MapProperty(nameof(Ticket.Status), nameof(TicketIndex.Status))]
	[MapProperty(nameof(Ticket.Board), nameof(TicketIndex.Board))]
	[MapProperty(nameof(Ticket.Item), nameof(TicketIndex.Item))]
	[MapProperty(nameof(Ticket.SubType), nameof(TicketIndex.SubType))]
	[MapProperty(nameof(Ticket.Type), nameof(TicketIndex.Type))]
	[MapProperty(nameof(Ticket.Contact), nameof(TicketIndex.Contact))]
	[MapProperty(nameof(Ticket.Country), nameof(TicketIndex.Country))]
	[MapProperty(nameof(Ticket.StateIdentifier), nameof(TicketIndex.StateIdentifier))]
	[MapProperty(nameof(Ticket.Site), nameof(TicketIndex.Site))]
	[MapProperty(nameof(Ticket.Company), nameof(TicketIndex.Company))]
	[MapProperty(nameof(Ticket.WorkType), nameof(TicketIndex.WorkType))]
	[MapProperty(nameof(Ticket.WorkRole), nameof(TicketIndex.WorkRole))]
	[MapProperty(nameof(Ticket.Summary), nameof(TicketIndex.Summary))]
	[MapProperty(nameof(Ticket.Impact), nameof(TicketIndex.Impact))]
	[MapProperty(nameof(Ticket.Severity), nameof(TicketIndex.Severity))]
	[MapProperty(nameof(Ticket.PredecessorType), nameof(TicketIndex.PredecessorType))]
	[MapProperty(nameof(Ticket.MobileGuid), nameof(TicketIndex.MobileGuid))]
	[MapProperty(nameof(Ticket.BillExpenses), nameof(TicketIndex.BillExpenses))]
	[MapProperty(nameof(Ticket.BillProducts), nameof(TicketIndex.BillProducts))]
	[MapProperty(nameof(Ticket.BillTime), nameof(TicketIndex.BillTime))]
	[MapProperty(nameof(Ticket.KnowledgeBaseLinkType), nameof(TicketIndex.KnowledgeBaseLinkType))]
	[MapProperty(nameof(Ticket.BillingMethod), nameof(TicketIndex.BillingMethod))]
	[MapProperty(nameof(Ticket.SubBillingMethod), nameof(TicketIndex.SubBillingMethod))]
	[MapProperty(nameof(Ticket.ResolutionHours), nameof(TicketIndex.ResolutionHours))]
	[MapProperty(nameof(Ticket.RespondedHours), nameof(TicketIndex.RespondedHours))]
	[MapProperty(nameof(Ticket.ResplanHours), nameof(TicketIndex.ResplanHours))]
	[MapProperty(nameof(Ticket.ClosedDate), nameof(TicketIndex.ClosedDate))]
	[MapProperty(nameof(Ticket.ClosedBy), nameof(TicketIndex.ClosedBy))]
	[MapProperty(nameof(Ticket.ClosedFlag), nameof(TicketIndex.ClosedFlag))]
	[MapProperty(nameof(Ticket.HasChildTicket), nameof(TicketIndex.HasChildTicket))]
	[MapProperty(nameof(Ticket.HasMergedChildTicketFlag), nameof(TicketIndex.HasMergedChildTicketFlag))]
	[MapProperty(nameof(Ticket.KnowledgeBaseCategoryId), nameof(TicketIndex.KnowledgeBaseCategoryId))]
	[MapProperty(nameof(Ticket.KnowledgeBaseSubCategoryId), nameof(TicketIndex.KnowledgeBaseSubCategoryId))]
	[MapProperty(nameof(Ticket.KnowledgeBaseLinkId), nameof(TicketIndex.KnowledgeBaseLinkId))]
	[MapProperty(nameof(Ticket.InitialInternalAnalysis), nameof(TicketIndex.InitialInternalAnalysis))]
	[MapProperty(nameof(Ticket.Approved), nameof(TicketIndex.Approved))]
	[MapProperty(nameof(Ticket.RequestForChangeFlag), nameof(TicketIndex.RequestForChangeFlag))]
	[MapProperty(nameof(Ticket.SubDateAccepted), nameof(TicketIndex.SubDateAccepted))]
	[MapProperty(nameof(Ticket.ExternalXRef), nameof(TicketIndex.ExternalXRef))]
	[MapProperty(nameof(Ticket.PoNumber), nameof(TicketIndex.PoNumber))]
	[MapProperty(nameof(Ticket.ContactName), nameof(TicketIndex.ContactName))]
	[MapProperty(nameof(Ticket.ContactPhoneNumber), nameof(TicketIndex.ContactPhoneNumber))]
	[MapProperty(nameof(Ticket.ContactPhoneExtension), nameof(TicketIndex.ContactPhoneExtension))]
	[MapProperty(nameof(Ticket.ContactEmailAddress), nameof(TicketIndex.ContactEmailAddress))]
	[MapProperty(nameof(Ticket.SiteName), nameof(TicketIndex.SiteName))]
	[MapProperty(nameof(Ticket.AddressLine1), nameof(TicketIndex.AddressLine1))]
	[MapProperty(nameof(Ticket.AddressLine2), nameof(TicketIndex.AddressLine2))]
	[MapProperty(nameof(Ticket.City), nameof(TicketIndex.City))]
	[MapProperty(nameof(Ticket.Zip), nameof(TicketIndex.Zip))]
	[MapProperty(nameof(Ticket.MinutesWaiting), nameof(TicketIndex.MinutesWaiting))]
	[MapProperty(nameof(Ticket.InitialDescription), nameof(TicketIndex.InitialDescription))]
	[MapProperty(nameof(Ticket.InitialResolution), nameof(TicketIndex.InitialResolution))]
	[MapProperty(nameof(Ticket.Resources), nameof(TicketIndex.Resources))]
	[MapProperty(nameof(Ticket.BudgetHours), nameof(TicketIndex.BudgetHours))]
	[MapProperty(nameof(Ticket.AutomaticEmailCc), nameof(TicketIndex.AutomaticEmailCc))]
	[MapProperty(nameof(Ticket.AutomaticEmailContactFlag), nameof(TicketIndex.AutomaticEmailContactFlag))]
	[MapProperty(nameof(Ticket.AutomaticEmailResourceFlag), nameof(TicketIndex.AutomaticEmailResourceFlag))]
	[MapProperty(nameof(Ticket.AutomaticEmailCcFlag), nameof(TicketIndex.AutomaticEmailCcFlag))]
	[MapProperty(nameof(Ticket.ContactEmailLookup), nameof(TicketIndex.ContactEmailLookup))]
	[MapProperty(nameof(Ticket.ProcessNotifications), nameof(TicketIndex.ProcessNotifications))]
	[MapProperty(nameof(Ticket.SkipCallback), nameof(TicketIndex.SkipCallback))]
	[MapProperty(nameof(Ticket.AllowAllClientsPortalView), nameof(TicketIndex.AllowAllClientsPortalView))]
	[MapProperty(nameof(Ticket.CustomerUpdatedFlag), nameof(TicketIndex.CustomerUpdatedFlag))]
	[MapProperty(nameof(Ticket.MergedParentTicket), nameof(TicketIndex.MergedParentTicket), Use = nameof(ToTicketReferenceIndex))]
	[MapProperty(nameof(Ticket.ParentTicketId), nameof(TicketIndex.ParentTicketId))]
	[MapProperty(nameof(Ticket.PredecessorId), nameof(TicketIndex.PredecessorId))]
	[MapProperty(nameof(Ticket.PredecessorClosedFlag), nameof(TicketIndex.PredecessorClosedFlag))]
	[MapProperty(nameof(Ticket.EstimatedStartDate), nameof(TicketIndex.EstimatedStartDate))]
	[MapProperty(nameof(Ticket.LagDays), nameof(TicketIndex.LagDays))]
	[MapProperty(nameof(Ticket.LagNonworkingDaysFlag), nameof(TicketIndex.LagNonworkingDaysFlag))]
	[MapProperty(nameof(Ticket.Duration), nameof(TicketIndex.Duration))]
	[MapProperty(nameof(Ticket.ActualHours), nameof(TicketIndex.ActualHours))]
	[MapProperty(nameof(Ticket.BillingAmount), nameof(TicketIndex.BillingAmount))]
	[MapProperty(nameof(Ticket.HourlyRate), nameof(TicketIndex.HourlyRate))]
	[MapProperty(nameof(Ticket.SubBillingAmount), nameof(TicketIndex.SubBillingAmount))]
	[MapProperty(nameof(Ticket.EscalationStartDateUTC), nameof(TicketIndex.EscalationStartDateUtc))]
	[MapProperty(nameof(Ticket.EscalationLevel), nameof(TicketIndex.EscalationLevel))]
	[MapProperty(nameof(Ticket.RequiredDate), nameof(TicketIndex.RequiredDate))]
	[MapProperty(nameof(Ticket.RespondedBy), nameof(TicketIndex.RespondedBy))]
	[MapProperty(nameof(Ticket.RespondMinutes), nameof(TicketIndex.RespondMinutes))]
	[MapProperty(nameof(Ticket.RespondedSkippedMinutes), nameof(TicketIndex.RespondedSkippedMinutes))]
	[MapProperty(nameof(Ticket.IsInSla), nameof(TicketIndex.IsInSla))]
	[MapProperty(nameof(Ticket.ResplanSkippedMinutes), nameof(TicketIndex.ResplanSkippedMinutes))]
	[MapProperty(nameof(Ticket.ResolvedBy), nameof(TicketIndex.ResolvedBy))]
	[MapProperty(nameof(Ticket.ResolveMinutes), nameof(TicketIndex.ResolveMinutes))]
	[MapProperty(nameof(Ticket.ResplanBy), nameof(TicketIndex.ResplanBy))]
	[MapProperty(nameof(Ticket.ResPlanMinutes), nameof(TicketIndex.ResPlanMinutes))]
	[MapProperty(nameof(Ticket.EstimatedExpenseCost), nameof(TicketIndex.EstimatedExpenseCost))]
	[MapProperty(nameof(Ticket.EstimatedExpenseRevenue), nameof(TicketIndex.EstimatedExpenseRevenue))]
	[MapProperty(nameof(Ticket.EstimatedProductCost), nameof(TicketIndex.EstimatedProductCost))]
	[MapProperty(nameof(Ticket.EstimatedProductRevenue), nameof(TicketIndex.EstimatedProductRevenue))]
	[MapProperty(nameof(Ticket.EstimatedTimeCost), nameof(TicketIndex.EstimatedTimeCost))]
	[MapProperty(nameof(Ticket.EstimatedTimeRevenue), nameof(TicketIndex.EstimatedTimeRevenue))]
	private static partial TicketIndex? ToTicketIndexCore(Ticket? source);

	/// <summary>
	/// Produces the small TicketLastUpdate view: the Core mapping copies the ticket Id, and
	/// LastUpdated is then read from _info.
	/// </summary>
	public static TicketLastUpdate? ToTicketLastUpdate(Ticket? source)
	{
		// Null input returns null, matching the other ticket entry point.
		if (source == null)
			return null;

		// The source is non-null at this point, so the Core result is used without a check.
		var lastUpdate = ToTicketLastUpdateCore(source);
		// A missing "lastUpdated" key leaves LastUpdated at its default instead of throwing, just
		// as in ToTicketIndex.
		lastUpdate.LastUpdated = source._info.GetValueOrDefault("lastUpdated");
		return lastUpdate;
	}

	/// <summary>
	/// Only Id is mapped explicitly. Every ticket member listed in MapperIgnoreSource is marked as
	/// intentionally unmapped, so the generator neither copies it nor reports it as forgotten.
	/// _info is in the list because its "lastUpdated" entry is read by hand in ToTicketLastUpdate.
	/// A member added to Ticket later is not covered by this list, so the generator will either map
	/// it by name or report it.
	/// </summary>
	[MapProperty(nameof(Ticket.Id), nameof(TicketLastUpdate.Id))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Summary))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Resources))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket._info))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.RecordType))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Status))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Board))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.WorkRole))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.WorkType))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Company))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Site))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.SiteName))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.AddressLine1))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.AddressLine2))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.City))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.StateIdentifier))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Zip))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Country))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Contact))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ContactName))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ContactPhoneNumber))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ContactPhoneExtension))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ContactEmailAddress))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Type))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.SubType))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Item))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Team))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Owner))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Priority))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ServiceLocation))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Source))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.RequiredDate))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.BudgetHours))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Opportunity))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Agreement))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Severity))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Impact))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ExternalXRef))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.PoNumber))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.KnowledgeBaseCategoryId))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.KnowledgeBaseSubCategoryId))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.AllowAllClientsPortalView))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.CustomerUpdatedFlag))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.AutomaticEmailContactFlag))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.AutomaticEmailResourceFlag))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.AutomaticEmailCcFlag))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.AutomaticEmailCc))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.InitialDescription))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.InitialResolution))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.InitialDescriptionFrom))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ContactEmailLookup))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ProcessNotifications))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.SkipCallback))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ClosedDate))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ClosedBy))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ClosedFlag))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ActualHours))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Approved))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.SubDateAccepted))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.DateResolved))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.DateResplan))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.DateResponded))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ResolveMinutes))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ResPlanMinutes))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.RespondMinutes))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.IsInSla))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.KnowledgeBaseLinkId))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.KnowledgeBaseLinkType))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ParentTicketId))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.HasChildTicket))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.HasMergedChildTicketFlag))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.BillTime))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.BillExpenses))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.BillProducts))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.PredecessorType))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.PredecessorId))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.PredecessorClosedFlag))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.LagDays))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.LagNonworkingDaysFlag))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.EstimatedStartDate))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Duration))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Location))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.Department))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.MobileGuid))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.MinutesBeforeWaiting))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.SlaStatus))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.EscalationStartDateUTC))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.EscalationLevel))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.MergedParentTicket))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.RespondedHours))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.RespondedBy))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.RespondedSkippedMinutes))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ResplanHours))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ResplanBy))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ResplanSkippedMinutes))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ResolutionHours))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.ResolvedBy))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.MinutesWaiting))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.InitialInternalAnalysis))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.EstimatedExpenseCost))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.EstimatedExpenseRevenue))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.EstimatedProductCost))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.EstimatedProductRevenue))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.EstimatedTimeCost))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.EstimatedTimeRevenue))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.BillingMethod))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.BillingAmount))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.HourlyRate))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.SubBillingMethod))]
	[MapperIgnoreSource(nameof(ConnectWiseProxy.GeneratedProxy.Ticket.SubBillingAmount))]
	private static partial TicketLastUpdate? ToTicketLastUpdateCore(Ticket? source);

	/// <summary>
	/// Copies Id and Name of a board reference into the shared ConnectWiseRefIdIdentifier shape, so
	/// a board can be handled like any other id-and-name reference.
	/// </summary>
	[MapProperty(nameof(BoardReference.Id), nameof(ConnectWiseRefIdIdentifier.Id))]
	[MapProperty(nameof(BoardReference.Name), nameof(ConnectWiseRefIdIdentifier.Name))]
	public static partial ConnectWiseRefIdIdentifier? ToConnectWiseRefIdIdentifier(BoardReference? source);

	/// <summary>
	/// Overload for status references with the same target type and the same two properties; the C#
	/// compiler picks it by the parameter type, as does the generator for nested members.
	/// </summary>
	[MapProperty(nameof(ServiceStatusReference.Id), nameof(ConnectWiseRefIdIdentifier.Id))]
	[MapProperty(nameof(ServiceStatusReference.Name), nameof(ConnectWiseRefIdIdentifier.Name))]
	public static partial ConnectWiseRefIdIdentifier? ToConnectWiseRefIdIdentifier(ServiceStatusReference? source);

	/// <summary>
	/// No attributes are given, so every member is matched by name between WorkRoleReference and
	/// ConnectWiseRef.
	/// </summary>
	public static partial ConnectWiseRef? ToConnectWiseRef(WorkRoleReference? source);

	/// <summary>
	/// Same name-matched conversion for work type references.
	/// </summary>
	public static partial ConnectWiseRef? ToConnectWiseRef(WorkTypeReference? source);

	/// <summary>
	/// Company references go to the richer ConnectWiseRefNameIdentifier target, again matched by
	/// name only.
	/// </summary>
	public static partial ConnectWiseRefNameIdentifier? ToConnectWiseRefNameIdentifier(CompanyReference? source);

	/// <summary>
	/// Site references keep only what ConnectWiseRef can hold, matched by name.
	/// </summary>
	public static partial ConnectWiseRef? ToConnectWiseRef(SiteReference? source);

	/// <summary>
	/// Identifier is mapped explicitly for countries, and other same-named members still follow the
	/// generator's name matching.
	/// </summary>
	[MapProperty(nameof(CountryReference.Identifier), nameof(ConnectWiseRefNameIdentifier.Identifier))]
	public static partial ConnectWiseRefNameIdentifier? ToConnectWiseRefNameIdentifier(CountryReference? source);

	/// <summary>
	/// Name is mapped explicitly for contact references, and the remaining members are matched by
	/// name.
	/// </summary>
	[MapProperty(nameof(ContactReference.Name), nameof(ConnectWiseRef.Name))]
	public static partial ConnectWiseRef? ToConnectWiseRef(ContactReference? source);

	/// <summary>
	/// Service type references become the plain ConnectWiseRef shape.
	/// </summary>
	public static partial ConnectWiseRef? ToConnectWiseRef(ServiceTypeReference? source);

	/// <summary>
	/// Service subtype references, converted the same way as service types.
	/// </summary>
	public static partial ConnectWiseRef? ToConnectWiseRef(ServiceSubTypeReference? source);

	/// <summary>
	/// Service item references, also matched by name into ConnectWiseRef.
	/// </summary>
	public static partial ConnectWiseRef? ToConnectWiseRef(ServiceItemReference? source);

	/// <summary>
	/// Team references carry Name across explicitly into the plain reference shape.
	/// </summary>
	[MapProperty(nameof(ServiceTeamReference.Name), nameof(ConnectWiseRef.Name))]
	public static partial ConnectWiseRef? ToConnectWiseRef(ServiceTeamReference? source);

	/// <summary>
	/// Member (person) references keep both Name and Identifier by targeting
	/// ConnectWiseRefNameIdentifier.
	/// </summary>
	[MapProperty(nameof(MemberReference.Name), nameof(ConnectWiseRefNameIdentifier.Name))]
	[MapProperty(nameof(MemberReference.Identifier), nameof(ConnectWiseRefNameIdentifier.Identifier))]
	public static partial ConnectWiseRefNameIdentifier? ToConnectWiseRefNameIdentifier(MemberReference? source);

	/// <summary>
	/// Marked with UserMapping so Mapperly registers it as a mapping it can reuse.
	/// PriorityReference also has a ConnectWiseRef conversion just below, so which method serves a
	/// nested priority member depends on that member's target type.
	/// </summary>
	[UserMapping]
	public static partial PriorityIndex? ToPriorityIndex(PriorityReference? source);

	/// <summary>
	/// The second PriorityReference conversion, producing the plain ConnectWiseRef with Name mapped
	/// explicitly.
	/// </summary>
	[MapProperty(nameof(PriorityReference.Name), nameof(ConnectWiseRef.Name))]
	public static partial ConnectWiseRef? ToConnectWiseRef(PriorityReference? source);

	/// <summary>
	/// Service location references, with Name mapped explicitly into ConnectWiseRef.
	/// </summary>
	[MapProperty(nameof(ServiceLocationReference.Name), nameof(ConnectWiseRef.Name))]
	public static partial ConnectWiseRef? ToConnectWiseRef(ServiceLocationReference? source);

	/// <summary>
	/// Service source references, converted the same way as service locations.
	/// </summary>
	[MapProperty(nameof(ServiceSourceReference.Name), nameof(ConnectWiseRef.Name))]
	public static partial ConnectWiseRef? ToConnectWiseRef(ServiceSourceReference? source);

	/// <summary>
	/// Opportunity references keep their Name in the plain reference shape.
	/// </summary>
	[MapProperty(nameof(OpportunityReference.Name), nameof(ConnectWiseRef.Name))]
	public static partial ConnectWiseRef? ToConnectWiseRef(OpportunityReference? source);

	/// <summary>
	/// Marked with UserMapping like ToPriorityIndex; agreement references become AgreementIndex,
	/// with members matched by name.
	/// </summary>
	[UserMapping]
	public static partial AgreementIndex? ToAgreementIndex(AgreementReference? source);

	/// <summary>
	/// System location references, with Name mapped explicitly into ConnectWiseRef.
	/// </summary>
	[MapProperty(nameof(SystemLocationReference.Name), nameof(ConnectWiseRef.Name))]
	public static partial ConnectWiseRef? ToConnectWiseRef(SystemLocationReference? source);

	/// <summary>
	/// Department references keep both Name and Identifier, like member references.
	/// </summary>
	[MapProperty(nameof(SystemDepartmentReference.Name), nameof(ConnectWiseRefNameIdentifier.Name))]
	[MapProperty(nameof(SystemDepartmentReference.Identifier), nameof(ConnectWiseRefNameIdentifier.Identifier))]
	public static partial ConnectWiseRefNameIdentifier? ToConnectWiseRefNameIdentifier(
		SystemDepartmentReference? source);
}
