/*
 * Builds the PowerShell statement that defines a scheduled-task trigger from a TaskSchedule, and
 * offers a helper for reading typed properties from PowerShell results; derived singleton services
 * share both. GetSchedulerTaskTrigger joins the switch from GetPeriodicity with the start value
 * from GetTaskStart into one "$trigger = New-ScheduledTaskTrigger" assignment, then adds extra
 * parameters for the schedule type. Monthly schedules get a full start date computed by
 * GetMonthlyNextStartDate, while the other types get only a time of day.
 */
using System;
using System.Linq;
using System.Management.Automation;
using TalleRex.Desktop.Agent.Common.Branding;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public abstract class BaseTaskSchedulerService<T> : Singleton<T> where T : class
    {
        private IBrandingProvider _brandingProvider;

        protected static bool IsSytera => false;

        protected IBrandingProvider BrandingProvider
        {
            // Resolved on first access and cached in the field afterwards; IsSytera is always
            // false, so the provider is always requested with false.
            get => _brandingProvider ?? ( _brandingProvider = BrandingHelper.GetBrandingProvider( IsSytera ) );
        }

        protected string GetSchedulerTaskTrigger( TaskSchedule settings )
        {
            // Example: a Weekly schedule starting at 14:05 gives "$trigger =
            // New-ScheduledTaskTrigger -Weekly -At '2:05PM'" under an en-US culture, before the
            // days of week are appended.
            var scheduleString = "$trigger = New-ScheduledTaskTrigger " + GetPeriodicity(settings) + " -At '" + GetTaskStart(settings) + "'";
            if( settings.ScheduleType == TaskScheduleType.Weekly )
            {
                scheduleString += " -DaysOfWeek " + settings.DayOfWeek;
            }
            if( settings.ScheduleType == TaskScheduleType.Monthly )
            {
                // Monthly schedules still get -Daily from GetPeriodicity, and this interval spaces
                // runs thirty days apart from the computed start date.
                scheduleString += " -DaysInterval 30";
            }
            return scheduleString;
        }

        private string GetTaskStart( TaskSchedule settings )
        {
            var result = settings.StartTime;
            if ( !result.HasValue )
            {
                // With no start time, the current local clock time is used, so the trigger is
                // anchored at the moment the script is built.
                return DateTimeOffset.Now.ToString( "h:mmtt" );
            }
            if ( settings.ScheduleType == TaskScheduleType.Monthly )
            {
                var nextStart = GetMonthlyNextStartDate( settings.DayOfMonth, result.Value );
                // Monthly triggers need the full date so that the first run lands on the chosen
                // day of the month rather than on today.
                return nextStart.ToString( "MM/dd/yyyy h:mmtt" );
            }
            return result.Value.ToString( "h:mmtt" );
        }

        private DateTime GetMonthlyNextStartDate( int dayOfMonth, DateTime startTime )
        {
            // If dayOfMonth is past the end of the month, for example 31 in April, the last day of
            // that month is used. If the date has already passed this month, it moves one month on, so 5th at
            // 09:00 seen on the 10th becomes the 5th of next month.
            DateTime StartInMonthOf( DateTime month ) => new DateTime( month.Year, month.Month,
                Math.Min( dayOfMonth, DateTime.DaysInMonth( month.Year, month.Month ) ),
                startTime.Hour, startTime.Minute, startTime.Second );

            // The candidate is built in the current month from dayOfMonth and the hour, minute and
            // second of startTime; the date part of startTime is not used.
            var nextDateTime = StartInMonthOf( DateTimeOffset.Now.DateTime );

            if ( nextDateTime < DateTime.Now )
            {
                nextDateTime = StartInMonthOf( nextDateTime.AddMonths( 1 ) );
            }
            return nextDateTime;
        }

        protected string GetPeriodicity( TaskSchedule settings )
        {
            if ( settings.ScheduleType == TaskScheduleType.Weekly )
            {
                return "-Weekly";
            }
            return "-Daily";
        }

        protected TValue GetValue<TValue>( PSObject obj, string property )
        {
            // A missing property, a null value and a value whose text is empty all return
            // default(TValue), for example 0 for int.
            var value = obj.Properties.FirstOrDefault( o => o.Name == property )?.Value;
            if ( value == null || string.IsNullOrEmpty( value.ToString() ) )
                return default;
            // The value goes through its string form, so Convert.ChangeType parses that text; text
            // that cannot be parsed as TValue throws to the caller.
            return ( TValue )Convert.ChangeType( value.ToString(), typeof( TValue ) );
        }
    }
}
