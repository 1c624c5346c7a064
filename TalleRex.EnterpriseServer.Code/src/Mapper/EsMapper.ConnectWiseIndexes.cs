using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;
using Riok.Mapperly.Abstractions;

namespace TalleRex.EnterpriseServer.Code.Mapper;

public static partial class EsMapper
{
	/// <summary>
	/// Maps a source SLAReference object to a destination ConnectWiseRef object.
	/// </summary>
	/// <param name="source">The source object of type SLAReference to be mapped.</param>
	/// <returns>A new instance of ConnectWiseRef with properties mapped from the source object.</returns>
	/// <remarks>This method maps the Name property from the source object to the destination object.</remarks>
	public static partial ConnectWiseRef? ToConnectWiseRef(this SLAReference source);

	/// <summary>
	/// Maps a source CurrencyReference object to a destination ConnectWiseRef object.
	/// </summary>
	/// <param name="source">The source object of type CurrencyReference to be mapped.</param>
	/// <returns>A new instance of ConnectWiseRef with properties mapped from the source object.</returns>
	/// <remarks>This method maps the Name property from the source object to the destination object.</remarks>
	public static partial ConnectWiseRef? ToConnectWiseRef(this CurrencyReference source);

	/// <summary>
	/// Converts a TicketReference object to its index representation.
	/// </summary>
	/// <param name="source">The TicketReference instance to convert.</param>
	/// <returns>A TicketReferenceIndex that represents the specified source, or null if the source is null.</returns>
	public static partial TicketReferenceIndex? ToTicketReferenceIndex(this TicketReference source);
	
	/// <summary>
	/// Converts a <see cref="ServiceTicketNote"/> object to a <see cref="ServiceTicketNoteIndex"/> object.
	/// </summary>
	/// <remarks>This method maps the properties of the source <see cref="ServiceTicketNote"/> to
	/// the corresponding properties of the destination <see cref="ServiceTicketNoteIndex"/>.  If the source object has
	/// properties that are null, the destination object will have those properties set to null as well.</remarks>
	/// <param name="source">The <see cref="ServiceTicketNote"/> instance to be mapped.</param>
	/// <returns>A new instance of <see cref="ServiceTicketNoteIndex"/> containing the mapped data.</returns>
	[MapperIgnoreTarget(nameof(ServiceTicketNoteIndex.LastUpdated))]
	[MapperIgnoreTarget(nameof(ServiceTicketNoteIndex.UpdatedBy))]
	[MapperIgnoreTarget(nameof(ServiceTicketNoteIndex.DateEntered))]
	[MapperIgnoreTarget(nameof(ServiceTicketNoteIndex.EnteredBy))]
	private static partial ServiceTicketNoteIndex? ToServiceTicketNoteIndexCore(this ServiceTicketNote source);
	/// <summary>
	/// Converts a <see cref="ServiceTicketNote"/> object to a <see cref="ServiceTicketNoteIndex"/> object.
	/// </summary>
	/// <remarks>This method maps the properties of the source <see cref="ServiceTicketNote"/> to
	/// the corresponding properties of the destination <see cref="ServiceTicketNoteIndex"/>.</remarks>
	/// <param name="source">The <see cref="ServiceTicketNote"/> instance to be mapped.</param>
	/// <returns>A new instance of <see cref="ServiceTicketNoteIndex"/> containing the mapped data.</returns>
	public static ServiceTicketNoteIndex? ToServiceTicketNoteIndex(this ServiceTicketNote source)
	{
		// Checking for null here keeps the _info lookups below from running on a null source; the
		// result is null for a null note, as with the other wrappers.
		if (source == null)
			return null;

		// The Core mapping cannot fill the audit fields by name, so they are set afterwards; the
		// order matters only in that the Core call must come first, otherwise the object does not
		// exist yet.
		var serviceTicketNoteIndex = source.ToServiceTicketNoteIndexCore();
		// The Core mapping skips the four audit fields, so they are filled here from the source's
		// _info dictionary; a key absent from _info gives the dictionary's default rather than
		// throwing. The null-forgiving operator rests on the check above, since the generated
		// mapping only returns null for a null source.
		serviceTicketNoteIndex!.LastUpdated = source._info.GetValueOrDefault("lastUpdated");
		serviceTicketNoteIndex.UpdatedBy = source._info.GetValueOrDefault("updatedBy");
		serviceTicketNoteIndex.DateEntered = source._info.GetValueOrDefault("dateEntered");
		serviceTicketNoteIndex.EnteredBy = source._info.GetValueOrDefault("enteredBy");

		return serviceTicketNoteIndex;
	}


