/*
 * Returns one page of check-in history, limited to the current user's own entries unless that user
 * is listed as a check-in policy administrator. An EF Core query over the history table is
 * narrowed by account and then by an optional filter, which targets one column or ORs together
 * every searchable column. The filtered rows are counted, then sorted, paged and projected into
 * CheckInTrackingHistory objects. The projection is materialized inside ctx.OpenCryptoKey, and the
 * page is returned with the count as PagedData.
 */
using AngleSharp.Text;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInService : ICheckInService
{
    
    public async Task<PagedData<CheckInTrackingHistory>> GetCheckInHistory(
        SortedGridQueryOptions queryOptions)
    {
        // The setting holds comma-separated user IDs compared as strings, so with "12,40" only
        // users 12 and 40 are administrators.
        string[] policyAdmins = _userSettingsServices.GetUserSettings(_securityContext.User.UserId, CHECK_IN_POLICY)["CheckInPolicyAdministrators"].Split(',');
        bool isPolicyAdmin = policyAdmins.Contains(_securityContext.User.UserId.ToString());

        await using EnterpriseServerContext ctx = _contextFactory.Create();

        var query = ctx.CheckInHistory
            .Include(x => x.CheckInAccount)
            .Include(x => x.Editor)
            .Include(x => x.CheckInHistoryTickets)
            .Include(x => x.CheckInHistoryCustomers)
            .AsQueryable();

        // restrict non-policy admins to only their own history
        if (!isPolicyAdmin)
        {
            // The condition is added to the query, so the later count and page both cover only
            // this user's rows.
            query = query.Where(x => x.CheckInAccountId == _securityContext.User.UserId);
        }
        
        // The Type filter matches by substring against these phrases, so "deleted" matches both
        // AdminCheckInDelete and AdminLunchInDelete, and "in was" matches all six admin types.
        var enumMappings = new Dictionary<string, CheckInType>()
        {
           { "check in was changed", CheckInType.AdminCheckInChange },
           { "check in was deleted", CheckInType.AdminCheckInDelete },
           { "check in was added", CheckInType.AdminCheckInAdd },
           { "lunch in was changed", CheckInType.AdminLunchInChange },
           { "lunch in was deleted", CheckInType.AdminLunchInDelete },
           { "lunch in was added", CheckInType.AdminLunchInAdd },
           { "check out", CheckInType.CheckOut },
        };
        
        //apply filters
        var filterColumnValues = new Dictionary<string, Func<string, global::System.Linq.Expressions.Expression<Func<CheckInHistoryEntity, bool>>>>() 
        {
            {"CheckInUser", filterValue => (x => x.CheckInAccount.DisplayName.ToLower().Contains(filterValue.ToLower()))},
            {"Type", filterValue => (z => enumMappings.Any(m => m.Key.Contains(filterValue.ToLower()) && (int)m.Value == z.ChangeType))}
        };
        // An empty or null FilterValue skips filtering, even when FilterColumn is set.
        if (!string.IsNullOrEmpty(queryOptions.FilterValue))
        {
            if (queryOptions.FilterColumn == null) //search all searchable columns
            {
                //found a way to query any number of columns.... EF is awesome!
                var param = global::System.Linq.Expressions.Expression.Parameter(typeof(CheckInHistoryEntity), "x");
                // Seeding the chain with false makes it a pure OR, so if no searchable column has
                // an entry in filterColumnValues, the lambda is always false and the page is
                // empty.
                global::System.Linq.Expressions.Expression compareExpression = global::System.Linq.Expressions.Expression.Constant(false);
                foreach (string column in queryOptions.SearchableColumns)
                {
                    // Searchable column names without a filter builder are skipped silently.
                    if (filterColumnValues.TryGetValue(column, out var filterType))
                    {
                        var filterValue = filterType(queryOptions.FilterValue);

                        // Each builder's expression is invoked on the shared parameter, so every
                        // column test runs against the same row.
                        compareExpression = global::System.Linq.Expressions.Expression.OrElse(compareExpression, global::System.Linq.Expressions.Expression.Invoke(filterValue, param));
                    }
                }
                global::System.Linq.Expressions.Expression<Func<CheckInHistoryEntity, bool>> lambda = global::System.Linq.Expressions.Expression.Lambda<Func<CheckInHistoryEntity, bool>>(compareExpression, [param]);

                query = query.Where(lambda);
            }
            else //If Column name is passed, Search only that Column
            {
                // The dictionary indexer throws KeyNotFoundException when FilterColumn is neither
                // "CheckInUser" nor "Type".
                var filterValue = filterColumnValues[queryOptions.FilterColumn](queryOptions.FilterValue);

                query = query.Where(filterValue);
            }
        }

        // Counting happens before sorting and paging, so Total is the size of the whole filtered
        // set, not of the page.
        int total = await query.CountAsync();

        var orderByDict = new Dictionary<string, global::System.Linq.Expressions.Expression<Func<CheckInHistoryEntity, object>>>()
        {
            {"Type", x => (x.ChangeType)},
            { "Date", x => (x.Date)},
            { "Editor", x => x.Editor.Username}
        };

        if (!string.IsNullOrEmpty(queryOptions.OrderBy))
        {
            // OrderBy has the form "Column [DESC]", so "Date desc" gives column "Date" with
            // descending order, while "Date" alone or "Date asc" sorts ascending.
            var queryParts = queryOptions.OrderBy.Split(' ');
            var orderColumn = queryParts[0];
            var isDesc = queryParts.Length > 1 && queryParts[1].ToUpper() == "DESC";

            // Column names are matched case-sensitively, and any unknown name falls back to
            // newest-first by Date.
            if (orderByDict.TryGetValue(orderColumn, out var orderByProperty))
            {
                query = isDesc
                    ? query.OrderByDescending(orderByProperty)
                    : query.OrderBy(orderByProperty);  // Order by property from the dictionary
            }
            else
            {
                query = query.OrderByDescending(x => x.Date);
            }
        }
        else
        {
            query = query.OrderByDescending(x => x.Date);
        }
        
        // StartRow is a zero-based offset, so StartRow 20 with PageSize 10 returns the 21st
        // through 30th rows of the sorted set.
        query = query.Skip(queryOptions.StartRow).Take(queryOptions.PageSize);

        // Durations are stored as seconds, and a null becomes TimeSpan.Zero. In the customer and
        // ticket lists, BeforeAfterFlag false marks the state before the change and true marks the
        // state after.
        var historyQuery = query.Select(x => new
        {
            Row = new CheckInTrackingHistory
            {
                CheckInUser = EnterpriseServerContext.CYNEDEXDecryptString(x.CheckInAccount.DisplayName),
                Type = (CheckInType?)x.ChangeType,
                CheckInDate = x.CheckInDate,
                DurationBefore = TimeSpan.FromSeconds((long)(x.DurationBefore ?? 0)),
                DurationAfter = TimeSpan.FromSeconds((long)(x.DurationAfter ?? 0)),
                CustomersBefore = x.CheckInHistoryCustomers.Where(c => !c.BeforeAfterFlag).Select(c => c.Customer.Username).ToList(),
                CustomersAfter = x.CheckInHistoryCustomers.Where(c => c.BeforeAfterFlag).Select(c => c.Customer.Username).ToList(),
                TicketsBefore = x.CheckInHistoryTickets.Where(t => !t.BeforeAfterFlag).Select(t => t.TicketId).ToList(),
                TicketsAfter = x.CheckInHistoryTickets.Where(t => t.BeforeAfterFlag).Select(t => t.TicketId).ToList(),
                SiteBefore = (TimeEntrySite?)x.SiteBefore,
                SiteAfter = (TimeEntrySite?)x.SiteAfter,
                Date = x.Date,
                Editor = x.Editor != null ? x.Editor.Username : null,
            },
            DeletedIdentifier = x.DeletedEditor != null ? x.DeletedEditor.Identifier : null,
            DeletedFirstName = x.DeletedEditor != null ? EnterpriseServerContext.CYNEDEXDecryptString(x.DeletedEditor.FirstName) : null,
            DeletedLastName = x.DeletedEditor != null ? EnterpriseServerContext.CYNEDEXDecryptString(x.DeletedEditor.LastName) : null,
        });

        // Enumeration, and with it the database call and CYNEDEXDecryptString evaluation, happens
        // inside the OpenCryptoKey callback. Only each item's Row goes into the result array.
        var history = ctx.OpenCryptoKey(() => historyQuery.ToArray())
            .Select(x => x.Row)
            .ToArray();
        
        // Data holds at most PageSize items, while Total lets the caller work out the page count.
        PagedData<CheckInTrackingHistory> returnItem = new PagedData<CheckInTrackingHistory>()
        {
            Data = history,
            Total = total
        };
        return returnItem;
    }
}
