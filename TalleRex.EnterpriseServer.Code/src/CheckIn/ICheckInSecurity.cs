/*
 * Declares access and input checks for check-in operations. They cover user access, admin status,
 * date ranges, the existence of customers or tickets, dates for an account with one id excludable,
 * and check-out validity, plus resolving an account id. None of the MakeSure members returns a
 * value, and GetAccountIdSecurely's accountId is optional.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public interface ICheckInSecurity
    {
        Task MakeSureHasAccessToUser(int accountId);
        Task<int> GetAccountIdSecurely(int? accountId = null);
        void MakeSureIsAdmin();
        void MakeSureDateRangeCorrect(DateTimeOffset startDate, DateTimeOffset endDate, int maxDaysTotal);
        Task MakeSureCustomersOrTicketsExist(List<int> customers, List<int> tickets);
        Task MakeSureDatesCorrect(DateTimeOffset startDate, DateTimeOffset? endDate, int accountId, int? excludeId);
        void MakeSureCheckOutCorrect(TimeEntriesEntity timeEntry, TimeEntryPoint point);
    }
}
