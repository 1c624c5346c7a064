/*
 * Names a set of business hours with two time ranges for each day of the week, with the properties
 * ordered alphabetically by day.
 */
using System;

namespace TalleRex.Providers.Base.HostedSolution.Skype
{
    [Serializable]
    public class RgsHoursOfBusiness
    {
        public string Name { get; set; }
        /// <summary>
        /// Each day has a first and a second range, each holding open and close times as strings; a
        /// range left null is unset here.
        /// </summary>
        public RgsTimeRange FridayHours1 { get; set; }
        public RgsTimeRange FridayHours2 { get; set; }
        public RgsTimeRange MondayHours1 { get; set; }
        public RgsTimeRange MondayHours2 { get; set; }
        public RgsTimeRange SaturdayHours1 { get; set; }
        public RgsTimeRange SaturdayHours2 { get; set; }
        public RgsTimeRange SundayHours1 { get; set; }
        public RgsTimeRange SundayHours2 { get; set; }
        public RgsTimeRange ThursdayHours1 { get; set; }
        public RgsTimeRange ThursdayHours2 { get; set; }
        public RgsTimeRange TuesdayHours1 { get; set; }
        public RgsTimeRange TuesdayHours2 { get; set; }
        public RgsTimeRange WednesdayHours1 { get; set; }
        public RgsTimeRange WednesdayHours2 { get; set; }
    }
}
