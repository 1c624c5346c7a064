/*
 * Check-in history change kinds 0 to 6. The filter names below reuse 0 to 5, so CheckOut, at 6,
 * has only one name.
 */
namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    public enum CheckInType
    {
        CheckInWasChanged,
        CheckInWasDeleted,
        CheckInWasAdded,
        LunchWasChanged,
        LunchWasDeleted,
        LunchWasAdded,
        CheckOut,
        // The names CheckInService.CheckInHistory filters the history by.
        AdminCheckInChange = CheckInWasChanged,
        AdminCheckInDelete = CheckInWasDeleted,
        AdminCheckInAdd = CheckInWasAdded,
        AdminLunchInChange = LunchWasChanged,
        AdminLunchInDelete = LunchWasDeleted,
        AdminLunchInAdd = LunchWasAdded
    }
}
