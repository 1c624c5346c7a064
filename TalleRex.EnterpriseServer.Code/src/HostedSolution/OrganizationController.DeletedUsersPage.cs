using System;
using System.Globalization;
using TalleRex.EnterpriseServer.Base.Common;
using OrganizationDeletedUser = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser;
using OrganizationDeletedUsersPaged = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUsersPaged;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: the deleted users page. No procedure pages deleted users, so
// GetOrganizationDeletedUsers' list is filtered, ordered and paged as DataQueryOptions describes.
public partial class OrganizationController
{
    // Filters, orders and pages by DataQueryOptions (filter column/value or the searchable columns, "Column [DESC]" order, page).
    public OrganizationDeletedUsersPaged GetOrganizationDeletedUsersPaged(int itemId, DataQueryOptions dataQueryOptions)
    {
        var options = dataQueryOptions ?? new DataQueryOptions();
        IEnumerable<OrganizationDeletedUser> rows = GetOrganizationDeletedUsers(itemId);

        if (!string.IsNullOrEmpty(options.FilterValue))
        {
            var columns = !string.IsNullOrEmpty(options.FilterColumn) ? new[] { options.FilterColumn } : options.SearchableColumns ?? Array.Empty<string>();
            rows = rows.Where(d => columns.Any(c => Convert.ToString(DeletedUserValue(d, c), CultureInfo.InvariantCulture)?.IndexOf(options.FilterValue, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        if (!string.IsNullOrWhiteSpace(options.OrderBy))
        {
            var parts = options.OrderBy.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var descending = parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
            rows = descending ? rows.OrderByDescending(d => DeletedUserValue(d, parts[0])) : rows.OrderBy(d => DeletedUserValue(d, parts[0]));
        }

        var all = rows.ToList();
        var start = (long)options.PageIndex * options.PageSize;
        return new OrganizationDeletedUsersPaged
        {
            RecordsCount = all.Count,
            PageDeletedUsers = all.Skip(start > int.MaxValue ? int.MaxValue : (int)Math.Max(0, start)).Take(options.PageSize).ToArray()
        };
    }

    private static object DeletedUserValue(OrganizationDeletedUser d, string column)
    {
        var property = typeof(OrganizationDeletedUser).GetProperty(column);
        if (property != null)
            return property.GetValue(d);
        property = typeof(OrganizationUser).GetProperty(column);
        return property == null || d.User == null ? null : property.GetValue(d.User);
    }
}
