using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using EmailSignature = TalleRex.Providers.Base.HostedSolution.EmailSignature;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// The organization's e-mail signatures by account: personal signatures (EmailSignatures.AccountId, TalleRex.EnterpriseServer.DataBase Migration 4441),
/// the organization signatures listed for an account (EmailSignatureAccounts, Migration 5038) and the accounts of the
/// signature groups that hold a signature (EmailSignatureGroupAccounts/Signatures, Migration 4607).
/// </summary>
public partial class OrganizationController
{
    public async Task<EmailSignature[]> GetPersonalEmailSignatures(int itemId, int accountId)
        => (await Signatures(" AND AccountId = {1}", itemId, accountId)).ToArray();

    /// <summary>
    /// One page (pageIndex from 0; pageSize 0: all): with an account, its personal signatures (and the organization's when
    /// includeOrganization), else the organization's; filtered by searchInput in Name or Text (or the searchField column),
    /// ordered by orderBy ("Name DESC"; by name when not given).
    /// </summary>
    public async Task<PagedData<EmailSignature>> GetEmailSignaturesPaged(int orgItemId, int? accountId, bool includeOrganization, int pageSize, int pageIndex, string searchInput, string searchField, string orderBy)
    {
        IEnumerable<EmailSignature> query = (await Signatures("", orgItemId))
            .Where(s => accountId.HasValue && accountId.Value > 0
                ? s.AccountId == accountId || (includeOrganization && (s.AccountId ?? 0) == 0)
                : (s.AccountId ?? 0) == 0);

        if (!string.IsNullOrEmpty(searchInput))
        {
            var field = typeof(EmailSignature).GetProperty(searchField ?? "", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.IgnoreCase);
            query = field != null && field.PropertyType == typeof(string)
                ? query.Where(s => (field.GetValue(s) as string)?.Contains(searchInput, StringComparison.OrdinalIgnoreCase) == true)
                : query.Where(s => s.Name?.Contains(searchInput, StringComparison.OrdinalIgnoreCase) == true || s.Text?.Contains(searchInput, StringComparison.OrdinalIgnoreCase) == true);
        }

        string[] order = (orderBy ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var property = typeof(EmailSignature).GetProperty(order.Length > 0 ? order[0] : nameof(EmailSignature.Name),
            global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.IgnoreCase)
            ?? typeof(EmailSignature).GetProperty(nameof(EmailSignature.Name));
        query = order.Length > 1 && order[1].Equals("DESC", StringComparison.OrdinalIgnoreCase) ? query.OrderByDescending(property.GetValue) : query.OrderBy(property.GetValue);

        var list = query.ToList();
        return new PagedData<EmailSignature>
        {
            Total = list.Count,
            Page = pageIndex,
            PageSize = pageSize,
            Data = (pageSize > 0 ? list.Skip(pageSize * Math.Max(pageIndex, 0)).Take(pageSize) : list).ToArray()
        };
    }

    /// <summary>The account's personal signatures, or (personal false) the organization signatures listed for the account.</summary>
    public async Task<EmailSignature[]> GetEmailSignaturesByAccountId(int orgItemId, int accountId, bool personal)
        => personal
            ? await GetPersonalEmailSignatures(orgItemId, accountId)
            : (await Signatures(" AND ID IN (SELECT EmailSignatureId FROM EmailSignatureAccounts WHERE AccountId = {1})", orgItemId, accountId)).ToArray();

    public async Task<EmailSignature[]> GetAllEmailSignaturesByAccountId(int orgItemId, int accountId)
        => (await GetEmailSignaturesByAccountId(orgItemId, accountId, false)).Concat(await GetEmailSignaturesByAccountId(orgItemId, accountId, true)).ToArray();

    public async Task<EmailSignatureGroupAccount[]> GetEmailSignatureGroupAccounts(int orgItemId, int signatureId)
    {
        using var db = _dbContextFactory.Value.Create();
        return (await db.Database.SqlQuery<EmailSignatureGroupAccount>($@"SELECT GA.EmailSignatureGroupId, GA.AccountId
FROM EmailSignatureGroupAccounts AS GA
INNER JOIN EmailSignatureGroups AS G ON G.Id = GA.EmailSignatureGroupId
INNER JOIN EmailSignatureGroupSignatures AS GS ON GS.EmailSignatureGroupId = GA.EmailSignatureGroupId
WHERE G.OrgItemId = {orgItemId} AND GS.EmailSignatureId = {signatureId}").ToListAsync()).ToArray();
    }

    /// <summary>The organization's ({0}) signatures, narrowed by the given condition; the values are passed as parameters.</summary>
    private async Task<List<EmailSignature>> Signatures(string condition, params object[] values)
    {
        using var db = _dbContextFactory.Value.Create();
        return await db.Database.SqlQuery<EmailSignature>(FormattableStringFactory.Create(
            "SELECT ID, ItemID, Name, Html, Text, QrCodeFields, QrCodeColor, QrCodeSecondaryColor, ISNULL(QrCodeTransparent, 0) AS QrCodeTransparent, AccountId FROM EmailSignatures WHERE ItemID = {0}" + condition,
            values)).ToListAsync();
    }
}
