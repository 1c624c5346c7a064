/*
 * Shows an organization's Azure cost charts for one chosen month, optionally narrowed to selected
 * resource groups. Page_Init fills the month list and then the group list for the selected month,
 * before view state is loaded. Page_Load sets the header text on the first request and extends
 * each chart's data URL with the item ID and month on every request. Changing the month, applying
 * groups or downloading a report goes through BindChartData, which rebuilds those URLs with the
 * group filter and rebinds all three charts. GetWorkDate turns a month value into the day used for
 * service queries and report names.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.ExchangeServer
{
    public class OrganizationAzureDashboard : TalleRexModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected System.Web.UI.WebControls.Image Image1;
        protected Localize locTitle;
        protected Literal litOrganizationName;
        protected BootstrapDropDownList ddlPeriods;
        protected Chosen chResourceGroups;
        protected SimpleButton btnSetGroups;
        protected System.Web.UI.HtmlControls.HtmlAnchor anchorAzurePortal;
        protected System.Web.UI.HtmlControls.HtmlAnchor anchorConsumptionReport;
        protected SimpleButton btnDownloadReport;
        protected Localize locCostByResourcesTitle;
        protected Chart chartCostByResources;
        protected System.Web.UI.HtmlControls.HtmlGenericControl chartPerResourcesTitle;
        protected Localize locPerDaysPerResources;
        protected Chart chartPerDaysPerResources;
        protected Localize locBurnRateTitle;
        protected Chart chartBurnRate;

        protected void Page_Init(object sender, EventArgs e)
        {
            // DataBind raises ddlPeriods_DataBinding, which adds the month items;
            // ResourceGroupsDataBind reads SelectedValue, so the months must exist first. Passing
            // false skips copying checkmarks from the group control's current items.
            ddlPeriods.DataBind();
            ResourceGroupsDataBind(false);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Organization name, Azure portal link and the "Last data" caption are set on the
            // first request only.
            if (!IsPostBack)
            {
                TalleRex.Providers.Base.HostedSolution.Organization org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);

                litOrganizationName.Text = org.OrganizationId;
                InitAzurePortalLink();

                var lastTimeCostByResources = ES.Services.MicrosoftOnline.GetAzureUtilizationRecordsLastTime(PanelRequest.ItemID);
                // A null last-time value gives an empty caption rather than "Last data:" with
                // nothing after it.
                chartCostByResources.ExternalText = lastTimeCostByResources == null ? "" : string.Format("Last data: {0}", lastTimeCostByResources);
            }

            // Runs on every request and appends to whatever URL each chart already holds; on the
            // first request SelectedValue is the current month, because the DataBinding handler
            // selects item 0. The per-days chart takes the item ID as a query parameter, the other
            // two as a path segment, and none gets a group filter here.
            chartBurnRate.ChartDataUrl += string.Format("{0}?month={1}", PanelRequest.ItemID, ddlPeriods.SelectedValue);
            chartCostByResources.ChartDataUrl += string.Format("{0}?month={1}", PanelRequest.ItemID, ddlPeriods.SelectedValue);
            chartPerDaysPerResources.ChartDataUrl += string.Format("?orgItemId={0}&month={1}&isAdminReport=false", PanelRequest.ItemID, ddlPeriods.SelectedValue);
        }


        #region Period Dropdown Manager
        protected void ddlPeriods_DataBinding(object sender, EventArgs e)
        {
            BootstrapDropDownList ddlist = (BootstrapDropDownList)sender;
            // Thirteen items: the current month plus the twelve before it, newest first.
            const int monthsCount = 13; // +1 month (on current)
            const string liStartFormat = "{0}-{1}"; //{Year}-{Month}
            const string liTextFormat = "{0} {1}"; // Year Month(String)
            // The month comes from UTC, so near a month boundary the list can start on a different
            // month than local time shows.
            DateTime dataMonth = DateTime.Now.ToUniversalTime();

            for (int i = 0; i < monthsCount; i++)
            {
                DateTime workMonth = dataMonth.AddMonths(-i);
                int workYear = workMonth.Year;
                int workMonthNum = workMonth.Month;
                // The month name follows the current thread culture.
                string workMonthStr = workMonth.ToString("MMMM");
                // Value is year and month number joined by '-' without zero padding, so the third
                // month of year Y gives value Y-3 and text "Y March"; GetWorkDate parses this
                // value back.
                ddlist.Items.Add(new ListItem()
                {
                    Value = string.Format(liStartFormat, workYear, workMonthNum),
                    Text = string.Format(liTextFormat, workYear, workMonthStr),
                    Selected = (i == 0)
                });
            }
        }

        protected void ddlPeriods_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Groups are reloaded first, keeping checkmarks for groups still present in the new
            // month, then the charts are rebuilt with that selection.
            ResourceGroupsDataBind();
            BindChartData();
        }

        protected void btnDownloadReport_OnClick(object sender, EventArgs e)
        {
            // The file name carries the work date, so a past month is named after its last day and
            // the current month after today.
            DateTime workDate = GetWorkDate(ddlPeriods.SelectedValue);
            TalleRex.Providers.Base.HostedSolution.Organization org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
            string reportFolderName = "Reports";
            string fileName = string.Format("ConsumptionReport_{0}_{1:yyyy-MM-dd}.xlsx", org.OrganizationId, workDate);

            // The report is written into the space's "Reports" folder under that name; the
            // download below builds its path from the same folder and file name.
            ES.Services.MicrosoftOnline.GenerateConsumptionReportFile(PanelRequest.ItemID, PanelRequest.SpaceID, reportFolderName, fileName, workDate.Year, workDate.Month, false);
            BindChartData();
            
            FileManagerHelper.DownloadFile(Response, PanelSecurity.PackageId, PortalUtils.BuildFilePath(fileName, reportFolderName), "OrganizationAzureDashboardDownloadCookie");
        }
        #endregion

        /// <summary>
        /// Expects "year-month" as built in ddlPeriods_DataBinding; other text makes int.Parse or
        /// the [1] index throw. Month 2 of a non-leap year that is not the current month gives day
        /// 28; the current UTC month gives today's day.
        /// </summary>
        private DateTime GetWorkDate(string monthStr)
        {
            int workYear = int.Parse(monthStr.Split('-')[0]);
            int workMonth = int.Parse(monthStr.Split('-')[1]);
            DateTime now = DateTime.Now.ToUniversalTime();

            return new DateTime(workYear, workMonth, now.Year != workYear || now.Month != workMonth ? DateTime.DaysInMonth(workYear, workMonth) : now.Day);
        }

        private void InitAzurePortalLink()
        {
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
            // Without a username the method returns and the anchor keeps the HRef it already had.
            if (string.IsNullOrEmpty(settings.Username))
            {
                return;
            }
            // Uses the text after the first '@'; a username without one gives an empty domain.
            string domainName = settings.Username.Contains("@") ? settings.Username.Split('@')[1] : "";
            anchorAzurePortal.HRef = "https://portal.azure.com/" + domainName;
        }

        protected void ResourceGroupsDataBind(bool restoreState = true)
        {
            // With no selected month it falls back to DateTime.Today, which is local time, while
            // GetWorkDate uses UTC.
            DateTime workDate = string.IsNullOrEmpty(ddlPeriods.SelectedValue) ? DateTime.Today : GetWorkDate(ddlPeriods.SelectedValue);
            // Requests cost rows up to the work date with empty filters and an empty group list,
            // then keeps each group name once regardless of case; of names differing only in case,
            // the first returned wins.
            var groups = ES.Services.MicrosoftOnline.GetAzureCostByResourcesData(PanelRequest.ItemID, workDate.Year, workDate.Month, workDate.Day, "", "", true, new string[0]).Items
                .Select(i => i.ResourceGroup)
                .Distinct(new StringIgnorecaseComparer())
                .Select(i => new ListItem { Value = i, Text = i }).ToList();

            // Checkmarks are copied by exact, case-sensitive Value match from the old items, so a
            // group absent from the new month loses its checkmark.
            if (restoreState)
            {
                foreach (var group in groups)
                {
                    var restoreGroup = chResourceGroups.Items.FirstOrDefault(c => c.Value == group.Value);
                    if (restoreGroup != null)
                    {
                        group.Selected = restoreGroup.Selected;
                    }
                }
            }

            // Replaces the whole list.
            chResourceGroups.Items = groups;

            // Rebuilt here so the consumption report link always carries the currently selected
            // month.
            anchorConsumptionReport.HRef = NavigatePageURL("SpaceReports", "ItemID", PanelRequest.ItemID.ToString(),
                                        new[]
                                        {
                                                $"ctl=organization_azure_consumption_report",
                                                $"SpaceID={PanelRequest.SpaceID}",
                                                $"month={ddlPeriods.SelectedValue}",
                                                $"isAdmin=false",
                                                $"moduleDefId=Reports"
                                        });
        }

        private string GetSelectedGroups()
        {
            // Joins checked values with a trailing ';': groups A and B give "A;B;", no selection
            // gives an empty string.
            return chResourceGroups.GetSelectedItems().Aggregate("", (s, item) => s + item.Value + ";");
        }

        protected void btnSetGroups_OnClick(object sender, EventArgs e)
        {
            BindChartData();
        }

        private void BindChartData()
        {
            var rg = (GetSelectedGroups() ?? "");
            // Unlike Page_Load, these assignments replace each whole URL and add the rgroups
            // filter.
            chartBurnRate.ChartDataUrl = $"api/AzureBurnRateChart/{PanelRequest.ItemID}?month={ddlPeriods.SelectedValue}&rgroups={rg}";
            chartCostByResources.ChartDataUrl = $"api/AzureCostByResourcesChart/{PanelRequest.ItemID}?month={ddlPeriods.SelectedValue}&rgroups={rg}";
            chartPerDaysPerResources.ChartDataUrl = $"api/PerDaysChart/ByResources?orgItemId={PanelRequest.ItemID}&month={ddlPeriods.SelectedValue}&rgroups={rg}&isAdminReport=false";

            // Each chart is bound again so it loads from its new URL.
            chartPerDaysPerResources.BindData();
            chartCostByResources.BindData();
            chartBurnRate.BindData();
        }
    }
}
