using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // CheckInApprovalService's request-owner lookup; the query is only translated, no database runs here.
    public class CheckInApprovalS16Chk2Tests
    {
        [Fact]
        public void RequestOwnerIsTheHeadRequestsAccountsLinkedPeerUser()
        {
            using var db = new EnterpriseServerContext(databaseServerFetcher: () => "Server=localhost;Database=EnterpriseServer;User ID=es;Password=es;TrustServerCertificate=true");

            // As CheckInApprovalService.3 reads the owners of the head requests it mails about.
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
    }
}