	/// <summary>
	/// NoteType is ignored and never assigned in the wrapper below, so ServiceNoteIndex.NoteType
	/// always keeps its default after this mapping.
	/// </summary>
	[MapperIgnoreTarget(nameof(ServiceNoteIndex.LastUpdated))]
	[MapperIgnoreTarget(nameof(ServiceNoteIndex.UpdatedBy))]
	[MapperIgnoreTarget(nameof(ServiceNoteIndex.DateEntered))]
	[MapperIgnoreTarget(nameof(ServiceNoteIndex.EnteredBy))]
	[MapperIgnoreTarget(nameof(ServiceNoteIndex.NoteType))]
	private static partial ServiceNoteIndex? ToServiceNoteIndexCore(this ServiceNote source);

	/// <summary>
	/// Converts a <see cref="ServiceNote"/> object to a <see cref="ServiceNoteIndex"/> object.
	/// </summary>
	/// <remarks>This method maps the properties of the source <see cref="ServiceNote"/> to
	/// the corresponding properties of the destination <see cref="ServiceNoteIndex"/>.</remarks>
	/// <param name="source">The <see cref="ServiceNote"/> instance to be mapped.</param>
	/// <returns>A new instance of <see cref="ServiceNoteIndex"/> containing the mapped data.</returns>
	public static ServiceNoteIndex? ToServiceNoteIndex(this ServiceNote source)
	{
		// A null note gives a null index, so callers must handle a null result even though the
		// parameter is declared non-nullable.
		if (source == null)
			return null;

		// The same pattern as the ticket note mapping: the generated Core maps everything except
		// the ignored targets, and the audit fields are then read from _info by their camelCase
		// keys.
		var serviceNoteIndex = source.ToServiceNoteIndexCore();
		serviceNoteIndex!.LastUpdated = source._info.GetValueOrDefault("lastUpdated");
		serviceNoteIndex.UpdatedBy = source._info.GetValueOrDefault("updatedBy");
		serviceNoteIndex.DateEntered = source._info.GetValueOrDefault("dateEntered");
		serviceNoteIndex.EnteredBy = source._info.GetValueOrDefault("enteredBy");

		return serviceNoteIndex;
	}

	/// <summary>
	/// Tasks carry only the update audit fields here; DateEntered and EnteredBy are not part of
	/// this mapping.
	/// </summary>
	[MapperIgnoreTarget(nameof(TaskIndex.LastUpdated))]
	[MapperIgnoreTarget(nameof(TaskIndex.UpdatedBy))]
	private static partial TaskIndex? ToTaskIndexCore(this ServiceTask source);

	/// <summary>
	/// Converts a <see cref="ServiceTask"/> object to a <see cref="TaskIndex"/> object.
	/// </summary>
	/// <param name="source">The <see cref="ServiceTask"/> to convert.</param>
	/// <returns>A <see cref="TaskIndex"/> object that represents the specified <see cref="ServiceTask"/>, or <see langword="null"/>
	/// if <paramref name="source"/> is <see langword="null"/>.</returns>
	public static TaskIndex? ToTaskIndex(this ServiceTask source)
	{
		// A null task gives a null index.
		if (source == null)
			return null;
		// The generated Core leaves LastUpdated and UpdatedBy unset so the lines below own them.
		var serviceTaskIndex = source.ToTaskIndexCore();
		// Same key lookups as the note mappings, limited to lastUpdated and updatedBy.
		serviceTaskIndex!.LastUpdated = source._info.GetValueOrDefault("lastUpdated");
		serviceTaskIndex.UpdatedBy = source._info.GetValueOrDefault("updatedBy");
		return serviceTaskIndex;
	}

	/// <summary>
	/// Converts a ScheduleEntryReference object to its corresponding index representation.
	/// </summary>
	/// <param name="source">The ScheduleEntryReference instance to convert. Can be null.</param>
	/// <returns>A ScheduleEntryReferenceIndex object that represents the converted index of the specified ScheduleEntryReference.</returns>
	public static partial ScheduleEntryReferenceIndex? ToScheduleEntryReferenceIndex(this ScheduleEntryReference source);

	/// <summary>
	/// Converts a ServiceCodeReference object to its equivalent ConnectWiseRef object.
	/// </summary>
	/// <param name="source">The ServiceCodeReference instance to convert.</param>
	/// <returns>A ConnectWiseRef object that represents the converted service code reference.</returns>
	public static partial ConnectWiseRef? ToConnectWiseRef(this ServiceCodeReference source);

