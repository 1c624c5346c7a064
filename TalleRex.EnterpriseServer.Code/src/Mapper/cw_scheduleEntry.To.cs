/*
 * Converts ConnectWise schedule entries and their status and type references between the generated
 * proxy types and the CwScheduleEntry model, and reduces a CwScheduleEntry to a LunchReserve.
 * Mapperly generates the bodies of the partial methods from their attributes. ToCwScheduleEntry is
 * the one hand-written step: it runs the generated ToCwScheduleEntryCore for every matched
 * property, then sets the two dates itself. ToScheduleEntry maps back with no date conversion, so
 * a round trip gives back the same instants, but their offsets may differ from the ones the entry
 * first had.
 */
using Riok.Mapperly.Abstractions;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base.CheckIn;

namespace TalleRex.EnterpriseServer.Code.Mapper;

/// <summary>
/// This is a mapper class to map from ScheduleEntry to another object.
/// </summary>
public static partial class EsMapper
{
    /// <summary>
    /// DateStart and DateEnd are ignored as targets so that the generated copy leaves them unset
    /// and ToCwScheduleEntry can fill them in. The ignored source members are proxy fields that
    /// CwScheduleEntry does not keep; listing them stops Mapperly from reporting them as unmapped.
    /// </summary>
    [MapperIgnoreTarget(nameof(CwScheduleEntry.DateStart))]
    [MapperIgnoreTarget(nameof(CwScheduleEntry.DateEnd))]
    [MapperIgnoreSource(nameof(ScheduleEntry.Me))]
    [MapperIgnoreSource(nameof(ScheduleEntry.Done))]
    [MapperIgnoreSource(nameof(ScheduleEntry.NetMeetingURL))]
    [MapperIgnoreSource(nameof(ScheduleEntry.CompanyChat))]
    [MapperIgnoreSource(nameof(ScheduleEntry.DispatchConfirmation))]
    [MapperIgnoreSource(nameof(ScheduleEntry.EmailRelatedInfo))]
    [MapperIgnoreSource(nameof(ScheduleEntry.EngineerDispatched))]
    [MapperIgnoreSource(nameof(ScheduleEntry.EndedWithinSla))]
    [MapperIgnoreSource(nameof(ScheduleEntry.TravelOutSla))]
    [MapperIgnoreSource(nameof(ScheduleEntry.TravelInSla))]
    [MapperIgnoreSource(nameof(ScheduleEntry.Sla))]
    [MapperIgnoreSource(nameof(ScheduleEntry.Score))]
    [MapperIgnoreSource(nameof(ScheduleEntry.CanUpdate))]
    [MapperIgnoreSource(nameof(ScheduleEntry.CanDelete))]
    [MapperIgnoreSource(nameof(ScheduleEntry._Info))]
    private static partial CwScheduleEntry? ToCwScheduleEntryCore(this ScheduleEntry? source);

    /// <summary>
    /// Creates a new object of type `CwScheduleEntry` and populates it with the data from a `ScheduleEntry` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static CwScheduleEntry? ToCwScheduleEntry(this ScheduleEntry? source)
    {
        // A null entry gives null right away, so the Core call and the date conversion below only
        // ever run on a real object.
        if (source is null)
        {
            return null;
        }

        // The generated Core copies every other matched property, including nested status and type
        // references. It does this through the mappers declared below, so target is filled in
        // except for the two ignored dates.
        var target = source.ToCwScheduleEntryCore();

        // The value is read straight from the proxy entry; the local name assumes nothing about
        // the offset it carries.
        var utcDateStart = source.DateStart;
        // ToOffset keeps the same instant and only restates it in the server's current local
        // offset. For example, 14:00+00:00 on a host at +02:00 becomes 16:00+02:00.
        // DateTimeOffset.Now.Offset is today's offset, so an entry that falls in a different
        // daylight-saving period still gets today's offset, not the one in force on its own date.
        target.DateStart = utcDateStart.ToOffset(DateTimeOffset.Now.Offset);

        // The end date gets the same treatment as the start date, so both ends of the entry share
        // one offset.
        var utcDateEnd = source.DateEnd;
        // Now is read a second time here. If the local offset changed between the two reads, start
        // and end could end up with different offsets, though each still names the right instant.
        target.DateEnd = utcDateEnd.ToOffset(DateTimeOffset.Now.Offset);
        // The returned entry differs from the plain generated copy only in the offset of its two
        // dates.
        return target;
    }

