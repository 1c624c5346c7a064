/*
 * Maps ConnectWise identities to server records and keeps stored ticket state current. One method
 * hashes a ConnectWise member's email and matches it against stored account principal-name hashes.
 * Another walks an organization item through its package and owning user to a ConnectWise company
 * identifier, then confirms that identifier against the ConnectWise API. The third loads a
 * device's tickets and can refresh them from live reads before saving. Each method opens its own
 * database context from the shared factory and logs through the shared task manager.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.ConnectWise
{
    public partial class ConnectWiseController : Interfaces.IConnectWiseController
    {
        public async Task<int?> RefreshLoggedInUserAccountId(string identifier)
        {
            ConnectWiseSystemMember? member = GetSystemMemberByIdentifier(identifier);
            // A missing member and a member with a blank email both end here, logging and
            // returning null before any hashing.
            if (string.IsNullOrWhiteSpace(member?.Email))
            {
                _taskManager.Write($"CW User '{identifier}' was not found or has no email");
                return null;
            }

            using SHA512 sha512 = SHA512.Create();
            // The email is lower-cased before its UTF-16 bytes are hashed, so the match ignores
            // case; stored hashes must be built the same way or no account will match.
            byte[] upnHash = sha512
                .ComputeHash(Encoding.Unicode.GetBytes(member.Email.ToLowerInvariant()));

            await using EnterpriseServerContext context = _dbContextFactory.Create();
            // Accounts with a PeerId sort first, so when several accounts share the hash a
            // peer-linked one is chosen. All matches are fetched so their count can be logged.
            var accounts = await context.ExchangeAccounts.AsNoTracking()
                .Where(a => a.UserPrincipalNameHash == upnHash)
                .OrderByDescending(a => a.PeerId != null ? 1 : 0)
                .Select(a => new { a.AccountID, a.PeerId })
                .ToListAsync();

            var account = accounts.FirstOrDefault();
            // With no match this becomes 0, which the return turns into null; an AccountID of 0
            // would also be reported as null.
            int accountId = account?.AccountID ?? 0;
            int? peerId = account?.PeerId;

            _taskManager.Write($"CW User '{identifier}' has AccountId = '{accountId}', PeerId = '{peerId}' (matched accounts: {accounts.Count})");

            return accountId != 0 ? accountId : null;
        }

        public async Task<CustomerCwCompanyRef?> GetCustomerCompanyForOrgAsync(int orgItemId)
        {
            using RunningBackgroundTask task = _taskManager.StartTask("CONNECT_WISE", "GetCustomerCompanyForOrg", orgItemId.ToString());
            try
            {
                await using EnterpriseServerContext context = _dbContextFactory.Create();

                int? packageId = await context.ServiceItems.Where(s => s.ItemID == orgItemId).Select(s => s.PackageID).FirstOrDefaultAsync();
                // FirstOrDefaultAsync yields null when no service item matches, and a PackageID of
                // 0 is treated the same as a missing one.
                if (packageId is null || packageId is 0)
                {
                    _taskManager.WriteWarning($"Org {orgItemId}: no package found.");
                    return null;
                }

                int userId = await context.Packages.Where(p => p.PackageID == packageId.Value).Select(p => p.UserID).FirstOrDefaultAsync();
                if (userId <= 0)
                {
                    _taskManager.WriteWarning($"Org {orgItemId}: package {packageId} has no user.");
                    return null;
                }

                // The identifier is read through context.OpenCryptoKey, using a synchronous query
                // inside its callback rather than the async form used above.
                string? identifier = context.OpenCryptoKey(ctx => ctx.Users.Where(u => u.UserID == userId).Select(u => u.ConnectWiseCompanyId).FirstOrDefault());
                if (string.IsNullOrWhiteSpace(identifier))
                {
                    _taskManager.WriteWarning($"Org {orgItemId}: user {userId} has no ConnectWiseCompanyId.");
                    return null;
                }

                ConnectWiseApiCompany? company = await GetConnectWiseApiClient().GetCompanyAsync(identifier);
                if (company is null)
                {
                    _taskManager.WriteWarning($"Org {orgItemId}: identifier '{identifier}' not found in ConnectWise.");
                    return null;
                }

                // The reference pairs ConnectWise's numeric company id with the identifier string
                // it was found by.
                return new CustomerCwCompanyRef { CompanyId = company.Id, Identifier = identifier };
            }
            catch (Exception ex)
            {
                // Unexpected failures are logged on the running task and rethrown, while the null
                // returns above cover expected gaps in the data.
                _taskManager.WriteError(ex);
                throw;
            }
        }

        public async Task<List<DeviceTicketInfo>> GetTicketStatusAndPriority(int deviceId, bool refresh)
        {
            await using EnterpriseServerContext context = _dbContextFactory.Create();

            // Both queries load tracked entities, which SaveChangesAsync relies on to persist
            // whatever changes ApplyLiveRead makes to them.
            List<DeviceDiagnosisTicketsEntity> diagnosisTickets = await context.DeviceDiagnosisTickets
                .Where(t => t.DeviceId == deviceId)
                .ToListAsync();

            List<ConnectWiseTicketsEntity> connectWiseTickets = await context.ConnectWiseTickets
                .Where(t => t.DeviceId == deviceId)
                .ToListAsync();

            if (refresh)
            {
                // The reads for each ticket set run concurrently, and the results are applied one
                // by one only after both WhenAll calls complete.
                KeyValuePair<DeviceDiagnosisTicketsEntity, LiveRead>[] diagnosisReads = await Task.WhenAll(diagnosisTickets.Select(t => RefreshDiagnosisTicketAsync(t)));
                KeyValuePair<ConnectWiseTicketsEntity, LiveRead>[] ticketReads = await Task.WhenAll(connectWiseTickets.Select(t => RefreshDiagnosisTicketAsync(t)));

                foreach (KeyValuePair<DeviceDiagnosisTicketsEntity, LiveRead> read in diagnosisReads)
                    ApplyLiveRead(read.Key, read.Value);

                foreach (KeyValuePair<ConnectWiseTicketsEntity, LiveRead> read in ticketReads)
                    ApplyLiveRead(read.Key, read.Value);

                // This is the number of rows written, which can be lower than the ticket count
                // when the reads changed nothing.
                int updated = await context.SaveChangesAsync();
                _taskManager.Write($"Update ConnectWise Status and Priority for Device = {deviceId}: {updated} records updated!");
            }

            // Only ConnectWise tickets are returned. When refresh is true they carry the applied
            // reads; otherwise they carry the stored state.
            return connectWiseTickets
                .Select(t => new DeviceTicketInfo
                {
                    TicketId = t.TicketId,
                    TicketState = t.ActualStatus,
                    TicketPriority = t.ActualPriority,
                    LastModificationDate = t.ModifiedDate,
                    ModificationRequired = t.ModificationRequired
                })
                .ToList();
        }
    }
}