	/// <summary>
	/// Time entries, like tasks, take only the update audit fields from _info.
	/// </summary>
	[MapperIgnoreTarget(nameof(TimeEntryIndex.LastUpdated))]
	[MapperIgnoreTarget(nameof(TimeEntryIndex.UpdatedBy))]
	private static partial TimeEntryIndex? ToTimeEntryIndexCore(this TimeEntry source);

	/// <summary>
	/// Converts a TimeEntry object to a TimeEntryIndex object.
	/// </summary>
	/// <param name="source">The TimeEntry instance to convert.</param>
	/// <returns>A TimeEntryIndex object that represents the converted TimeEntry, or null if the input is null.</returns>
	public static TimeEntryIndex? ToTimeEntryIndex(this TimeEntry source)
	{
		// A null time entry gives a null index.
		if (source == null)
			return null;
		// The generated Core leaves LastUpdated and UpdatedBy unset so the lines below own them.
		var timeEntryIndex = source.ToTimeEntryIndexCore();
		// The Core result is non-null because the source was checked above, so the null-forgiving
		// operator is safe to rely on here only while that check stays first.
		timeEntryIndex!.LastUpdated = source._info.GetValueOrDefault("lastUpdated");
		timeEntryIndex.UpdatedBy = source._info.GetValueOrDefault("updatedBy");
		return timeEntryIndex;
	}

	/// <summary>
	/// Converts an InvoiceReference object to its equivalent InvoiceIndex representation.
	/// </summary>
	/// <param name="source">The InvoiceReference instance to convert. Can be null.</param>
	/// <returns>An InvoiceIndex object that represents the converted InvoiceReference, or null if the input is null.</returns>
	public static partial InvoiceIndex? ToInvoiceIndex(this InvoiceReference source);

	/// <summary>
	/// Converts a TimeSheetReference object to its corresponding ConnectWiseRef representation.
	/// </summary>
	/// <param name="source">The TimeSheetReference instance to convert.</param>
	/// <returns>A ConnectWiseRef object that represents the converted TimeSheetReference.</returns>
	public static partial ConnectWiseRef? ToConnectWiseRef(this TimeSheetReference source);

	/// <summary>
	/// Converts a ProjectReference object to its equivalent ConnectWiseRef representation.
	/// </summary>
	/// <param name="source">The ProjectReference instance to convert.</param>
	/// <returns>A ConnectWiseRef object that represents the converted ProjectReference.</returns>
	public static partial ConnectWiseRef? ToConnectWiseRef(this ProjectReference source);

	/// <summary>
	/// Converts a ProjectPhaseReference object to its equivalent ConnectWiseRef representation.
	/// </summary>
	/// <param name="source">The ProjectPhaseReference to convert.</param>
	/// <returns>A ConnectWiseRef object that represents the converted ProjectPhaseReference.</returns>
	public static partial ConnectWiseRef? ToConnectWiseRef(this ProjectPhaseReference source);

	/// <summary>
	/// Occurrences and Parent are skipped for the reason given in the remarks below; Activity,
	/// CompletedBy, Ticket and EmailReminderFlag are skipped as well and are left unset on the
	/// result. The four audit fields are skipped here only because the public wrapper fills them
	/// from _info.
	/// </summary>
	[MapperIgnoreTarget(nameof(ScheduleEntryIndex.LastUpdated))]
	[MapperIgnoreTarget(nameof(ScheduleEntryIndex.UpdatedBy))]
	[MapperIgnoreTarget(nameof(ScheduleEntryIndex.DateEntered))]
	[MapperIgnoreTarget(nameof(ScheduleEntryIndex.EnteredBy))]
	[MapperIgnoreTarget(nameof(ScheduleEntryIndex.Occurrences))]
	[MapperIgnoreTarget(nameof(ScheduleEntryIndex.Parent))]
	[MapperIgnoreTarget(nameof(ScheduleEntryIndex.Activity))]
	[MapperIgnoreTarget(nameof(ScheduleEntryIndex.CompletedBy))]
	[MapperIgnoreTarget(nameof(ScheduleEntryIndex.Ticket))]
	[MapperIgnoreTarget(nameof(ScheduleEntryIndex.EmailReminderFlag))]
	private static partial ScheduleEntryIndex? ToScheduleEntryIndexCore(this ScheduleEntry source);
	