    /// <summary>
    /// Returns a new object of type `ScheduleEntry` populated with the data from a `CwScheduleEntry` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial ScheduleEntry? ToScheduleEntry(this CwScheduleEntry? source);

    /// <summary>
    /// _Info is left out of the status reference mapping because CwScheduleStatusReference has
    /// nothing to receive it. This mapper is public, but the generated Core above may also call it
    /// for nested Status properties.
    /// </summary>
    [MapperIgnoreSource(nameof(ScheduleStatusReference._Info))]
    public static partial CwScheduleStatusReference? ToCwScheduleStatusReference(this ScheduleStatusReference? source);

    /// <summary>
    /// Returns a new object of type `ScheduleStatusReference` populated with the data from a `CwScheduleStatusReference` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial ScheduleStatusReference? ToScheduleStatusReference(this CwScheduleStatusReference? source);

    /// <summary>
    /// The type reference works the same way: everything but _Info is copied. The reverse
    /// ToScheduleTypeReference therefore leaves the proxy's _Info at its default.
    /// </summary>
    [MapperIgnoreSource(nameof(ScheduleTypeReference._Info))]
    public static partial CwScheduleTypeReference? ToCwScheduleTypeReference(this ScheduleTypeReference? source);

    /// <summary>
    /// Returns a new object of type `ScheduleTypeReference` populated with the data from a `CwScheduleTypeReference` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial ScheduleTypeReference? ToScheduleTypeReference(this CwScheduleTypeReference? source);

    /// <summary>
    /// Only the start and end dates, renamed to StartDate and EndDate, plus any other members that
    /// match by name, reach the LunchReserve. Every other schedule field is listed as ignored so
    /// the generator accepts the narrowing. Name is never set here, so it keeps whatever default
    /// LunchReserve gives it and the caller must fill it in. The dates are copied as they are, so
    /// if the entry came from ToCwScheduleEntry they carry the server's local offset.
    /// </summary>
    [MapProperty(nameof(CwScheduleEntry.DateStart), nameof(LunchReserve.StartDate))]
    [MapProperty(nameof(CwScheduleEntry.DateEnd), nameof(LunchReserve.EndDate))]
    [MapperIgnoreTarget(nameof(LunchReserve.Name))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Status))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Type))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Member))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Hours))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.AllowScheduleConflictFlag))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.EmailResourceFlag))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ObjectId))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Where))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Reminder))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.DateCreated))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.MarkAsFree))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Notes))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Suppress))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Description))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.UseGmt))]
    [MapperIgnoreSource(nameof(CwScheduleEntry._Info))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ObjectIds))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RecordType))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RecurringFlag))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ObjectGroup))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Day))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.DayOf))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Friday))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Monday))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RecurringDaysJson))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RecurringRepeatType))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RecurringType))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Saturday))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Sunday))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Thursday))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Tuesday))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Wednesday))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.MemberReference))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RelatedObjectId))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ObjectTimeZoneCode))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.Age))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ParentId))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RelatedSummary))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.EntryFor))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.DateLastUpdated))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RecurrenceRemainingCount))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.AdditionalMemberCount))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.OrgTimeZone))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RecurrenceParentId))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RelatedTicketSummary))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RelatedOpportunitySummary))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RelatedTicketID))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RecurrenceRemainingCountActual))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RecurrenceLock))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RemindMinutesBefore))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ActionValue))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ActionExpirationFlag))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ActionType))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ActionExpirationDays))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.AutoEmail))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.AutoEmailTo))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.TimeZoneSetting))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RecurrenceLockTypeString))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ParentAssignmentWhere))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RemindMinutesBeforeEnumGroup))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.HasAdditionalMembers))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RecurrenceEndDateType))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.RecurrenceEndValue))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ObjectEndDate))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ObjectStartDate))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.NonWorkingDuration))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ObjectDuration))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.LinkToAssignedWorkplaceLocationMap))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ObjectLocation))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ObjectRetryCount))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ObjectTimeZone))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ObjectType))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ReminderFlag))]
    [MapperIgnoreSource(nameof(CwScheduleEntry.ReminderUsersList))]
    public static partial LunchReserve? ToLunchReserve(this CwScheduleEntry? source);
}
