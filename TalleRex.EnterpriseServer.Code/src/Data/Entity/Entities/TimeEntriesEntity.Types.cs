using TalleRex.EnterpriseServer.Base.CheckIn;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class TimeEntriesEntity
    {
        /// <summary>
        /// The Type values CheckInService.TimeEntryPointUpdates names: the part split off at a Check Out ends there
        /// (UpdateTimeEntryTypeAndDates sets the type again right after the split).
        /// </summary>
        public static class TimeEntryType
        {
            public const int CheckIn = (int)global::TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryType.CheckIn;
            public const int Course = (int)global::TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryType.CheckOut;
        }
    }

    public partial class TimeEntryPointsEntity
    {
        /// <summary>
        /// The Type values CheckInService.TimeEntryPointUpdates names; the rows hold 0 (check-in), 1 (check-out) and 2 (meal
        /// break); the notes take the next free numbers.
        /// </summary>
        public static class TimeEntryPointType
        {
            public const int CheckIn = (int)global::TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryPointType.CheckIn;
            public const int CheckOut = (int)global::TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryPointType.CheckOut;
            public const int Note = 3;
            public const int ManageNote = 4;
        }
    }
}