	/// <summary>
	/// Converts a <see cref="ScheduleEntry"/> instance to a <see cref="ScheduleEntryIndex"/> instance.
	/// </summary>
	/// <remarks>Occurences and Parent are not mapped by this method, because these objects appear to contain
	/// null references or circular references.</remarks>
	/// <param name="source">The <see cref="ScheduleEntry"/> instance to convert.</param>
	/// <returns>A <see cref="ScheduleEntryIndex"/> instance representing the converted data from  <paramref name="source"/>.
	/// Returns <see langword="null"/> if <paramref name="source"/> is <see langword="null"/>.</returns>
	public static ScheduleEntryIndex? ToScheduleEntryIndex(this ScheduleEntry source)
	{
		// A null schedule entry gives a null index, before any _info lookup is attempted.
		if (source == null)
			return null;
		// The generated Core leaves the ignored targets unset; only the audit fields among them
		// are filled in below.
		var schedule = source.ToScheduleEntryIndexCore();
		// The entered fields are copied as well as the updated ones, matching the note mappings;
		// removing the ignore attributes above without removing these lines would let these
		// assignments overwrite whatever the generated mapping set.
		schedule!.LastUpdated = source._info.GetValueOrDefault("lastUpdated");
		schedule.UpdatedBy = source._info.GetValueOrDefault("updatedBy");
		schedule.DateEntered = source._info.GetValueOrDefault("dateEntered");
		schedule.EnteredBy = source._info.GetValueOrDefault("enteredBy");

		return schedule;
	}

	/// <summary>
	/// Converts a ReminderReference object to its equivalent ConnectWiseRef representation.
	/// </summary>
	/// <param name="source">The ReminderReference instance to convert.</param>
	/// <returns>A ConnectWiseRef object that represents the converted ReminderReference.</returns>
	public static partial ConnectWiseRef? ToConnectWiseRef(this ReminderReference source);

	/// <summary>
	/// Converts a ScheduleStatusReference object to its equivalent ConnectWiseRef representation.
	/// </summary>
	/// <param name="source">The ScheduleStatusReference instance to convert.</param>
	/// <returns>A ConnectWiseRef object that represents the converted ScheduleStatusReference.</returns>
	public static partial ConnectWiseRef? ToConnectWiseRef(this ScheduleStatusReference source);

	/// <summary>
	/// Converts a ScheduleTypeReference object to its equivalent ConnectWiseRef instance with an identifier.
	/// </summary>
	/// <param name="source">The ScheduleTypeReference instance to convert.</param>
	/// <returns>A ConnectWiseRefIdentifier object that represents the converted ScheduleTypeReference.</returns>
	public static partial ConnectWiseRefIdentifier? ToConnectWiseRefIdentifier(this ScheduleTypeReference source);

	/// <summary>
	/// Converts a ScheduleSpanReference object to its equivalent ConnectWiseRef representation with identifier information.
	/// </summary>
	/// <param name="source">The ScheduleSpanReference instance to convert.</param>
	/// <returns>A ConnectWiseRefIdentifier object that represents the converted ScheduleSpanReference.</returns>
	public static partial ConnectWiseRefIdentifier? ToConnectWiseRefIdentifier(this ScheduleSpanReference source);

	/// <summary>
	/// Locked is read from TicketIndex but has no counterpart on TicketIndexWithHistory, so it is
	/// ignored as a source member; without this attribute the mapper would report an unmapped
	/// source property. Locked is therefore lost on the copy into the history form.
	/// </summary>
	[MapperIgnoreSource(nameof(TicketIndex.Locked))]
	public static partial TicketIndexWithHistory? ToTicketIndexWithHistory(this TicketIndex source);

	/// <summary>
	/// Converts a TicketIndexWithHistory object into a TicketIndex object.
	/// </summary>
	/// <param name="source">The TicketIndexWithHistory object to convert.</param>
	/// <returns>A populated TicketIndex object or null if the source is null.</returns>
	public static TicketIndex? ToTicketIndex(this TicketIndexWithHistory source) =>
		source == null ? null : EsCopyMapper.CopyAsTicketIndex(source);

    /// <summary>
    /// Converts the specified collection of tags to a list, or returns an empty list if the collection is <see
    /// langword="null"/>.
    /// </summary>
    /// <remarks>Use this method to safely process collections that may be <see langword="null"/>, ensuring
    /// that downstream code always receives a valid collection instance.</remarks>
    /// <param name="tags">The collection of tags to convert to a list. Can be null.</param>
    /// <returns>A list containing the tags from the specified collection if it is not null; otherwise, an empty list.</returns>
    private static ICollection<string> IntegratorTagsOrEmpty(ICollection<string>? tags) => tags != null ? [.. tags] : [];
}
