/*
 * Serves a backup report page control: it lists backup objects for one date and feeds several
 * detail tables (copies, history, brief history, restore points). The nested RequestData reads the
 * query string lazily. It splits the pipe-separated Id into a date and a result or category value.
 * Both the instance Bind path and the static GetObjectsDataSource build a RequestData from
 * whatever request they run in. Changing any filter posts back, builds a new Id and redirects, so
 * the page reloads with the new query string. The static data sources each parse their own
 * pipe-separated Id, produced by the row links built in GetObjectsDataSource, and the edit popup
 * writes back through btnUpdateHistoryRecord_OnClick.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.ExchangeServer.UserControls.Base;
using TalleRex.Portal.SkinControls;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public class BackupReportEvent_VM : TalleRexModuleBase
    {
        #region RequestData

        /// <summary>
        /// Typed view over one HttpRequest's query values. Only the split Id is cached; every other
        /// property reads and parses the request again on each access. The Id has the form
        /// date|value|..., where the second segment is a Result for Backup reports and a Category
        /// for ReplicaJob reports. Any segments after the second are carried through GetId
        /// unchanged.
        /// </summary>
        public class RequestData
        {
            private readonly HttpRequest _request;
            /// <summary>
            /// Filled on first use of SplittedId and reused for the life of this instance.
            /// </summary>
            private string[] _splittedId;

            public RequestData(HttpRequest request)
            {
                _request = request;
            }

            private string[] SplittedId
            {
                // Id is required: when the request has no Id, the first access fails because Split
                // is called on null.
                get { return _splittedId ?? (_splittedId = _request["Id"].Split('|')); }
            }

            public DateTime Date
            {
                // DateTime.Parse uses the current culture. GetId writes this segment as
                // yyyy-MM-dd, which parses under common cultures.
                get { return DateTime.Parse(SplittedId[0]); }
            }

            public int? Result
            {
                get
                {
                    // The same second segment means different things by report type. With Id
                    // "<date>|3", a Backup report gets Result 3 and Category null, while a
                    // ReplicaJob report gets Category 3 and Result null. An empty segment, as in
                    // "<date>|", gives null, which stands for the "All" choice.
                    if (ReportType == BackupReportViewType.Backup && !string.IsNullOrEmpty(SplittedId[1]))
                        return int.Parse(SplittedId[1]);
                    return null;
                }
            }

            public int? Category
            {
                get
                {
                    if (ReportType == BackupReportViewType.ReplicaJob && !string.IsNullOrEmpty(SplittedId[1]))
                        return int.Parse(SplittedId[1]);
                    return null;
                }
            }

            public bool IsTopView
            {
                // The comparison is ordinal and case-sensitive, so only "True" turns top view on;
                // "true" or a missing value gives false.
                get { return _request["isTopView"] == bool.TrueString; }
            }

            public string Parameter
            {
                get { return _request["parameter"]; }
            }

            public BackupReportMetric Metric
            {
                get
                {
                    // A missing or empty metric maps to None. Enum.Parse is case-sensitive, also
                    // accepts numeric strings, and throws on an unknown name.
                    return !string.IsNullOrEmpty(_request["metric"])
                        ? (BackupReportMetric)Enum.Parse(typeof(BackupReportMetric), _request["metric"])
                        : BackupReportMetric.None;
                }
            }

            public int? CustomerId
            {
                get
                {
                    // Empty or missing gives null; a non-numeric value makes int.Parse throw.
                    if (!string.IsNullOrEmpty(_request["customerId"])) return int.Parse(_request["customerId"]);
                    return null;
                }
            }

            public BackupReportViewType ReportType
            {
                // reportType is required; Enum.Parse throws when it is missing or unknown.
                get { return (BackupReportViewType)Enum.Parse(typeof(BackupReportViewType), _request["reportType"]); }
            }

            public int? UserId
            {
                // In top view the user comes from the customerId query value, and is null when
                // none is given. Otherwise it is the panel's selected user.
                get { return IsTopView ? CustomerId : PanelSecurity.SelectedUserId; }
            }

            public string GetId(DateTime date, string id)
            {
                // Builds a new Id with a new date and second segment, keeping the rest. Example:
                // current Id "<d>|2|x|y" and GetId(date, "5") give "<yyyy-MM-dd>|5|x|y".
                return string.Join("|", new[] { date.ToString("yyyy-MM-dd"), id }.Concat(SplittedId.Skip(2)));
            }

            public bool IdEquals(DateTime date, string id)
            {
                // Compares only the calendar day and the raw second segment as a string. The "All"
                // choice, with its empty value, therefore matches an Id whose second segment is
                // empty.
                return Date.Date == date.Date && SplittedId[1] == id;
            }
        }

        #endregion

        /// <summary>
        /// Created once per control instance, so all uses within one request share the cached split
        /// Id.
        /// </summary>
        private RequestData _data;
        protected TextBox txtDate;
        protected Label lblResult;
        protected BootstrapDropDownList ddlResult;
        protected HtmlGenericControl divCustomer;
        protected Label lblCustomer;
        protected BootstrapDropDownList ddlCustomer;
        protected HtmlGenericControl divLicenseError;
        protected Label lblLicenseError;
        protected SimpleCheckBox chkLicenseError;
        protected HtmlGenericControl divOffline;
        protected Label lblOffline;
        protected SimpleCheckBox SimpleCheckBox1;
        protected HtmlGenericControl divConnectError;
        protected Label lblConnectError;
        protected SimpleCheckBox SimpleCheckBox2;
        protected HtmlGenericControl divNotSeen;
        protected Label lblNotSeen;
        protected SimpleCheckBox chkNotSeen;
        protected CynedexDataTable tableObjects;
        protected CynedexDataTable tableObjectCopies;
        protected CynedexDataTable tableObjectHistory;
        protected CynedexDataTable dtObjectBriefHistory;
        protected HiddenField hdnCurrentId;
        protected BootstrapDropDownList ddlReason;
        protected HtmlGenericControl lblNotes;
        protected TextBox txtNotes;
        protected HtmlGenericControl lblStatus;
        protected BootstrapDropDownList ddlStatus;
        protected HtmlGenericControl lblIsArchived;
        protected SimpleCheckBox chkIsArchived;
        protected HtmlGenericControl rowVeeamMaxLastSeenDaysCount;
        protected Localize locMaxLastSeenDaysCount;
        protected TextBox txtVeeamMaxLastSeenDaysCount;
        protected RegularExpressionValidator valRegexMaxLastSeenDaysCount;
        protected HtmlGenericControl rowVeeamMinRestorePointsCount;
        protected Localize locMinRestorePointsCount;
        protected TextBox txtVeeamMinRestorePointsCount;
        protected RegularExpressionValidator valRegexMinRestorePointsCount;
        protected HtmlGenericControl rowVeeamMinCopiesCount;
        protected Localize locMinCopiesCount;
        protected TextBox txtVeeamMinCopiesCount;
        protected RegularExpressionValidator valRegexMinCopiesCount;
        protected SimpleButton btnUpdateHistoryRecord;
        protected CynedexDataTable tableRestorePoints;
        protected Localize Localize1;
        protected HtmlIframe iframeScreenConnect;

        /// <summary>
        /// Runs on every load, postbacks included, so the frame source is reset each time before
        /// rendering.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
 iframeScreenConnect.Src = "";
        }

        /// <summary>
        /// Lazily wraps the current Request; see RequestData for which values are cached.
        /// </summary>
        protected RequestData Data
        {
            get { return _data ?? (_data = new RequestData(Request)); }
        }

        /// <summary>
        /// Fills the filter controls and toggles the metric-specific panels. ddlResult is reused:
        /// it holds result options for Backup reports and category options for ReplicaJob reports.
        /// Bind is not called from Page_Load here, so the host must call it.
        /// </summary>
        public void Bind()
        {
            txtDate.Text = Data.Date.ToShortDateString();

            if (Data.ReportType == BackupReportViewType.Backup)
            {
                // Each enum value's numeric code becomes the option value and also picks the
                // localized text key "Result.<n>". The numbers therefore round-trip through the
                // Id's second segment.
                var backupResults = Enum.GetValues(typeof(BackupReportObjectResult)).Cast<int>().Select(
                    o => new { Key = GetLocalizedString("Result." + o), Value = o.ToString() }).ToList();
                // The leading "All" option has an empty value, which RequestData reads back as a
                // null Result or Category.
                backupResults.Insert(0, new { Key = GetLocalizedString("All.Text"), Value = "" });
                ddlResult.DataSource = backupResults;
                ddlResult.DataBind();
                ddlResult.SelectedValue = Data.Result.HasValue ? Data.Result.ToString() : null;
            }

            if (Data.ReportType == BackupReportViewType.ReplicaJob)
            {
                // The policy for the selected date fills the placeholders of each category name.
                // {0} takes MaxLastSeenDaysCount, {1} MinRestorePointsCount and {2}
                // MinValidCopyCount. The category with value 0 is left out of the list.
                var policy = ES.Services.WindowsAgent.GetBackupReportPolicyByDate(Data.UserId, Data.Date);
                var categories = Enum.GetValues(typeof(BackupReportObjectCategory)).Cast<int>().Where(o => o != 0).Select(
                    o => new { Key = string.Format(PortalUtils.GetSharedLocalizedString("TalleRex", "BackupReport.CategoryNameFormat." + o), policy.MaxLastSeenDaysCount, policy.MinRestorePointsCount, policy.MinValidCopyCount), Value = o.ToString() }).ToList();
                categories.Insert(0, new { Key = GetLocalizedString("All.Text"), Value = "" });
                ddlResult.DataSource = categories;
                ddlResult.DataBind();
                ddlResult.SelectedValue = Data.Category.HasValue ? Data.Category.ToString() : null;
            }

            if (Data.IsTopView)
            {
                ddlCustomer.DataTextField = "Name";
                ddlCustomer.DataValueField = "Key";
                // Union keeps the "All" entry first and drops user entries whose Key and Name are
                // both equal, because anonymous types compare by value.
                ddlCustomer.DataSource =
                              (new[] { new { Key = "", Name = GetLocalizedString("All.Text") } }).Union(
                                  ES.Services.WindowsAgent.GetDeviceBackupUsers().Select(
                                      o => new { Key = o.UserId.ToString(), Name = o.UserName })).ToArray();
                ddlCustomer.DataBind();
                // An empty value selects the "All" entry when no customer is given.
                ddlCustomer.SelectedValue = Data.CustomerId.HasValue ? Data.CustomerId.ToString() : "";
            }

            divCustomer.Visible = Data.IsTopView;

            // The ConnectError column is shown only for the ConnectErrors metric. This matches
            // GetObjectsDataSource, which adds that cell only for the same metric, so the column
            // and cell counts line up. First throws if the template has no such column.
            tableObjects.Template.Columns.First(o => o.PropertyName == "ConnectError").Visible = Data.Metric == BackupReportMetric.ConnectErrors;
            divLicenseError.Visible = Data.Metric == BackupReportMetric.LicenseErrors;
            divConnectError.Visible = Data.Metric == BackupReportMetric.ConnectErrors;
            divOffline.Visible = Data.Metric == BackupReportMetric.Offline;
            divNotSeen.Visible = Data.Metric == BackupReportMetric.NotSeen;
            // The NotSeen label takes the raw parameter query value as its format argument.
            if (Data.Metric == BackupReportMetric.NotSeen)
            {
                lblNotSeen.Text = string.Format(GetLocalizedString("lblNotSeen.Text"), Data.Parameter);
            }
            tableObjects.DataBind();
        }

        public string ObjectsDataSourceUrl
        {
            get
            {
                // Passes the page's own Id, reportType, isTopView, customerId and metric through
                // to the handler, so the static method's RequestData sees the same filters. UserID
                // is added from the panel's selected user, and metric is written as its enum name.
                return string.Format("DataTableHandler.ashx?callMethod=BackupReport.Events.VM.GetObjectsDataSource&Id={0}&reportType={1}&isTopView={2}&{3}={4}&customerId={5}&metric={6}",
                                     Request["Id"], Request["reportType"], Request["isTopView"], "UserID", PanelSecurity.SelectedUserId, Request["customerId"], Data.Metric);
            }
        }

        /// <summary>
        /// Static, so it has no control instance. It builds RequestData from the handler's request,
        /// which carries the query values set by ObjectsDataSourceUrl.
        /// </summary>
        public static PageDataTableModel GetObjectsDataSource(HttpContext arg)
        {
            // Evaluated once per call and reused for every row's Connect button check.
            var hasPeerToScreenConnect = DevicesHelper.HasPeerAccessToScreenConnect();
            var filter = arg.Bind<SortedPageDataTableFilter>().RestorePageSize();
            var data = new RequestData(arg.Request);

            // Apply receives the paging filter, a row projection and a search predicate that
            // matches ObjectName case-insensitively. The ConnectError cell is null unless that
            // metric is active, and the Where removes it. The three showCopies links pass
            // "DeviceId|Id|k", with k 0, 1 or 2 for the success, warning and error counts;
            // GetObjectCopiesDataSource splits that into device, job and result. The history,
            // brief history and edit links pass "DeviceId|ObjectId|Date", with the date written by
            // ToString and parsed back with DateTime.Parse.
            var model = ES.Services.WindowsAgent.GetBackupReportObjectsByDate(data.UserId, data.Date, data.Result, data.Category, data.Metric)
                .Apply(filter, o => new PageDataTableRowModel
                {
                    Cells = (new List<PageDataTableCellModel>
                        {
                            new DataTableHelper()
                                .AddText(o["UserName"].ToString())
                                .AddIcon("fa fa-circle", DevicesHelper.IsDeviceOnline((DateTime) o["LastHeartbeat"]) ? "green" : "red", config =>
                                    config.WithTooltip(string.Format(DevicesHelper.IsDeviceOnline((DateTime) o["LastHeartbeat"])
                                        ? "Online , last check-in: {0}" :  "Offline, last seen: {0}", o["LastHeartbeat"])))
                                .AddNbsp()
                                .AddLink(DevicesHelper.GetDeviceEditUrl(o["DeviceGuid"].ToString(), (int) o["DeviceId"],  (int)o["ItemId"], "SpaceExchangeServer", (int) o["PackageId"]), config => config.WithText(o["DeviceName"].ToString()))
                                .AddIf(hasPeerToScreenConnect && new DeviceInfoHelper(o["DeviceInfo"].ToString()).AllowScreenConnect((DateTime) o["LastHeartbeat"]),
                                    connect => connect.AddJsLink(config => config.WithJsFunc("screenConnectJoin", o["DeviceGuid"].ToString(), o["ItemId"].ToString())
                                        .WithText("Connect", y => y.WithCssClass("btn btn-success btn-xs"))))
                                .Build(),
                            data.Metric == BackupReportMetric.ConnectErrors ? new DataTableHelper().AddText(o["ConnectError"].ToString()).Build() : null,
                            new DataTableHelper().AddText(o["ObjectName"].ToString()).Build(),
                            new DataTableHelper().AddText(o["LastSeenDate"].ToString()).Build(),
                            new DataTableHelper()
                                .AddJsLink(link => link
                                    .WithJsFunc("showCopies", string.Format("{0}|{1}|0", o["DeviceId"], o["Id"]))
                                    .WithText(o["SuccessCopiesCountStr"].ToString()))
                                .Build(),
                            new DataTableHelper()
                                .AddJsLink(link => link
                                    .WithJsFunc("showCopies", string.Format("{0}|{1}|1", o["DeviceId"], o["Id"]))
                                    .WithText(o["WarningCopiesCount"].ToString()))
                                .Build(),
                            new DataTableHelper()
                                .AddJsLink(link => link
                                    .WithJsFunc("showCopies", string.Format("{0}|{1}|2", o["DeviceId"], o["Id"]))
                                    .WithText(o["ErrorCopiesCount"].ToString()))
                                .Build(),
                            new DataTableHelper().AddText(o["LastBackupDate"].ToString()).Build(),
                            new DataTableHelper().AddText(o["NumberOfDaysSinceLastSeen"].ToString()).Build(),
                            new DataTableHelper().AddText(o["ResultStr"].ToString(), o1 => o1.WithTooltip(o["ResultReason"].ToString())).Build(),
                            new DataTableHelper().AddText(o["ReasonStr"].ToString()).Build(),
                            new DataTableHelper().AddText(o["Notes"].ToString()).Build(),
                            new DataTableHelper().AddText(o["StatusStr"].ToString()).Build(),
                            new DataTableHelper().AddJsLink(link => link
                                .WithJsFunc("showHistory", string.Format("{0}|{1}|{2}", o["DeviceId"], o["ObjectId"], data.Date))
                                .WithText(PortalUtils.GetSharedLocalizedString("TalleRex", "BackupReport.History.Text"))).AddNbsp().AddNbsp()
                                .AddJsLink(link => link
                                .WithJsFunc("showBriefHistory", string.Format("{0}|{1}|{2}", o["DeviceId"], o["ObjectId"], data.Date))
                                .WithText(PortalUtils.GetSharedLocalizedString("TalleRex", "BackupReport.BriefHistory.Text").Replace(" ", "&nbsp;"))).AddNbsp().AddNbsp()
                                .AddJsLink(link => link
                                .WithJsFunc("showEditPopup", string.Format("{0}|{1}|{2}", o["DeviceId"], o["ObjectId"], data.Date))
                                .WithText(PortalUtils.GetSharedLocalizedString("TalleRex", "BackupReport.Edit.Text"))).Build()
                        }).Where(item => item != null).ToList()
                }, o => string.IsNullOrEmpty(filter.Query) || o["ObjectName"].ToString().IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0);

            // Unlike ConnectError, the UserName and LastSeenDate cells are always emitted. Their
            // visibility is controlled only through these column configurations.
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration { ColumnName = "UserName", Visible = data.IsTopView });
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration { ColumnName = "LastSeenDate", Visible = data.Metric == BackupReportMetric.NotSeen });
            return model;
        }

        /// <summary>
        /// Reads "DeviceId|JobId|Result" from the showCopies links. An empty Id falls back to -1,
        /// -1 and 0.
        /// </summary>
        public static PageDataTableModel GetObjectCopiesDataSource(HttpContext arg)
        {
            var filter = arg.Bind<SortedPageDataTableFilter>().RestorePageSize();
            var id = arg.Request["Id"];
            var deviceId = string.IsNullOrEmpty(id) ? -1 : int.Parse(id.Split('|')[0]);
            var jobId = string.IsNullOrEmpty(id) ? -1 : int.Parse(id.Split('|')[1]);
            var result = string.IsNullOrEmpty(id) ? 0 : int.Parse(id.Split('|')[2]);
            var copies = ES.Services.WindowsAgent.GetBackupReportObjectCopies(deviceId, jobId, result);
            // Two display columns are added to the returned table before projection, because the
            // row builder reads them as ready-made strings. Example: ValidRestorePointsCount 3 and
            // MinRestorePointsCount 5 fill placeholders {0} and {1} of the policy value format.
            copies.Columns.Add("ResultStr");
            copies.Columns.Add("ValidRestorePointsCountStr");
            foreach (DataRow copy in copies.Rows)
            {
                copy["ResultStr"] = PortalUtils.GetSharedLocalizedString("TalleRex", "BackupReport.Result." + copy["Result"]);
                copy["ValidRestorePointsCountStr"] = string.Format(PortalUtils.GetSharedLocalizedString("TalleRex", "BackupReport.PolicyValueFormat"), copy["ValidRestorePointsCount"], copy["MinRestorePointsCount"]);
            }
            // The expand icon and the count link both call showRestorePoints with "DeviceId|Id".
            // GetRestorePointsDataSource splits that into the device and backup ids.
            return copies.Apply(filter, o => new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>
                {
                    new DataTableHelper().AddImage(PortalUtils.GetThemedImage("shevron_expand.gif"), config => config.WithAlt("").OnClick(string.Format("showRestorePoints('{0}|{1}')", o["DeviceId"], o["Id"])).WithCssClass("expand-icon")).Build(),
                    new DataTableHelper().AddText(o["JobName"].ToString()).Build(),
                    new DataTableHelper().AddInput(string.Empty, string.Empty, x => x.WithInputType("checkbox").IsChecked((bool)o["JobIsRunning"]).Readonly(true)).Build(),
                    new DataTableHelper().AddInput(string.Empty, string.Empty, x => x.WithInputType("checkbox").IsChecked((bool)o["JobEnabled"]).Readonly(true)).Build(),
                    new DataTableHelper().AddText(o["LastBackupDate"].ToString()).Build(),
                    new DataTableHelper().AddJsLink(link => link
                        .WithJsFunc("showRestorePoints", string.Format("{0}|{1}", o["DeviceId"], o["Id"]))
                        .WithText(o["ValidRestorePointsCountStr"].ToString())).Build(),
                    new DataTableHelper().AddInput(string.Empty, string.Empty, x => x.WithInputType("checkbox").IsChecked((bool)o["FullBackupIsOk"]).Readonly(true)).Build(),
                    new DataTableHelper().AddInput(string.Empty, string.Empty, x => x.WithInputType("checkbox").IsChecked((bool)o["LastBackupIsOk"]).Readonly(true)).Build(),
                    new DataTableHelper().AddInput(string.Empty, string.Empty, x => x.WithInputType("checkbox").IsChecked((bool)o["LastBackupDateIsOk"]).Readonly(true)).Build(),
                    new DataTableHelper().AddInput(string.Empty, string.Empty, x => x.WithInputType("checkbox").IsChecked((bool)o["RestorePointsCountIsOk"]).Readonly(true)).Build(),
                    new DataTableHelper().AddText(o["ResultStr"].ToString()).Build(),
                    new DataTableHelper().AddText(o["LastJobSessionReason"].ToString()).Build()
                }
            }, o => string.IsNullOrEmpty(filter.Query) || o["JobName"].ToString().IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Reads "DeviceId|ObjectId|Date" from the showHistory link. An empty Id falls back to -1,
        /// Guid.Empty and the current time. The search matches ObjectName, which is not one of the
        /// displayed cells.
        /// </summary>
        public static PageDataTableModel GetObjectHistoryDataSource(HttpContext arg)
        {
            var filter = arg.Bind<SortedPageDataTableFilter>().RestorePageSize();
            var id = arg.Request["Id"];
            var deviceId = string.IsNullOrEmpty(id) ? -1 : int.Parse(id.Split('|')[0]);
            var objectId = string.IsNullOrEmpty(id) ? Guid.Empty : Guid.Parse(id.Split('|')[1]);
            var date = string.IsNullOrEmpty(id) ? DateTime.Now : DateTime.Parse(id.Split('|')[2]);
            return ES.Services.WindowsAgent.GetObjectHistory(deviceId, objectId, date)
                .Apply(filter, o => new PageDataTableRowModel
                {
                    Cells = new List<PageDataTableCellModel>
                    {
                        new DataTableHelper().AddText(((DateTime) o["Date"]).ToShortDateString()).Build(),
                        new DataTableHelper().AddText(o["SuccessCopiesCountStr"].ToString()).Build(),
                        new DataTableHelper().AddText(o["WarningCopiesCount"].ToString()).Build(),
                        new DataTableHelper().AddText(o["ErrorCopiesCount"].ToString()).Build(),
                        new DataTableHelper().AddText(o["LastBackupDate"].ToString()).Build(),
                        new DataTableHelper().AddText(o["NumberOfDaysSinceLastSeen"].ToString()).Build(),
                        new DataTableHelper().AddText(o["ResultStr"].ToString(), o1 => o1.WithTooltip(o["ResultReason"].ToString())).Build(),
                        new DataTableHelper().AddText(o["ReasonStr"].ToString()).Build(),
                        new DataTableHelper().AddText(o["Notes"].ToString()).Build(),
                        new DataTableHelper().AddText(o["StatusStr"].ToString()).Build()
                    }
                }, o => string.IsNullOrEmpty(filter.Query) || o["ObjectName"].ToString().IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Uses the same Id format and fallbacks as GetObjectHistoryDataSource. The search matches
        /// any of reason, notes or status. The archived checkbox's value is the flag lowercased, so
        /// True becomes "true".
        /// </summary>
        public static PageDataTableModel GetObjectBriefHistoryDataSource(HttpContext arg)
        {
            var filter = arg.Bind<SortedPageDataTableFilter>().RestorePageSize();
            var id = arg.Request["Id"];
            var deviceId = string.IsNullOrEmpty(id) ? -1 : int.Parse(id.Split('|')[0]);
            var objectId = string.IsNullOrEmpty(id) ? Guid.Empty : Guid.Parse(id.Split('|')[1]);
            var date = string.IsNullOrEmpty(id) ? DateTime.Now : DateTime.Parse(id.Split('|')[2]);
            return ES.Services.WindowsAgent.GetObjectBriefHistory(deviceId, objectId, date)
                .Apply(filter, o => new PageDataTableRowModel
                {
                    Cells = new List<PageDataTableCellModel>
                    {
                        new DataTableHelper().AddText(((DateTime) o["CreationTime"]).ToString()).Build(),
                        new DataTableHelper().AddText(o["ReasonStr"].ToString()).Build(),
                        new DataTableHelper().AddText(o["Notes"].ToString()).Build(),
                        new DataTableHelper().AddText(o["StatusStr"].ToString()).Build(),
                        new DataTableHelper().AddInput("chkIsArchivedCol", ((bool)o["IsArchived"]).ToString().ToLower(), 
                        x => x.WithInputType("checkbox").IsChecked((bool)o["IsArchived"]).Readonly(true).WithCssClass("select-id text-center")).Build()
                    }
                }, o => string.IsNullOrEmpty(filter.Query) || o["ReasonStr"].ToString().IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0 ||
                    o["Notes"].ToString().IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0 ||
                    o["StatusStr"].ToString().IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Reads "DeviceId|BackupId". The projection localizes the point type and the IsCorrupted
        /// flag. Because bool.ToString is used, a corrupted point looks up
        /// "BackupReport.RestorePointStatus.True".
        /// </summary>
        public static PageDataTableModel GetRestorePointsDataSource(HttpContext arg)
        {
            var filter = arg.Bind<SortedPageDataTableFilter>().RestorePageSize();
            var id = arg.Request["Id"];
            var deviceId = string.IsNullOrEmpty(id) ? -1 : int.Parse(id.Split('|')[0]);
            var backupId = string.IsNullOrEmpty(id) ? -1 : int.Parse(id.Split('|')[1]);
            var rps = ES.Services.WindowsAgent.GetBackupReportCopyRestorePoints(deviceId, backupId)
                .Select(o => new { o.Id, Date = o.CreationTime, Type = PortalUtils.GetSharedLocalizedString("TalleRex", string.Format("BackupReport.RestorePointType.{0}", o.Type)), Status = PortalUtils.GetSharedLocalizedString("TalleRex", string.Format("BackupReport.RestorePointStatus.{0}", o.IsCorrupted)) });
            // The search runs on the localized strings, so a query matches the text the user sees
            // rather than the raw codes.
            return rps.Apply(filter, o => new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>
                {
                    new DataTableHelper().AddText(o.Date.ToString()).Build(),
                    new DataTableHelper().AddText(o.Type).Build(),
                    new DataTableHelper().AddText(o.Status).Build()
                }
            }, o => string.IsNullOrEmpty(filter.Query) || o.Type.IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0 
                || o.Status.IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// The date box, result list and customer list all route to the same filter handler.
        /// </summary>
        protected void txtDate_OnTextChanged(object sender, EventArgs e)
        {
            OnFilterChanged();
        }

        /// <summary>
        /// Rebuilds the page URL from the current filter controls and redirects. The new filters
        /// take effect only through the query string on the next request.
        /// </summary>
        private void OnFilterChanged()
        {
            // Only postbacks can carry changed filter values.
            if (!Page.IsPostBack) return;

            // Parsed with the current culture, the same culture ToShortDateString used to fill the
            // box in Bind.
            var date = DateTime.Parse(txtDate.Text);
            var value = ddlResult.SelectedValue;
            // The "All" customer entry has an empty value and maps to null here.
            int? customerId = !string.IsNullOrEmpty(ddlCustomer.SelectedValue) ? int.Parse(ddlCustomer.SelectedValue) : (int?)null;
            // When day, second segment and customer all equal the current request, no redirect
            // happens.
            if (Data.IdEquals(date, value) && Data.CustomerId == customerId) return;

            // Two target pages. The non-top view keeps UserID; the top view instead adds
            // customerId only when it is greater than 0, and a null customer compares false, so
            // "All" drops the parameter. The metric is added only when it is not None.
            var redirUrl = !Data.IsTopView ?
                    PortalUtils.NavigatePageURL(
                        "SpaceExchangeServer", "Id", Data.GetId(date, value),
                        "moduleDefId=ExchangeServer", "ctl=backup_report_event", "isTopView=" + Data.IsTopView, "UserID=" + Data.UserId, "reportType=" + Data.ReportType,
                        Data.Metric != BackupReportMetric.None ? "metric=" + Data.Metric : "") :
                    PortalUtils.NavigatePageURL(
                        "BackupReport", "Id", Data.GetId(date, value),
                        "moduleDefId=BackupReport", "ctl=backup_report_event", "isTopView=" + Data.IsTopView,
                        "reportType=" + Data.ReportType,
                        (customerId > 0 ? "customerId=" + customerId : null),
                        Data.Metric != BackupReportMetric.None ? "metric=" + Data.Metric : "");

            // Response.Redirect ends the current response, so nothing after it in the request
            // runs.
            Response.Redirect(redirUrl);
        }

        protected void ddlResult_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnFilterChanged();
        }

        protected void ddlCustomer_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnFilterChanged();
        }

        /// <summary>
        /// Saves the edit popup into the object's last history item. Any parse or service exception
        /// is caught and shown as an error message.
        /// </summary>
        protected void btnUpdateHistoryRecord_OnClick(object sender, EventArgs e)
        {
            try
            {
                // Only the first two segments, DeviceId and ObjectId, are read here. An empty
                // value falls back to -1 and Guid.Empty.
                var id = hdnCurrentId.Value;
                var deviceId = string.IsNullOrEmpty(id) ? -1 : int.Parse(id.Split('|')[0]);
                var objectId = string.IsNullOrEmpty(id) ? Guid.Empty : Guid.Parse(id.Split('|')[1]);

                // Notes are trimmed. An empty reason or status selection and a blank threshold box
                // are sent as null rather than zero. A non-numeric threshold makes int.Parse
                // throw, which lands in the catch below.
                ES.Services.WindowsAgent.SetLastBackupReportObjectHistoryItem(deviceId, objectId, new BackupReportObjectHistoryItem
                {
                    Notes = txtNotes.Text.Trim(),
                    ReasonCode = !string.IsNullOrEmpty(ddlReason.SelectedValue) ? (BackupReportObjectReasonCode)int.Parse(ddlReason.SelectedValue) : (BackupReportObjectReasonCode?)null,
                    StatusCode = !string.IsNullOrEmpty(ddlStatus.SelectedValue) ? (BackupReportObjectStatusCode?)int.Parse(ddlStatus.SelectedValue) : (BackupReportObjectStatusCode?)null,
                    IsArchived = chkIsArchived.Checked,
                    MaxLastSeenDaysCount = !string.IsNullOrEmpty(txtVeeamMaxLastSeenDaysCount.Text) ? int.Parse(txtVeeamMaxLastSeenDaysCount.Text) : (int?)null,
                    MinRestorePointsCount = !string.IsNullOrEmpty(txtVeeamMinRestorePointsCount.Text) ? int.Parse(txtVeeamMinRestorePointsCount.Text) : (int?)null,
                    MinCopiesCount = !string.IsNullOrEmpty(txtVeeamMinCopiesCount.Text) ? int.Parse(txtVeeamMinCopiesCount.Text) : (int?)null,
                });
                ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        /// <summary>
        /// Parses the same "DeviceId|ObjectId|Date" Id as the history sources. When the service
        /// returns null, a new empty item is returned instead, so the caller always gets an object
        /// to fill the edit popup.
        /// </summary>
        public static object GetLastObjectHistoryItem(HttpContext arg)
        {
            var id = arg.Request["Id"];
            var deviceId = string.IsNullOrEmpty(id) ? -1 : int.Parse(id.Split('|')[0]);
            var objectId = string.IsNullOrEmpty(id) ? Guid.Empty : Guid.Parse(id.Split('|')[1]);
            var date = string.IsNullOrEmpty(id) ? DateTime.Now : DateTime.Parse(id.Split('|')[2]);
            return ES.Services.WindowsAgent.GetLastBackupReportObjectHistoryItem(deviceId, objectId, null) ?? new BackupReportObjectHistoryItem();
        }
    }
}
