using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.Base.HostedSolution;
using O365 = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// The mailbox space report: its rows' display values and its spreadsheet.
/// </summary>
public partial class ExchangeServerController
{
    private const double BytesPerGB = 1024d * 1024d * 1024d;

    /// <summary>
    /// Each item with its display values: sizes in GB with two decimals, the usage as a percentage
    /// of the limit (0 without a limit), the flags as Yes/No. The ticket values stay for the
    /// ticket sync to fill.
    /// </summary>
    public List<MailboxesSpaceReportItemExcelModel> ConvertMailboxesSpaceItemsToExcelFormatted(
        List<MailboxesSpaceReportItemModel> reportData)
    {
        return reportData.Select(item =>
        {
            decimal usagePercentage = item.LimitSizeInBytes > 0
                ? decimal.Round((decimal)item.UsageSizeInBytes * 100 / item.LimitSizeInBytes, 2)
                : 0;

            return new MailboxesSpaceReportItemExcelModel
            {
                ExchangeAccountId = item.ExchangeAccountId,
                OrganizationName = item.OrganizationName,
                OrgItemId = item.OrgItemId,
                DisplayName = item.DisplayName,
                PrimaryEmailAddress = item.PrimaryEmailAddress,
                IsO365Account = item.IsO365Account,
                LimitSizeInBytes = item.LimitSizeInBytes,
                UsageSizeInBytes = item.UsageSizeInBytes,
                ArchiveDatabase = item.ArchiveDatabase,
                EnableArchiving = item.EnableArchiving,
                IgnoreOversizedMailboxCondition = item.IgnoreOversizedMailboxCondition,
                ArchiveSizeInBytes = item.ArchiveSizeInBytes,
                RetentionPolicy = item.RetentionPolicy,
                AccountType = item.AccountType,
                WhenCreated = item.WhenCreated,
                MicrosoftLicense = item.MicrosoftLicense,
                AccountCreatedAt = item.AccountCreatedAt,
                IsOpenTicketExist = item.IsOpenTicketExist,
                IsO365AccountFormatted = YesNo(item.IsO365Account),
                LimitSizeInGBFormatted = FormatGB(item.LimitSizeInBytes),
                UsageSizeInGBFormatted = FormatGB(item.UsageSizeInBytes),
                UsageSizePercentage = usagePercentage,
                UsageSizePercentageFormatted = usagePercentage.ToString("0.00", CultureInfo.InvariantCulture),
                EnableArchivingFormatted = YesNo(item.EnableArchiving),
                ArchiveSizeInBytesFormatted = FormatGB(item.ArchiveSizeInBytes),
                IgnoreOversizedMailboxConditionFormatted = YesNo(item.IgnoreOversizedMailboxCondition),
                AccountCreatedAtFormatted = item.AccountCreatedAt.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)
            };
        }).ToList();
    }

    private static string YesNo(bool value)
    {
        return value ? "Yes" : "No";
    }

    private static string FormatGB(long bytes)
    {
        return (bytes / BytesPerGB).ToString("0.00", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The report's spreadsheet: one row a mailbox with its display values.
    /// </summary>
    public byte[] GenerateMailboxesSpaceReportFile(List<MailboxesSpaceReportItemExcelModel> reportData)
    {
        var g = GetSimpleGraphics();
        var f = GetSimpleFont();
        uint rowIndex = 1;

        Row headerRow = SingleRow(g, f, out List<double> columnInfo, rowIndex++,
            "Organization", "Display Name", "Email", "Office 365", "Limit Size, GB", "Usage Size, GB", "Usage Size, %",
            "Archive", "Archive Mailbox Size, GB", "Microsoft License", "Account Created", "CW Ticket",
            "CW Ticket Created", "CW Ticket Resolved", "CW Ticket Status");

        var rows = new List<Row>();
        foreach (MailboxesSpaceReportItemExcelModel item in reportData)
        {
            rows.Add(SingleRow(g, f, out List<double> rowInfo, rowIndex++,
                item.OrganizationName, item.DisplayName, item.PrimaryEmailAddress, item.IsO365AccountFormatted,
                item.LimitSizeInGBFormatted, item.UsageSizeInGBFormatted, item.UsageSizePercentageFormatted,
                item.EnableArchivingFormatted, item.ArchiveSizeInBytesFormatted, item.MicrosoftLicense,
                item.AccountCreatedAtFormatted, item.CwTicketFormatted, item.CwTicketCreatedAtFormatted,
                item.CwTicketResolvedAtFormatted, item.CwTicketStatusFormatted));
            MergeColumnInfo(columnInfo, rowInfo);
        }

        return GenerateExcelReportGeneral("Mailboxes Space", headerRow, rows.ToArray(), columnInfo);
    }

    /// <summary>
    /// The organization's mailboxes with their sizes as stored, each with its Microsoft licences'
    /// names; where Exchange Online is there, a cloud mailbox's archive state comes from it (the
    /// time that read took is given back).
    /// </summary>
    public List<MailboxesSpaceReportItemModel> GetExchangeMailboxesSpaceReport(int organizationId, bool exchangeOnlineExists,
        List<O365.O365UserLicense> licenses, out long getArchiveEnabledMailboxesTime)
    {
        getArchiveEnabledMailboxesTime = 0;
        List<MailboxesSpaceReportItemModel> items = _dataProvider.GetExchangeMailboxesSpaceReport(organizationId);

        Dictionary<int, string> licenseNames = (licenses ?? new List<O365.O365UserLicense>())
            .GroupBy(l => l.AccountId)
            .ToDictionary(g => g.Key, g => string.Join(", ", g.Select(l => l.Name).Distinct()));

        HashSet<string> archiveEnabled = null;
        if (exchangeOnlineExists && items.Any(i => i.IsO365Account))
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            archiveEnabled = new HashSet<string>(_exchangeOnlineController.Value.GetArchiveEnabledMailboxes(organizationId) ?? new List<string>(),
                global::System.StringComparer.OrdinalIgnoreCase);
            getArchiveEnabledMailboxesTime = stopwatch.ElapsedMilliseconds;
        }

        foreach (MailboxesSpaceReportItemModel item in items)
        {
            if (licenseNames.TryGetValue(item.ExchangeAccountId, out string names))
            {
                item.MicrosoftLicense = names;
            }

            if (archiveEnabled != null && item.IsO365Account)
            {
                item.EnableArchiving = archiveEnabled.Contains(item.PrimaryEmailAddress);
            }
        }

        return items;
    }

    /// <summary>
    /// Each user's Microsoft licences' names, joined, by account id; users without a licence are
    /// left out.
    /// </summary>
    public Dictionary<int, string> GetOffice365LicensesForUsers(OrganizationUserExtra[] users)
    {
        var result = new Dictionary<int, string>();
        foreach (IGrouping<int, OrganizationUserExtra> organizationUsers in (users ?? new OrganizationUserExtra[0]).GroupBy(u => u.ItemId))
        {
            var accountIds = new HashSet<int>(organizationUsers.Select(u => u.AccountId));
            foreach (IGrouping<int, O365.O365UserLicense> userLicenses in _microsoftOnlineServicesController.Value
                         .GetUserO365LicensesWithoutOffers(organizationUsers.Key)
                         .Where(l => accountIds.Contains(l.AccountId))
                         .GroupBy(l => l.AccountId))
            {
                result[userLicenses.Key] = string.Join(", ", userLicenses.Select(l => l.Name).Distinct());
            }
        }

        return result;
    }

    /// <summary>
    /// The organization's lists of the given account types (ids, comma separated), each keyed by
    /// "display name|address" with its members; a member that is a user of the organization also
    /// gets its names, VIP mark and service level. A list that fails is logged and kept with the
    /// members read so far.
    /// </summary>
    public List<KeyValuePair<string, List<DistributionListItem>>> GetDistributionListsReportData(int organizationItemId, string accountTypes)
    {
        var result = new List<KeyValuePair<string, List<DistributionListItem>>>();
        ServiceLevel[] serviceLevels = _organizationController.Value.GetSupportServiceLevels() ?? new ServiceLevel[0];

        foreach (ExchangeAccount list in SearchAccountsByTypes(organizationItemId, accountTypes, null, null, null))
        {
            _taskManager.InterruptionPoint();
            var entry = new KeyValuePair<string, List<DistributionListItem>>(
                (list.DisplayName ?? string.Empty).Trim() + "|" + list.PrimaryEmailAddress, new List<DistributionListItem>());
            try
            {
                ExchangeDistributionList settings = GetDistributionListGeneralSettings(organizationItemId, list.AccountId);
                foreach (ExchangeAccount member in settings?.MembersAccounts ?? new ExchangeAccount[0])
                {
                    var item = new DistributionListItem
                    {
                        RecipientType = member.AccountType.ToString(),
                        DisplayName = member.DisplayName,
                        AccountName = member.AccountName,
                        PrimaryEmailAddress = member.PrimaryEmailAddress
                    };

                    ExchangeAccount stored = member.AccountId > 0
                        ? GetAccount(organizationItemId, member.AccountId)
                        : GetAccountByAccountNameInOrg(organizationItemId, member.AccountName);
                    OrganizationUser user = stored == null ? null : _organizationController.Value.GetUserGeneralSettings(organizationItemId, stored.AccountId);
                    if (user != null)
                    {
                        item.FirstName = user.FirstName;
                        item.LastName = user.LastName;
                        item.IsVip = stored.IsVIP;
                        item.ServiceLevel = Array.Find(serviceLevels, l => l.LevelId == user.LevelId)?.LevelName;
                    }

                    entry.Value.Add(item);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "distributionList.Name='" + list.AccountName + "'");
            }

            result.Add(entry);
        }

        return result;
    }

    /// <summary>
    /// The distribution list report's workbook (the layout the distribution list report manager
    /// gives it).
    /// </summary>
    public byte[] GenerateDistributionListReport(int itemId, string accountTypes)
    {
        var generator = new ExcelReportGenerator(_distributionListsExcelReportManager.Value.GenerateReport(
            GetDistributionListsReportData(itemId, accountTypes)));
        return generator.Generate().ToArray();
    }

    /// <summary>
    /// Writes the report's workbook into the space's files as directory\file.
    /// </summary>
    public void GenerateDistributionListReport(int itemId, string accountTypes, int packageID, string directory, string file)
    {
        byte[] report = GenerateDistributionListReport(itemId, accountTypes);
        string path = Path.Combine(directory ?? string.Empty, file);
        _filesController.Value.UpdateFileBinaryContent(packageID, path, report);
    }
}
