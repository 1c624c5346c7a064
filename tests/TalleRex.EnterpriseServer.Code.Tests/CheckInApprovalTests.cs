using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // CheckInApprovalService's request-owner lookup; the query is only translated, no database runs here.
    public class CheckInApprovalTests
    {
        [Fact]
        public void RequestOwnerIsTheHeadRequestsAccountsLinkedPeerUser()
        {
            using var db = new EnterpriseServerContext(databaseServerFetcher: () => "Server=localhost;Database=EnterpriseServer;User ID=es;Password=es;TrustServerCertificate=true");

            // As CheckInApprovalService.BulkAndOvertimeMails reads the owners of the head requests it mails about.
            var sql = db.CheckInApprovalRequests
                .Include(x => x.Account)
                .ThenInclude(x => x.Users)
                .Where(x => new[] { 7 }.Contains(x.Id))
                .Select(x => new { UserId = (int)x.Account!.Users.UserId!, LastName = x.Account!.Users.LastName ?? "" })
                .ToQueryString();

            // Head request -> account through the UserId column, account -> panel user through PeerId.
            Assert.Contains("[ExchangeAccounts]", sql);
            Assert.Contains("[UserId] = ", sql);
            Assert.Contains("[PeerId] = ", sql);
            Assert.Contains("[UsersDecrypted]", sql);
        }

        [Fact]
        public void OvertimeManagersAreReadFromTheAccountManagersView()
        {
            using var db = new EnterpriseServerContext(databaseServerFetcher: () => "Server=localhost;Database=EnterpriseServer;User ID=es;Password=es;TrustServerCertificate=true");

            // As CheckInApprovalService.BulkAndOvertimeMails reads the managers of the head requests' accounts.
            var sql = db.AccountUsersDecrypted
                .Where(x => db.CheckInApprovalRequests.Where(y => new[] { 7 }.Contains(y.Id) && y.AccountId != null).Select(y => y.AccountId!.Value).Contains(x.AccountId) && x.UserId != 3)
                .GroupBy(x => new { x.UserId, x.Email, x.Language }, (key, grp) => new { key.UserId, Email = EnterpriseServerContext.CYNEDEXDecryptString(key.Email) })
                .ToQueryString();

            Assert.Contains("FROM [AccountUsersDecrypted]", sql);
            Assert.Contains("[dbo].[CYNEDEXDecryptString]", sql);
        }
    }
}
