/*
 * Drives the backup report page. On first load it fills the report-type and customer filters, the
 * notification settings and the device-problem counters. Calendar events and metric drill-down
 * rows are served by static methods that read only request parameters. Filter changes post back
 * and redirect to a rebuilt URL, so the selection is carried in the query string rather than in
 * control state. Top view, meaning all customers, or the single selected user decides both the
 * data scope and the shape of every URL built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.ExchangeServer
{
    public class BackupReport : TalleRexModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected HtmlGenericControl divTitle;
        protected Image Image1;
        protected Localize locTitle;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected SkinControls.BootstrapDropDownList ddlReportType;
        protected HtmlGenericControl divCustomerFilter;
        protected SkinControls.BootstrapDropDownList ddlCustomer;
        protected LinkButton lnkLicenseError;
        protected LinkButton lnkOfflineDivices;
        protected LinkButton lnkConnectErrorDevices;
        protected LinkButton lnkLowSpaceError;
        protected Label lblNotSeenVms;
        protected LinkButton lnkNotSeenVms;

        protected SkinControls.SimpleButton btnNotifications;
        protected SkinControls.SimpleCheckBox chkReceiveReports;
        protected TextBox txtEmailAddress;
        protected SkinControls.SimpleCheckBox chkSuccess;
        protected SkinControls.SimpleCheckBox chkWarning;
        protected SkinControls.SimpleCheckBox chkError;
        protected SkinControls.SimpleButton btnSaveNotificationSettings;

        protected SkinControls.CynedexDataTable tableMetricDetails;
        protected HiddenField hdnUserId;

        protected HtmlIframe iframeScreenConnect;
        protected void Page_Load(object sender, EventArgs e)
        {
			ClientScriptManager cs = Page.ClientScript;
			cs.RegisterClientScriptInclude("moment", ResolveUrl("~/Scripts/plugin/moment/moment.min.js"));
			cs.RegisterClientScriptInclude("fullcalendar", ResolveUrl("~/Scripts/plugin/fullcalendar/jquery.fullcalendar.min.js"));
			// Reset on every request, postbacks included, so no earlier source survives into the
			// new response.
			iframeScreenConnect.Src = "";
            if (!IsPostBack)
            {
                // A missing reportType query value falls back to Overview.
                ddlReportType.SelectedValue = (Request["reportType"] ?? BackupReportViewType.Overview.ToString());

                if (IsTopView)
                {
                    // Only top view offers a customer filter. An "All" entry with an empty key
                    // comes first, then one entry per backup user. Union drops entries whose key
                    // and name both repeat.
                    ddlCustomer.DataTextField = "Name";
                    ddlCustomer.DataValueField = "Key";
                    ddlCustomer.DataSource = new[] {
                        new { Key = "", Name = GetLocalizedString("All.Text") }
                    }.Union(ES.Services.WindowsAgent.GetDeviceBackupUsers().Select(o => new { Key = o.UserId.ToString(), Name = o.UserName })).ToArray();
                }

                divCustomerFilter.Visible = IsTopView;
                divTitle.Visible = !IsTopView;


                // Notification settings always belong to the selected user, whichever view is
                // shown.
                var notificationSettings = ES.Services.WindowsAgent.GetNotificationSettings(PanelSecurity.SelectedUserId);
                chkReceiveReports.Checked = notificationSettings.Enabled;
                txtEmailAddress.Text = notificationSettings.Email;
                // Each box is checked when its bit is set in the stored flags, e.g. a stored
                // Success|Error leaves Warning unchecked.
                chkSuccess.Checked = (notificationSettings.ResultFlag & BackupReportObjectResultFlag.Success) ==
                                     BackupReportObjectResultFlag.Success;
                chkWarning.Checked = (notificationSettings.ResultFlag & BackupReportObjectResultFlag.Warning) ==
                                     BackupReportObjectResultFlag.Warning;
                chkError.Checked = (notificationSettings.ResultFlag & BackupReportObjectResultFlag.Error) ==
                                     BackupReportObjectResultFlag.Error;

                // In top view a null user id asks for counters across all users. Otherwise only
                // the selected user is counted.
                var metrics = ES.Services.WindowsAgent.GetDeviceBackupMetrics(IsTopView ? (int?)null : PanelSecurity.SelectedUserId);
                // Every counter comes from the first row of the returned table.
                lnkLicenseError.Text = metrics.Rows[0]["LicenseErrorCount"].ToString();
                lnkConnectErrorDevices.Text = metrics.Rows[0]["DbConnectionErrorCount"].ToString();
                lnkOfflineDivices.Text = metrics.Rows[0]["OfflineCount"].ToString();
                lnkLowSpaceError.Text = metrics.Rows[0]["LowSpaceCount"].ToString();

                lblNotSeenVms.Text = String.Format(GetLocalizedString("lblNotSeenVms.Text"), metrics.Rows[0]["NotSeenHours"]);
                lnkNotSeenVms.Text = metrics.Rows[0]["NotSeenVmCount"].ToString();

                // Kept in ViewState so lnkNotSeenVms_OnClick can pass the hours on a postback
                // without calling the service again.
                ViewState["NotSeenHours"] = metrics.Rows[0]["NotSeenHours"];
            }

	        // Binds the customer data source on every request. The selection below must come after
	        // this, because the item has to exist before it can be selected.
	        Page.DataBind();

            if (!IsPostBack)
            {
                // Restores the customer chosen before the redirect from the customerId query
                // value.
                ddlCustomer.SelectedValue = CustomerId;
            }
        }

        /// <summary>
        /// Top view is the page whose pid is BackupReport. Any other host page shows a single user.
        /// </summary>
        public bool IsTopView => Request["pid"] == "BackupReport";

        /// <summary>
        /// On postback the dropdown wins, otherwise the query string. Null becomes empty, which
        /// means all customers.
        /// </summary>
        public string CustomerId => (Page.IsPostBack ? ddlCustomer.SelectedValue : Request["customerId"]) ?? "";

        /// <summary>
        /// Builds the calendar event list for one report type and time window from request values
        /// alone. The isTopView, customerId, reportType, start and end values arrive as query or
        /// form parameters.
        /// </summary>
        public static object GetEvents(HttpContext context)
        {
            var request = context.Request;
            var isTopView = request["isTopView"] == Boolean.TrueString;
            // Enum.Parse throws when reportType is missing or not a member name.
            var reportType = (BackupReportViewType)Enum.Parse(typeof(BackupReportViewType), request["reportType"]);

            int? customerId = !String.IsNullOrEmpty(request["customerId"]) ? (int?)Int32.Parse(request["customerId"]) : (int?)null;

            // In top view the customerId parameter chooses the scope, and null means everyone.
            // Otherwise the selected user is used and customerId only affects the event links.
            var userId = isTopView ? customerId : PanelSecurity.SelectedUserId;

            // start and end are milliseconds after the Unix epoch in UTC, e.g. 86400000 gives one
            // day past the epoch at midnight.
            var start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(long.Parse(request["start"]));
            var end = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(long.Parse(request["end"]));
            
            // The title format is looked up under BackupReport.EventNameFormat.<reportType>, plus
            // .<NameFormatResourceKey> when present. A missing resource falls back to "{0}", i.e.
            // the bare name. Results map to colour classes: Error red, Warning yellow, Missed dark
            // grey, anything else green. The leading "~/" is removed from the link.
            return ES.Services.WindowsAgent.GetBackupReportEvents(reportType, userId, start, end).Select(o => new
            {
                title = String.Format((PortalUtils.GetSharedLocalizedString("TalleRex", "BackupReport.EventNameFormat." + reportType + (String.IsNullOrEmpty(o.NameFormatResourceKey) ? "" : "." + o.NameFormatResourceKey))) ?? "{0}", o.Name, o.PolicyValue),
                start = o.Start,
                end = o.End,
                className = new[]
                {
                    "event",
                    o.Result == BackupReportEventResultType.Error
                        ? "bg-color-red"
                        : o.Result == BackupReportEventResultType.Warning
                            ? "bg-color-yellow"
                            : o.Result == BackupReportEventResultType.Missed
                                ? "bg-color-grayDark"
                                : "bg-color-green"
                },
                allDay = o.AllDay,
                eventOrder = o.EventOrder,
                url = GetEventUrl(isTopView, customerId, reportType, o.Id).Replace("~/", "")
            });

        }

        protected void ddlReportType_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            ApplyFilter();
        }

        /// <summary>
        /// Collects the checked result boxes into one flag value and stores it with the enabled
        /// state and email for the selected user.
        /// </summary>
        protected void btnSaveNotificationSettings_Click(object sender, EventArgs e)
        {
            try
            {
                var resultFlag = 0;
                if (chkSuccess.Checked)
                    resultFlag |= (int)BackupReportObjectResultFlag.Success;
                if (chkWarning.Checked)
                    resultFlag |= (int)BackupReportObjectResultFlag.Warning;
                if (chkError.Checked)
                    resultFlag |= (int)BackupReportObjectResultFlag.Error;

                // With no result type checked nothing is saved and an error is shown.
                if (resultFlag == 0)
                {
                    messageBox.ShowErrorMessage("RESULT_IS_REQUIRED");
                    return;
                }

                ES.Services.WindowsAgent.SetNotificationSettings(PanelSecurity.SelectedUserId, new BackupReportNotificationSettings
                {
                    Enabled = chkReceiveReports.Checked,
                    Email = txtEmailAddress.Text,
                    ResultFlag = (BackupReportObjectResultFlag)resultFlag
                });

                messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        protected void ddlCustomer_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            ApplyFilter();
        }

        /// <summary>
        /// Turns the current filter selections into a fresh GET so the page reloads with them in
        /// the query string.
        /// </summary>
        private void ApplyFilter()
        {
            // Acts only on postbacks. On first load the selections were just set from the query
            // string.
            if (!Page.IsPostBack)
                return;

            var customerId = ddlCustomer.SelectedValue;
            var reportType = ddlReportType.SelectedValue;

            // Top view returns to the BackupReport page and adds customerId only when one is
            // chosen. The user view returns to the backup_report control of the selected user.
            var redirectUrl = IsTopView
                ? PortalUtils.NavigatePageURL("BackupReport", "reportType", reportType, "moduleDefId=BackupReport", !string.IsNullOrEmpty(customerId) ? "customerId=" + customerId : "")
                : PortalUtils.NavigatePageURL("SpaceExchangeServer", "UserID", PanelSecurity.SelectedUserId.ToString(), "moduleDefId=ExchangeServer", "ctl=backup_report", "reportType=" + reportType);
            Response.Redirect(redirectUrl);
        }

        /// <summary>
        /// Builds the event detail URL. customerId is added only when positive, and a null
        /// customerId compares false, so it is omitted. metric is added unless it is None. The
        /// isTopView and reportType values are written as enum and bool names, which
        /// BackupReportEvent reads back.
        /// </summary>
        private static string GetEventUrl(Boolean isTopView, int? customerId, BackupReportViewType reportType, string id, BackupReportMetric metric = BackupReportMetric.None)
        {
            return isTopView
                ? PortalUtils.NavigatePageURL("BackupReport", "Id", id, "moduleDefId=BackupReport", "ctl=backup_report_event", "isTopView=" + isTopView.ToString(), "reportType=" + reportType.ToString(),  (customerId > 0 ? "customerId=" + customerId : ""), metric != BackupReportMetric.None ? "metric=" + metric.ToString() : "")
                : PortalUtils.NavigatePageURL("SpaceExchangeServer", "Id", id, "moduleDefId=ExchangeServer", "ctl=backup_report_event", "isTopView=" + isTopView.ToString(), "UserID=" + PanelSecurity.SelectedUserId, "reportType=" + reportType.ToString(), metric != BackupReportMetric.None ? "metric=" + metric.ToString() : "");
        }

        protected void lnkConnectErrorDevices_OnClick(object sender, EventArgs e)
        {
            GoToMetric(BackupReportMetric.DbConnectionError);
        }

        protected void lnkOfflineDivices_OnClick(object sender, EventArgs e)
        {
            GoToMetric(BackupReportMetric.Offline);
        }

        protected void lnkLicenseError_OnClick(object sender, EventArgs e)
        {
            GoToMetric(BackupReportMetric.LicenseError);
        }

        protected void lnkNotSeenVms_OnClick(object sender, EventArgs e)
        {
            // Passes the hours threshold saved during first load as the extra parameter.
            GoToMetric(BackupReportMetric.NotSeenVms, ViewState["NotSeenHours"]?.ToString());
        }

        /// <summary>
        /// Opens the event page on the most recent report date for one metric, always under the
        /// Overview report type.
        /// </summary>
        private void GoToMetric(BackupReportMetric metric, string parameter = null)
        {
            var isTopView = IsTopView;
            // Int32.Parse throws if the customer value is not numeric.
            var customerId = !string.IsNullOrEmpty(CustomerId) ? (int?)Int32.Parse(CustomerId) : (int?)null;
            var reportType = BackupReportViewType.Overview;
            // Without a recorded report date the local current day is used. Only the date part is
            // kept.
            var date = (ES.Services.WindowsAgent.GetLatestDeviceBackupReportDate().GetValueOrDefault(DateTime.Now)).Date;

            // The event id is the date formatted year-month-day followed by "|". A non-empty
            // parameter is appended as an extra query value.
            Response.Redirect(GetEventUrl(isTopView, customerId, reportType, date.ToString("yyyy-MM-dd") + "|", metric) + (String.IsNullOrEmpty(parameter) ? "" : ("&parameter="+ parameter)));
        }

        /// <summary>
        /// Returns the paged device rows behind one metric counter, or null when no metric is
        /// requested.
        /// </summary>
        public static WebPortal.Models.PageDataTableModel GetMetricDetailsDataSource(HttpContext arg)
        {
            var metric = String.IsNullOrEmpty(arg.Request["metric"]) ? BackupReportMetric.None : (BackupReportMetric)Enum.Parse(typeof(BackupReportMetric), arg.Request["metric"]);

            if (metric == BackupReportMetric.None)
                return null;

            // An empty userId parameter yields null and is passed to the service as is.
            var userId = !string.IsNullOrEmpty(arg.Request["userId"]) ? (int?)int.Parse(arg.Request["userId"]) : (int?)null;

            var hasPeerToScreenConnect = DevicesHelper.HasPeerAccessToScreenConnect();
            var filter = UsersHelperStatic.RestorePageSize(WebPortal.Models.PageDataTableFilter.Bind<WebPortal.Models.SortedPageDataTableFilter>(arg));
            // Rows are kept when the query is empty or appears in the Name column ignoring case.
            // Each row yields cells for company, online state with device link, an optional
            // Connect button, heartbeat, licence expiry, connect message and low-space reasons.
            var dt = ES.Services.WindowsAgent.GetDeviceBackupMetricDetails(userId, metric)
                  .Apply(filter, o =>
                        {
                            // LowSpaceReasons is split on newlines, trimmed and stripped of blank
                            // lines, then rejoined with line breaks inside one cell.
                            var lowSpaceHelper = new DataTableHelper();
                            foreach (var infoLine in o["LowSpaceReasons"].ToString()
                                .Split('\n').Where(ln => ln != null).Select(ln => ln.Trim())
                                .Where(ln => ln.Length > 0))
                            {
                                if (!lowSpaceHelper.IsEmpty)
                                    lowSpaceHelper.AddNewLine();
                                lowSpaceHelper.AddText(infoLine);
                            }

                            return new PageDataTableRowModel
                            {
                                Cells = new List<PageDataTableCellModel>
                                {
                                    new DataTableHelper()
                                        .AddText(o["CompanyName"].ToString())
                                        .Build(),
                                    new DataTableHelper().AddIcon("fa fa-circle", (DevicesHelper.IsDeviceOnline((DateTime)o["LastHeartbeat"]) ? "green" : "red") , configuration: ttp =>
                                        ttp.WithTooltip(String.Format(DevicesHelper.IsDeviceOnline((DateTime)o["LastHeartbeat"]) ? "Online , last check-in: {0}" : "Offline, last seen: {0}", o["LastHeartbeat"]))
                                        )
                                        .AddNbsp()
                                        .AddLink(DevicesHelper.GetDeviceEditUrl(o["DeviceGuid"].ToString(), (int)o["DeviceId"], (int)o["ItemId"], "SpaceExchangeServer", (int)o["PackageId"]),
                                                config => config
                                                    .WithText(o["DeviceName"].ToString(), null))
                                        .Build(),
                                    new DataTableHelper().AddIf(hasPeerToScreenConnect && new DeviceInfoHelper(o["DeviceInfo"].ToString()).AllowScreenConnect((DateTime)o["LastHeartbeat"], null), connectDelegate => connectDelegate.AddJsLink(config => config
                                        .WithJsFunc("screenConnectJoin", o["DeviceGuid"].ToString(), o["ItemId"].ToString())
                                        .WithText("Connect", y => y.WithCssClass("btn btn-success btn-xs")))).Build(),
                                    new DataTableHelper()
                                        .AddText(o["LastHeartbeat"].ToString())
                                        .Build(),
                                    new DataTableHelper()
                                        .AddText(o["VeeamLicenseExpirationDate"].ToString())
                                        .Build(),
                                    new DataTableHelper()
                                        .AddText(o["VeeamLastConnectMessage"].ToString())
                                        .Build(),
                                    lowSpaceHelper.Build()
                                }.Where(item => item != null).ToList()
                            };
                        }
                ,
                o => String.IsNullOrEmpty(filter.Query) || o["Name"].ToString().IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0
                    );

            // Of the four detail columns only the one matching the metric is visible, e.g. Offline
            // shows LastHeartbeat and hides the rest.
            dt.ColumnConfigurations.Add(new WebPortal.Models.PageDataTableColumnConfiguration
            {
                ColumnName = "LastHeartbeat",
                Visible = metric == BackupReportMetric.Offline
            });
            dt.ColumnConfigurations.Add(new WebPortal.Models.PageDataTableColumnConfiguration
            {
                ColumnName = "VeeamLicenseExpirationDate",
                Visible = metric == BackupReportMetric.LicenseError
            });
            dt.ColumnConfigurations.Add(new WebPortal.Models.PageDataTableColumnConfiguration
            {
                ColumnName = "VeeamLastConnectMessage",
                Visible = metric == BackupReportMetric.DbConnectionError
            });
            dt.ColumnConfigurations.Add(new WebPortal.Models.PageDataTableColumnConfiguration
            {
                ColumnName = "LowSpaceReasons",
                Visible = metric == BackupReportMetric.LowSpace
            });
            return dt;
        }
    }
}
