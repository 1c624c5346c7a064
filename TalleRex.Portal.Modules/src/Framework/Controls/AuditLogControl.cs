using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Tasks;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// The audit log of the selected hosting space (and item, where the request names one): the
    /// records esAuditLog/GetAuditLogRecordsPaged answers for information, warnings and errors, newest first, one row
    /// each (start, user, source, task, item, severity), paged by the grid.
    /// </summary>
    public class AuditLogControl : UserControl
    {
        // The log opens on the last 30 days.
        private const int DefaultDays = 30;

        private readonly GridView _records = new GridView
        {
            ID = "gvRecords", AutoGenerateColumns = false, AllowPaging = true, PageSize = 20, CssClass = "table table-striped",
            EmptyDataText = "No records"
        };

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            foreach (var column in new[] { "StartDate", "Username", "SourceName", "TaskName", "ItemName", "Severity" })
                _records.Columns.Add(new BoundField { DataField = column, HeaderText = column });
            _records.PageIndexChanging += (sender, args) => { _records.PageIndex = args.NewPageIndex; BindRecords(); };
            Controls.Add(_records);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Page == null || !Page.IsPostBack) BindRecords();
        }

        private void BindRecords()
        {
            var now = DateTimeOffset.UtcNow;
            var paged = ES.Services.AuditLog.GetAuditLogRecordsPaged(new AuditLogTablePagedFilter
            {
                UserId = PanelSecurity.SelectedUserId,
                PackageId = PanelSecurity.PackageId,
                ItemId = PanelRequest.ItemID,
                StartDate = now.AddDays(-DefaultDays),
                EndDate = now,
                IsInformation = true,
                IsWarning = true,
                IsError = true
            });
            _records.DataSource = (paged?.Records ?? new LogRecord[0]).Select(r => new
            {
                StartDate = r.StartDate.LocalDateTime.ToString("g"),
                r.Username,
                r.SourceName,
                r.TaskName,
                r.ItemName,
                Severity = ((AuditLogSeverity)r.SeverityId).ToString()
            }).ToList();
            _records.DataBind();
        }

        /// <summary>
        /// A task's execution log (the text the server formats: one line per record) for an HTML label: the start
        /// time under the shared "Started" text, then the lines, encoded, one per row.
        /// </summary>
        public static string FormatExecutionLog(string executionLog, DateTime startDate, Func<string, string> getSharedLocalizedString)
        {
            var lines = (executionLog ?? "").Replace("\r\n", "\n").Split('\n').Where(l => l.Length > 0)
                .Select(global::System.Web.HttpUtility.HtmlEncode);
            return "<div>" + global::System.Web.HttpUtility.HtmlEncode((getSharedLocalizedString("Started") ?? "Started") + ": " + startDate) + "</div>"
                + string.Join("", lines.Select(l => "<div>" + l + "</div>"));
        }
    }
}
