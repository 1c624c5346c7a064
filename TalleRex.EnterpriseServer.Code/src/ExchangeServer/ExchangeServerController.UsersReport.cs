using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using Font = System.Drawing.Font;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// The users report: one row a user (grouped by location in the file), with the base statistics of
/// the organization in front when asked for and the Exchange and online columns of the services
/// the organization has. The columns are the fields OrganizationUserExtra and OrganizationUsersReportData carry.
/// </summary>
public partial class ExchangeServerController
{
    /// <summary>
    /// The connector (integration) licences of each user: the SKUs of the connector user licences
    /// tied to the account (ConnectorUserLicenses.CynedexAccountId), each with its licence name (ConnectorLicenses of the
    /// same connection and SKU).
    /// </summary>
    public Dictionary<int, Dictionary<string, string>> GetConnectorLicensesForUsers(OrganizationUserExtra[] users)
    {
        var result = new Dictionary<int, Dictionary<string, string>>();
        int[] accountIds = (users ?? Array.Empty<OrganizationUserExtra>()).Select(u => u.AccountId).Distinct().ToArray();
        if (accountIds.Length == 0)
        {
            return result;
        }

        using var dbContext = _dbContextFactory.Create();
        var licenses = dbContext.ConnectorUserLicenses
            .Where(l => l.CynedexAccountId != null && accountIds.Contains(l.CynedexAccountId.Value))
            .Select(l => new
            {
                AccountId = l.CynedexAccountId.Value,
                l.Sku,
                Name = dbContext.ConnectorLicenses.Where(c => c.ConnectionId == l.ConnectionId && c.Sku == l.Sku)
                    .Select(c => c.Name).FirstOrDefault()
            })
            .ToList();

        foreach (var license in licenses.Where(l => !string.IsNullOrEmpty(l.Sku)))
        {
            if (!result.TryGetValue(license.AccountId, out Dictionary<string, string> userLicenses))
            {
                result[license.AccountId] = userLicenses = new Dictionary<string, string>();
            }

            userLicenses[license.Sku] = license.Name ?? license.Sku;
        }

        return result;
    }

    public string[] GenerateUserReportHeaderData(int itemId, bool includeBaseReportStatistics = false,
        bool exchangeOnPremiseExists = true, bool exchangeOnlineExists = true, bool extraOnlineExists = true)
    {
        var columns = new List<string>();
        if (includeBaseReportStatistics)
        {
            columns.AddRange(new[] { "Top reseller", "Reseller", "Customer", "Hosting space", "Organization ID", "Organization" });
        }

        columns.AddRange(new[] { "Display name", "User principal name", "Primary e-mail", "Account type", "Location",
            "Service level", "VIP", "Disabled", "Locked", "Last logon", "Password last set", "Licenses" });
        if (exchangeOnPremiseExists)
        {
            columns.AddRange(new[] { "Mailbox usage (MB)", "Archive usage (MB)", "Litigation hold usage (MB)" });
        }

        if (exchangeOnlineExists)
        {
            columns.AddRange(new[] { "Online mailbox last logon", "Online mailbox items", "Online mailbox storage status" });
        }

        if (extraOnlineExists)
        {
            columns.AddRange(new[] { "OneDrive usage (MB)", "OneDrive quota (MB)" });
        }

        return columns.ToArray();
    }

    public Row GenerateUsersListFileHeaderRow(ref uint rowId, Graphics g, Font f, out List<double> columnInfo, int itemId,
        bool includeBaseReportStatistics = false, bool exchangeOnPremiseExists = true,
        bool exchangeOnlineExists = true, bool extraOnlineExists = true)
    {
        string[] header = GenerateUserReportHeaderData(itemId, includeBaseReportStatistics, exchangeOnPremiseExists,
            exchangeOnlineExists, extraOnlineExists);
        Row row = SingleRow(g, f, out columnInfo, rowId++, header);
        foreach (Cell cell in row.Elements<Cell>())
        {
            cell.StyleIndex = OpenXMLUtils.CELL_STYLE_BOLD_BORDER_ALL;
        }

        return row;
    }

