/*
 * Declares one period query that returns time entries grouped under string keys. Both bounds
 * default to null, matching ICheckInService.GetTotalTimeEntriesByPeriod.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
	public interface ITimeEntryService
	{
		Task<Dictionary<string, List<TimeEntry>>> GetTimeEntriesByPeriodAsync(DateTimeOffset? startDate = null,
			DateTimeOffset? endDate = null);
	}
}
