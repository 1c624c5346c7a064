using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    // Two helpers of PtoService.cs.
    public partial class PtoService
    {
        /// <summary>
        /// A request decided by a user deleted since keeps ApprovedBy but loses its navigation: its approver is named
        /// from DeletedPeers, the record UserAsyncWorker keeps of a deleted peer (names decrypted by IUserController).
        /// </summary>
        private void FillDeletedApprovers(EnterpriseServerContext context, PtoRequest[] requests)
        {
            var approverIds = requests
                .Where(x => x.ApprovedBy.HasValue && x.ApprovedByFullName == null)
                .Select(x => x.ApprovedBy.Value)
                .Distinct()
                .ToArray();

            if (approverIds.Length == 0 || !context.DeletedPeers.Any(x => approverIds.Contains(x.PeerId)))
                return;

            var deletedPeers = _userController.GetDeletedPeers().GetAwaiter().GetResult()
                .Where(x => approverIds.Contains(x.PeerId))
                .GroupBy(x => x.PeerId)
                .ToDictionary(x => x.Key, x => x.First());

            foreach (var request in requests)
            {
                if (request.ApprovedBy.HasValue && request.ApprovedByFullName == null &&
                    deletedPeers.TryGetValue(request.ApprovedBy.Value, out var peer))
                {
                    request.ApprovedByFullName = peer.FirstName + " " + peer.LastName;
                    request.ApprovedByUsername = peer.Identifier;
                }
            }
        }

        /// <summary>
        /// The member's working day on that date from its ConnectWise business-hours calendar: the start time of day
        /// and the length of the day (the caller adds it to the start). A day off gives zero length.
        /// </summary>
        private async Task<(TimeSpan Start, TimeSpan Length)> GetCwMemberWorkingHoursAsync(string email, string memberIdentifier, DateTime date, bool isFirstDay)
        {
            var (start, end) = await _connectWiseController.GetUserWorkingHoursAsync(memberIdentifier, date);

            if (isFirstDay)
                _taskManager.Write($"CW working hours of {email} ({memberIdentifier}) from {date:d}: {start} - {end}");

            return end > start ? (start, end - start) : (start, TimeSpan.Zero);
        }
    }
}
