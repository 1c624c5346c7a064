/*
 * Narrows ticket index entries to those whose owner is an active employee, and reads the newest
 * LastUpdated value stored in the Azure Search ticket index. Employee status comes from
 * ConnectWise system members cross-checked against linked local user accounts.
 */
using Azure.Search.Documents;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.AlternativeIndex;
using SearchOptions = Azure.Search.Documents.SearchOptions;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport;

public partial class AzureIndexConnector : IAzureIndexConnector
{
	/// <summary>
	/// Tickets with no owner identifier are kept; owned tickets survive only when the owner maps to
	/// an enabled, active local user.
	/// </summary>
	private async Task<List<TicketIndexWithAltInfo>> ExcludedNonEmployeeWatchQueueOwner(List<TicketIndexWithAltInfo> tickets)
	{
		// Pull system members included in the employee report and keep only those linked to an active, local user.
		var systemMembers = await _connectWiseController.GetSystemMembersIncludedInEmployeeReportAsync();

		// Ordinal ignore-case comparison lets an owner identifier "ABC" match a member identifier
		// "abc".
		var activeEmployeeIdentifiers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		foreach (var e in systemMembers.Where(e => e.IsActive && e.AccountId is > 0 && !string.IsNullOrWhiteSpace(e.Identifier)))
		{
			var userId = _userController.GetLinkedPeerIdByOrgUserAccountId(e.AccountId!.Value);
			if (userId == null)
			{
				continue;
			}

			var user = _userController.GetUser(userId.Value);
			if (user == null || user.Status != UserStatus.Active || user.LoginStatus != UserLoginStatus.Enabled)
			{
				continue;
			}

			activeEmployeeIdentifiers.Add(e.Identifier!);
		}

		return tickets.Where(t => t.Owner?.Identifier == null || activeEmployeeIdentifiers.Contains(t.Owner.Identifier)).ToList();
	}

	public async Task<DateTime> TryGetLastIndexedTicketLastUpdatedUtcAsync(CancellationToken cancellationToken = default)
	{
		// Searches every document with "*", sorts by LastUpdated descending and takes one hit,
		// fetching only that field.
		var results = await _index.GetClient()
			.SearchAsync<TicketIndex>(
				"*",
				new SearchOptions
				{
					OrderBy = { "LastUpdated desc" },
					Size = 1,
					Select = { "LastUpdated" }
				},
				cancellationToken: cancellationToken);
		var hit = results.Value.GetResults().FirstOrDefault();
		// An empty index yields DateTime.MinValue instead of failing.
		var utc = hit == null ? DateTime.MinValue : TalleRex.EnterpriseServer.Code.Mapper.MapperStringExtensions.ToDateTime(hit.Document.LastUpdated);
		return utc.ToUniversalTime();
	}
}