    /// <summary>
    /// The user's values in the order of GenerateUserReportHeaderData; the licences column holds
    /// the Office 365 licences and the connector licences ("SKU: name").
    /// </summary>
    public string[] GenerateUserReportData(OrganizationUserExtra user, OrganizationUsersReportData reportData,
        Dictionary<int, string> office365LicensesForUsers,
        BaseStatistics baseReportStatistics,
        bool exchangeOnPremiseExists, bool exchangeOnlineExists, bool extraOnlineExists,
        Dictionary<int, Dictionary<string, string>> connectorLicensesForUsers = null)
    {
        var values = new List<string>();
        if (baseReportStatistics != null)
        {
            values.AddRange(new[] { baseReportStatistics.TopResellerName, baseReportStatistics.ResellerName,
                baseReportStatistics.CustomerName, baseReportStatistics.HostingSpace,
                baseReportStatistics.OrganizationID, baseReportStatistics.OrganizationName });
        }

        string upn = user.UserPrincipalName ?? string.Empty;
        OrganizationUserExtra lastLogin = reportData?.UsersWithLastLoginTimeAD?.FirstOrDefault(u => u.AccountId == user.AccountId);
        DateTime lastLogon = lastLogin != null && lastLogin.LastLoginTime > user.LastLoginTime ? lastLogin.LastLoginTime : user.LastLoginTime;

        var licenses = new List<string>();
        if (office365LicensesForUsers != null && office365LicensesForUsers.TryGetValue(user.AccountId, out string o365)
            && !string.IsNullOrEmpty(o365))
        {
            licenses.Add(o365);
        }

        if (connectorLicensesForUsers != null && connectorLicensesForUsers.TryGetValue(user.AccountId, out Dictionary<string, string> connector))
        {
            licenses.AddRange(connector.Select(c => $"{c.Key}: {c.Value}"));
        }

        values.AddRange(new[] { user.DisplayName, upn, user.PrimaryEmailAddress, user.AccountType.ToString(),
            user.LocationName, user.ServiceLevelName, YesNo(user.IsVIP), YesNo(user.Disabled), YesNo(user.Locked),
            ReportDate(lastLogon), ReportDate(user.PasswordLastSet), string.Join(", ", licenses) });

        if (exchangeOnPremiseExists)
        {
            values.AddRange(new[] { user.StorageUsage.ToString(), user.ArchiveMailStorageUsage.ToString(), user.LitigationMailStorageUsage.ToString() });
        }

        if (exchangeOnlineExists)
        {
            TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics stats = null;
            reportData?.OnlineMailboxStatistics?.TryGetValue(upn, out stats);
            values.AddRange(new[] { stats == null ? string.Empty : ReportDate(stats.LastLogonTime),
                stats?.ItemCount.ToString() ?? string.Empty, stats?.StorageLimitStatus ?? string.Empty });
        }

        if (extraOnlineExists)
        {
            TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo oneDrive = null;
            reportData?.OneDrivesInfo?.TryGetValue(upn, out oneDrive);
            values.AddRange(new[] { oneDrive?.StorageUsageCurrentMB.ToString("0.##") ?? string.Empty,
                oneDrive?.StorageQuotaMB.ToString("0.##") ?? string.Empty });
        }

        return values.ToArray();
    }

    /// <summary>
    /// The users' rows grouped by location, each group closed by its subtotal row; the column
    /// widths of headerColumnInfo grow to fit.
    /// </summary>
    public List<Row> GenerateUsersListFileRowsData(ref uint rowId, Graphics g, Font f,
        List<double> headerColumnInfo,
        OrganizationUsersReportData reportData,
        BaseStatistics baseReportStatistics, bool exchangeOnPremiseExists,
        bool exchangeOnlineExists, bool extraOnlineExists)
    {
        var rows = new List<Row>();
        OrganizationUserExtra[] users = reportData?.Users ?? Array.Empty<OrganizationUserExtra>();
        Dictionary<int, string> o365Licenses = GetOffice365LicensesForUsers(users);
        Dictionary<int, Dictionary<string, string>> connectorLicenses = GetConnectorLicensesForUsers(users);

        foreach (var location in users.GroupBy(u => u.LocationName ?? string.Empty).OrderBy(l => l.Key))
        {
            foreach (OrganizationUserExtra user in location.OrderBy(u => u.DisplayName))
            {
                string[] data = GenerateUserReportData(user, reportData, o365Licenses, baseReportStatistics,
                    exchangeOnPremiseExists, exchangeOnlineExists, extraOnlineExists, connectorLicenses);
                rows.Add(SingleRow(g, f, out List<double> rowInfo, rowId++, data));
                if (headerColumnInfo != null)
                {
                    MergeColumnInfo(headerColumnInfo, rowInfo);
                }
            }

            rows.Add(GenerateUsersListTotalRow(ref rowId, g, f, SubTotalString(location.Key, location.Count())));
        }

        return rows;
    }

    public byte[] GenerateUsersListFile(OrganizationUsersReportData reportData, BaseStatistics baseReportStatistics)
    {
        Graphics g = GetSimpleGraphics();
        Font f = GetSimpleFont();
        uint rowId = 1;
        Row header = GenerateUsersListFileHeaderRow(ref rowId, g, f, out List<double> columnInfo, 0,
            baseReportStatistics != null, true, true, reportData?.ExtraOnlinePropertiesExists ?? false);
        List<Row> rows = GenerateUsersListFileRowsData(ref rowId, g, f, columnInfo, reportData, baseReportStatistics,
            true, true, reportData?.ExtraOnlinePropertiesExists ?? false);
        return GenerateExcelReportGeneral("Users", header, rows.ToArray(), columnInfo);
    }

    private static string ReportDate(DateTime value)
    {
        return value == DateTime.MinValue ? string.Empty : value.ToString("yyyy-MM-dd HH:mm");
    }
}
