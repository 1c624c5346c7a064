/*
 * Emails a one-sheet Excel summary of device health score bands for every organization of the
 * task's package. It reads the recipients from the task parameters and requires them to be
 * non-blank. It then resolves the package owner and loads the package's organizations recursively.
 * One database query counts each organization's current devices per band and averages their
 * scores. The results are named, sorted and turned into a workbook by BuildExcel, with Pct
 * formatting the band shares, and the workbook is mailed with the owner's DEX_SCORE_REPORT
 * template. Any error other than cancellation is logged and ends the run without mail.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

/// <summary>
/// Report export with customer names and per-org Device Health Score distribution.
/// </summary>
public class DexScoreReportTask : SchedulerTask
{
    private readonly ITaskManager _taskManager;
    private readonly IDbContextFactory _dbContextFactory;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<IUserController> _userController;

    public DexScoreReportTask(
        ITaskManager taskManager,
        IDbContextFactory dbContextFactory,
        Defer<IOrganizationController> organizationController,
        Defer<IPackageController> packageController,
        Defer<IMailHelper> mailHelper,
        Defer<IUserController> userController)
    {
        _taskManager = taskManager;
        _dbContextFactory = dbContextFactory;
        _organizationController = organizationController;
        _packageController = packageController;
        _mailHelper = mailHelper;
        _userController = userController;
    }

    public override async Task DoWorkAsync()
    {
        _taskManager.Write("DEX score report: start");

        try
        {
            BackgroundTask topTask = _taskManager.TopTask;
            // The recipients come from the Recipients parameter. A blank value throws here, and
            // the outer catch logs it, so nothing is queried or sent.
            string email = topTask.GetParamValue(ScheduleTaskParamters.DexScoreReportTask.Recipients).ToString();

            if (string.IsNullOrWhiteSpace(email))
            {
                throw new Exception("Report email is not set in the scheduled task parameters.");
            }

            UserInfo user = _packageController.Value.GetPackageOwner(topTask.PackageId);
            _taskManager.WriteParameter("user", user.Username);

            // The organizations are fetched recursively for the package. Their ids filter the
            // device query and their names label the rows.
            var organizations = _organizationController.Value
                .GetOrganizations(topTask.PackageId, true);

            var orgItemIds = organizations
                .Select(o => o.Id)
                .ToArray();

            // Maps each organization id to its display name, storing null names as empty strings.
            // A repeated id would make ToDictionary throw.
            var orgById = organizations
                .ToDictionary(o => o.Id, o => o.Name ?? string.Empty);

            // Rows are aggregated per org in SQL (GroupBy + Count) so the DB returns one row per org.
            using EnterpriseServerContext db = _dbContextFactory.Create();
            // Only devices without a RemovedDate are counted, and an organization with no such
            // devices gets no row at all rather than a row of zeros. Healthy means a score of 90
            // and up, and Caution means 70 to 89. Below 70 the split depends on the three
            // sub-scores. For example, a device scored 65 with DeviceExperienceScore 10 is
            // Degraded, while one scored 65 with all three sub-scores at 0 or below is Critical.
            // Devices without a score count only in Total.
            var rows = await db.Devices.AsNoTracking()
                .Where(d => orgItemIds.Contains(d.OrganizationId)
                         && d.RemovedDate == null)
                .GroupBy(d => d.OrganizationId)
                .Select(g => new
                {
                    OrgItemId = g.Key,
                    Total = g.Count(),
                    WithScore = g.Count(d => d.DeviceHealthScore != null),
                    Healthy = g.Count(d => d.DeviceHealthScore != null && d.DeviceHealthScore >= 90),
                    Caution = g.Count(d => d.DeviceHealthScore != null
                        && d.DeviceHealthScore >= 70 && d.DeviceHealthScore <= 89),
                    Degraded = g.Count(d => d.DeviceHealthScore != null
                        && d.DeviceHealthScore < 70
                        && (d.DeviceExperienceScore > 0 || d.AppExperienceScore > 0 || d.ConnectionExperienceScore > 0)),
                    Critical = g.Count(d => d.DeviceHealthScore != null && d.DeviceHealthScore < 70
                        && d.DeviceExperienceScore <= 0 && d.AppExperienceScore <= 0 && d.ConnectionExperienceScore <= 0),
                    AvgScore = g.Where(d => d.DeviceHealthScore != null)
                                 .Average(d => (double?)d.DeviceHealthScore)
                })
                .ToListAsync();

            // An id missing from the name lookup falls back to the id written in invariant
            // culture. Rows are sorted by name ignoring case, so the sheet order does not follow
            // the query order.
            var orgRows = rows.Select(r => new OrgDexRow
            {
                OrgName = orgById.TryGetValue(r.OrgItemId, out var name) ? name : r.OrgItemId.ToString(CultureInfo.InvariantCulture),
                Total = r.Total,
                WithScore = r.WithScore,
                Healthy = r.Healthy,
                Caution = r.Caution,
                Degraded = r.Degraded,
                Critical = r.Critical,
                AvgScore = r.AvgScore
            })
            .OrderBy(r => r.OrgName, StringComparer.OrdinalIgnoreCase)
            .ToArray();

            // An empty result only raises a warning. The workbook is still built with headers and
            // no data rows and is still mailed.
            if (orgRows.Length == 0)
            {
                _taskManager.WriteWarning("DEX score report: no org device data, sending empty report");
            }

            byte[] data = BuildExcel(orgRows);
            // The attachment name uses the UTC date in yyyy-MM-dd form.
            var attachments = new List<Attachment>
            {
                new Attachment(new MemoryStream(data), $"DEX_Score_{DateTime.UtcNow.Date:yyyy-MM-dd}.xlsx")
            };

            // This asks for the DEX_SCORE_REPORT template. If it is missing, the exception is
            // logged by the outer catch and no mail goes out.
            MailTemplateItem message = _userController.Value.GetMailTemplate(user.UserId, MailTemplates.DEX_SCORE_REPORT);
            if (message == null)
            {
                throw new ObjectNotFoundException($"Mail template for user (id={user.UserId}) was not found.");
            }

            bool htmlMail = user.HtmlMail;
            int result = _mailHelper.Value.SendMessage(
                message.From ?? string.Empty,
                email,
                message.CC ?? string.Empty,
                message.Subject,
                htmlMail ? message.HtmlBody : message.TextBody,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                message.Priority,
                htmlMail,
                attachments.ToArray(),
                message.AipLabelId);

            // The helper returns 0 on success. Only a nonzero code is logged, and a successful
            // send writes nothing to the log.
            if (result != 0)
            {
                _taskManager.WriteError("DEX score report: send error ",
                    new string[] { "error code", result.ToString(CultureInfo.InvariantCulture) });
            }
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        _taskManager.Write("DEX score report: end");
    }

    /// <summary>
    /// Formats value as a share of total with one decimal. For example, 1 of 3 gives 33.333, which
    /// is rounded to 33.3 and written as "33.3%". A total of 0 returns "0%", so the division is
    /// never attempted. Total includes devices without a score, so the four band percentages of an
    /// organization can add up to less than 100%.
    /// </summary>
    private static string Pct(int value, int total)
    {
        if (total == 0)
        {
            return "0%";
        }

        var p = value * 100d / total;
        return Math.Round(p, 1).ToString("N1", CultureInfo.InvariantCulture) + "%";
    }

    /// <summary>
    /// Builds a single-sheet workbook whose columns are filled in step: each row adds exactly one
    /// cell to every column, so the cells at the same index form one row. Adding or skipping a cell
    /// in one column would shift it against the others. The order of columns on the sheet follows
    /// the Columns array, not the order in which they are declared.
    /// </summary>
    private static byte[] BuildExcel(IList<OrgDexRow> rows)
    {
        var colOrg = new ExcelSheetColumn { Name = "Customer", Width = 40 };
        var colTotal = new ExcelSheetColumn { Name = "Total Devices", Width = 14 };
        var colWithScore = new ExcelSheetColumn { Name = "With Score", Width = 12 };
        var colHealthy = new ExcelSheetColumn { Name = "Healthy", Width = 10 };
        var colHealthyPct = new ExcelSheetColumn { Name = "Healthy%", Width = 10 };
        var colCaution = new ExcelSheetColumn { Name = "Caution", Width = 10 };
        var colCautionPct = new ExcelSheetColumn { Name = "Caution%", Width = 10 };
        var colDegraded = new ExcelSheetColumn { Name = "Degraded", Width = 10 };
        var colDegradedPct = new ExcelSheetColumn { Name = "Degraded%", Width = 10 };
        var colCritical = new ExcelSheetColumn { Name = "Critical", Width = 10 };
        var colCriticalPct = new ExcelSheetColumn { Name = "Critical%", Width = 10 };
        var colAvg = new ExcelSheetColumn { Name = "Avg Score", Width = 12 };

        foreach (var order in rows)
        {
            colOrg.AddCell(order.OrgName);
            colTotal.AddCell(order.Total.ToString(CultureInfo.InvariantCulture));
            colWithScore.AddCell(order.WithScore.ToString(CultureInfo.InvariantCulture));
            colHealthy.AddCell(order.Healthy.ToString(CultureInfo.InvariantCulture));
            colHealthyPct.AddCell(Pct(order.Healthy, order.Total));
            colCaution.AddCell(order.Caution.ToString(CultureInfo.InvariantCulture));
            colCautionPct.AddCell(Pct(order.Caution, order.Total));
            colDegraded.AddCell(order.Degraded.ToString(CultureInfo.InvariantCulture));
            colDegradedPct.AddCell(Pct(order.Degraded, order.Total));
            colCritical.AddCell(order.Critical.ToString(CultureInfo.InvariantCulture));
            colCriticalPct.AddCell(Pct(order.Critical, order.Total));
            // An organization where no device has a score has a null average and gets an empty
            // cell rather than 0.
            colAvg.AddCell(order.AvgScore.HasValue
                ? order.AvgScore.Value.ToString("N1", CultureInfo.InvariantCulture)
                : string.Empty);
        }

        var sheet = new ExcelSheetReportData
        {
            Name = "Device Health Score",
            Columns = new[]
            {
                colOrg, colTotal, colWithScore,
                colHealthy, colHealthyPct, colCaution, colCautionPct, colDegraded, colDegradedPct, colCritical, colCriticalPct,
                colAvg
            }
        };

        var gen = new ExcelReportGenerator(new[] { sheet });
        // The generator's output is copied to a byte array, which DoWorkAsync wraps in a new
        // MemoryStream for the attachment.
        return gen.Generate().ToArray();
    }

    /// <summary>
    /// One customer row of the sheet, holding the per-band counts from the query plus the resolved
    /// organization name.
    /// </summary>
    private sealed class OrgDexRow
    {
        public string OrgName { get; set; } = string.Empty;
        public int Total { get; set; }
        public int WithScore { get; set; }
        public int Healthy { get; set; }
        public int Caution { get; set; }
        public int Degraded { get; set; }
        public int Critical { get; set; }
        public double? AvgScore { get; set; }
    }
}
