using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>Reading the organizations' pending active user requests (table PendingActiveUserRequests).</summary>
public partial class OrganizationController
{
    /// <summary>
    /// One page of the organization's requests still pending: FilterValue matched in FilterColumn, else in the
    /// searchable columns (user name and e-mail by default); ordered by OrderBy ("CreatedDate DESC" when not given).
    /// </summary>
    public async Task<PagedData<PendingActiveUserRequest>> GetPendingActiveUserRequests(int organizationId, DataQueryOptions queryOptions)
    {
        queryOptions ??= new DataQueryOptions();
        List<PendingActiveUserRequestsEntity> rows;
        Dictionary<int, string> userNames;
        using (var db = _dbContextFactory.Value.Create())
        {
            rows = await db.PendingActiveUserRequests.AsNoTracking()
                .Where(r => r.OrganizationId == organizationId && r.Status == (int)ActiveUserRequestStatus.Pending)
                .ToListAsync();
            userNames = await ActiveUserRequestUserNames(db, rows);
        }

        var organizationName = GetOrganization(organizationId)?.Name;
        IEnumerable<PendingActiveUserRequest> requests = rows.Select(r => ToActiveUserRequest<PendingActiveUserRequest>(r, organizationName, userNames));

        if (!string.IsNullOrEmpty(queryOptions.FilterValue))
        {
            var columns = !string.IsNullOrEmpty(queryOptions.FilterColumn)
                ? new[] { queryOptions.FilterColumn }
                : queryOptions.SearchableColumns?.Length > 0 ? queryOptions.SearchableColumns : new[] { nameof(ActiveUserRequestDetails.Username), nameof(ActiveUserRequestDetails.Email) };
            var properties = columns.Select(c => typeof(PendingActiveUserRequest).GetProperty(c, global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.IgnoreCase))
                .Where(p => p != null).ToList();
            requests = requests.Where(r => properties.Any(p => p.GetValue(r)?.ToString()?.Contains(queryOptions.FilterValue, StringComparison.OrdinalIgnoreCase) == true));
        }

        string[] order = (queryOptions.OrderBy ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var orderProperty = (order.Length > 0 ? typeof(PendingActiveUserRequest).GetProperty(order[0], global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.IgnoreCase) : null);
        requests = orderProperty == null
            ? requests.OrderByDescending(r => r.CreatedDate)
            : order.Length > 1 && order[1].Equals("DESC", StringComparison.OrdinalIgnoreCase)
                ? requests.OrderByDescending(orderProperty.GetValue)
                : requests.OrderBy(orderProperty.GetValue);

        var list = requests.ToList();
        var pageSize = queryOptions.PageSize > 0 ? queryOptions.PageSize : int.MaxValue;
        return new PagedData<PendingActiveUserRequest>
        {
            Total = list.Count,
            Page = queryOptions.PageIndex,
            PageSize = queryOptions.PageSize,
            Data = list.Skip((int)Math.Min((long)pageSize * Math.Max(queryOptions.PageIndex, 0), int.MaxValue)).Take(pageSize).ToArray()
        };
    }

    public async Task<ActiveUserRequestDetails> GetActiveUserRequestById(int requestId)
    {
        PendingActiveUserRequestsEntity row;
        Dictionary<int, string> userNames;
        using (var db = _dbContextFactory.Value.Create())
        {
            row = await db.PendingActiveUserRequests.AsNoTracking().FirstOrDefaultAsync(r => r.Id == requestId);
            if (row == null)
                return null;
            userNames = await ActiveUserRequestUserNames(db, new[] { row });
        }
        return ToActiveUserRequest<ActiveUserRequestDetails>(row, GetOrganization(row.OrganizationId)?.Name, userNames);
    }

    public async Task<int?> GetActiveUserRequestOrganizationId(int requestId)
    {
        using var db = _dbContextFactory.Value.Create();
        var row = await db.PendingActiveUserRequests.AsNoTracking().FirstOrDefaultAsync(r => r.Id == requestId);
        return row?.OrganizationId;
    }

    private static async Task<Dictionary<int, string>> ActiveUserRequestUserNames(Data.Entity.EnterpriseServerContext db, IEnumerable<PendingActiveUserRequestsEntity> rows)
    {
        var ids = rows.SelectMany(r => new[] { r.SubmittedByUserId, r.ProcessedByUserId ?? 0 }).Where(id => id > 0).Distinct().ToList();
        return await db.Users.AsNoTracking().Where(u => ids.Contains(u.UserID)).ToDictionaryAsync(u => u.UserID, u => u.Username);
    }

    /// <summary>The request with its organization and user names; the JSON payload's top-level values as text fields.</summary>
    private static T ToActiveUserRequest<T>(PendingActiveUserRequestsEntity r, string organizationName, Dictionary<int, string> userNames) where T : ActiveUserRequestDetails, new()
    {
        var fields = new Dictionary<string, string>();
        if (!string.IsNullOrWhiteSpace(r.Payload) && JToken.Parse(r.Payload) is JObject payload)
        {
            foreach (var property in payload.Properties())
                fields[property.Name] = property.Value.Type == JTokenType.Null ? null : property.Value.ToString(Newtonsoft.Json.Formatting.None).Trim('"');
        }

        return new T
        {
            Id = r.Id,
            Organization = organizationName,
            Type = (ActiveUserRequestType)r.Type,
            Username = r.Username,
            Email = r.Email,
            Source = (ActiveUserRequestSource)r.Source,
            SubmittedBy = userNames.TryGetValue(r.SubmittedByUserId, out var submittedBy) ? submittedBy : null,
            CreatedDate = r.CreatedDate,
            Status = (ActiveUserRequestStatus)r.Status,
            ProcessedBy = r.ProcessedByUserId.HasValue && userNames.TryGetValue(r.ProcessedByUserId.Value, out var processedBy) ? processedBy : null,
            ProcessedDate = r.ProcessedDate,
            RejectionReason = r.RejectionReason,
            PayloadFields = fields
        };
    }
}
