using Azure;
using Azure.Messaging;
using Azure.Messaging.EventHubs;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    /// <summary>
    /// Service for managing CheckIn time entry point approval requests.
    /// </summary>
    public partial class CheckInApprovalService : ICheckInApprovalService
    {
        /// <inheritdoc />
        public List<DecryptedChildRequestData>? GetChildrenFromHeadRequest(int headRequestId)
        {
            using EnterpriseServerContext db = new();

            // Only daily requests grouped under the head request and tied to a time entry point
            // are read, which lets the later null-forgiving accesses on TimeEntryPoint hold; the
            // result is ordered by punch date, oldest first.
            var childQuery = db.CheckInApprovalRequests
                .Where(x => x.WeeklyGroupId == headRequestId && x.TimeEntryPointId != null)
                .Include(x => x.TimeEntryPoint)
                    .ThenInclude(x => x.TimeEntry)
                        .ThenInclude(x => x.Account)
                .Include(x => x.TimeEntryPoint)
                    .ThenInclude(x => x.TimeEntryLinks)
                .Include(x => x.TimeEntryPoint)
                    .ThenInclude(x => x.Editor)
                .OrderBy(x => x.TimeEntryPoint!.Date);

            // The projection runs in the database query; EF Core evaluates the CYNEDEXDecryptString
            // calls client-side in the final Select, so rows are decrypted only after ordering.
            // Empty or null names and e-mail become an empty string instead of being passed to
            // decryption.
            return childQuery.Select(x => new DecryptedChildRequestData
            {
                Request = x,
                AccountId = x.TimeEntryPoint!.TimeEntry.AccountId,
                UserFirstName = !string.IsNullOrEmpty(x.TimeEntryPoint!.Editor!.FirstName) 
                                ? EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint!.Editor!.FirstName)
                                : string.Empty,
                UserLastName = !string.IsNullOrEmpty(x.TimeEntryPoint!.Editor!.LastName) 
                                ? EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint!.Editor!.LastName)
                                : string.Empty,
                UserEmail = !string.IsNullOrEmpty(x.TimeEntryPoint!.TimeEntry!.Account!.UserPrincipalName) 
                                ? EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint!.TimeEntry!.Account!.UserPrincipalName)
                                : string.Empty,
                TimeEntryPoint = x.TimeEntryPoint
            }).ToList();
        }
        /// <inheritdoc />
        public UsersDecryptedEntity? GetUserWhoCreatedRequest(int? customerId)
        {
            using EnterpriseServerContext db = new();

            // customerId must have a value; a null argument throws InvalidOperationException from
            // .Value. Returns null when no user matches.
            return db.UsersDecrypted
                .FirstOrDefault(x => x.UserID == customerId!.Value);
        }
    }

    /// <summary>
    /// Transient data transfer object holding decrypted user and account information
    /// for a single child approval request.
    /// </summary>
    public class DecryptedChildRequestData
    {
        /// <summary>
        /// The underlying child approval request entity.
        /// </summary>
        public CheckInApprovalRequestsEntity Request { get; set; } = null!;
        
        /// <summary>
        /// The CheckIn account ID associated with the time entry point.
        /// </summary>
        public int AccountId { get; set; }
        
        /// <summary>
        /// The decrypted first name of the user who made the punched entry.
        /// </summary>
        public string UserFirstName { get; set; } = null!;
        
        /// <summary>
        /// The decrypted last name of the user who made the punched entry.
        /// </summary>
        public string UserLastName { get; set; } = null!;
        
        /// <summary>
        /// The decrypted email address of the punched account.
        /// </summary>
        public string UserEmail { get; set; } = null!;
        
        /// <summary>
        /// The time entry point entity containing the punch details.
        /// </summary>
        public TimeEntryPointsEntity? TimeEntryPoint { get; set; } = null!;
    }
}
