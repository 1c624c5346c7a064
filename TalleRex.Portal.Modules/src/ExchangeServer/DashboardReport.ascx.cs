/*
 * Drives an Azure cost dashboard: it fills a month list and an organization list, then points four
 * charts at chart API URLs built from the chosen organization, month and resource groups.
 * Page_Init binds the periods, then the customers, then the resource groups, because the group
 * lookup reads both selections. The value "0" stands for all organizations: it shows the
 * per-organization daily chart and hides the group picker, the download button and the report
 * link. Changing a selection or pressing a button rebuilds the chart URLs through BindChartData,
 * which adds the checked groups.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class DashboardReport : TalleRexModuleBase
    {
        protected void Page_Init(object sender, EventArgs e)
        {
            // Runs ddlPeriods_DataBinding, so the month list is filled and its newest entry
            // selected before the customer list and the groups are bound.
            ddlPeriods.DataBind();

            ddlCustomers.DataBind();
            ResourceGroupsDataBind();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
			// The group filter is always empty here, so the first chart URLs carry no group
			// filter. Only BindChartData adds the checked groups.
			var grp = "";
			// Appends the organization and query to the URL the chart already holds, while the
			// cost chart below gets a whole new path.
			chartBurnRate.ChartDataUrl += $"{ddlCustomers.SelectedValue}?month={ddlPeriods.SelectedValue}&rgroups={grp}";
			chartCostByResources.ChartDataUrl = $"api/AzureCostByResourcesTotalChart/{ddlCustomers.SelectedValue}?month={ddlPeriods.SelectedValue}&rgroups={grp}";

			// Exactly one of the two daily charts is shown: the per-organization chart for the "0"
			// entry, the per-resource chart otherwise.
			chartPerOrgsTitle.Visible = chartPerDaysPerOrgs.Visible = ddlCustomers.SelectedValue == "0";
            chartPerResourcesTitle.Visible = chartPerDaysPerResources.Visible = ddlCustomers.SelectedValue != "0";

			chartPerDaysPerOrgs.ChartDataUrl += $"?month={ddlPeriods.SelectedValue}";
			chartPerDaysPerResources.ChartDataUrl = $"api/PerDaysChart/ByResources?orgItemId={ddlCustomers.SelectedValue}&month={ddlPeriods.SelectedValue}&rgroups={grp}&isAdminReport=true";

			// Resource groups exist per organization, so the picker and its button are hidden for
			// the "all" entry, as are the report download and the consumption-report link.
			chResourceGroups.Visible = btnSetGroups.Visible = btnDownloadReport.Visible = anchorConsumptionReport.Visible = !string.IsNullOrEmpty(ddlCustomers.SelectedValue) && ddlCustomers.SelectedValue != "0";

			// For the "all" entry this passes 0 as the organization id. A null result from the
			// service leaves the caption empty.
			int orgId = int.Parse(ddlCustomers.SelectedValue);
			var lastDataTime = ES.Services.MicrosoftOnline.GetAzureUtilizationRecordsLastTime(orgId);
	        chartCostByResources.ExternalText = lastDataTime == null ? "" : $"Last data: {lastDataTime}";
		}

        protected void ddlPeriods_DataBinding(object sender, EventArgs e)
        {
            var ctrl = (BootstrapDropDownList)sender;
            // Adds 13 entries, the current UTC month and the previous twelve, newest first. Each
            // value is "year-month" with no zero padding, such as year Y and month 3 giving "Y-3",
            // which GetWorkDate parses.
            DateTime curTime = DateTime.Now.ToUniversalTime();
            for (int mOffset = 0; mOffset < 13; mOffset++)
            {
                var date = curTime.AddMonths(-mOffset);
                var m = date.Month;
                var mStr = date.ToString("MMMM");
                var y = date.Year;
                ctrl.Items.Add(new ListItem
                {
					Value = string.Format("{0}-{1}", y, m),
                    Text = string.Format("{0} {1}", y, mStr),
                    Selected = mOffset == 0
                });
            }
        }

        protected void ddlCustomers_DataBinding(object sender, EventArgs e)
        {
            var ctrl = (BootstrapDropDownList)sender;
            int userId = PanelSecurity.EffectiveUserId;
            // Collects the organizations of every package the effective user has.
            var orgs = ES.Services.Packages.GetMyPackages(userId).SelectMany(p => ES.Services.Organizations.GetOrganizations(p.PackageId, true));
            // The "0" entry comes first and means all organizations.
            ctrl.Items.Add(new ListItem { Value = "0", Text = (string)GetLocalResourceObject("AllHostedOrgs") });

            foreach (var org in orgs.OrderBy(o => o.Name))
			{
				var orgO365Settings = ES.Services.Organizations.GetOrganizationO365Settings(org.Id);
				// Lists only organizations that have both a tenant id and an Azure subscription
				// id. The ?. lets a missing Azure settings object count as no subscription.
				if (orgO365Settings.TenantId != null && orgO365Settings.OrganizationAzureSettings?.SubscriptionId != null)
				{
					ctrl.Items.Add(new ListItem
					{
						Value = org.Id.ToString(),
						Text = org.Name
					});
				}
			}
        }

        protected void ddlPeriods_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Passes true so the groups that were checked stay checked when the list is rebuilt
            // for the new month.
            ResourceGroupsDataBind(true);
            BindChartData();
        }

        /// <summary>
        /// Returns today's date for the current month and the last day of the month otherwise. For
        /// example, "Y-2" in a leap year Y gives day 29, as the first of the next month minus one
        /// day.
        /// </summary>
        private DateTime GetWorkDate(string monthStr)
        {
            var year = int.Parse(monthStr.Split('-')[0]);
            var month = int.Parse(monthStr.Split('-')[1]);
            var now = DateTime.Today;
            var day = now.Year != year || now.Month != month
                ? new DateTime(year, month, 1).AddMonths(1).AddDays(-1).Day
                : now.Day;
            return new DateTime(year, month, day);
        }


        protected void ResourceGroupsDataBind(bool restoreState = false)
        {
            // Resource groups and the report link are built only when a single organization is
            // selected.
            if (!string.IsNullOrEmpty(ddlCustomers.SelectedValue) && ddlCustomers.SelectedValue != "0")
            {
                // An empty period falls back to today.
                var period = string.IsNullOrEmpty(ddlPeriods.SelectedValue) ? DateTime.Today : GetWorkDate(ddlPeriods.SelectedValue);


                // Fetches the organization's cost data up to the work date and keeps each resource
                // group name once, using StringIgnorecaseComparer to find duplicates.
                var groups = ES.Services.MicrosoftOnline.GetAzureCostByResourcesData(int.Parse(ddlCustomers.SelectedValue), period.Year, period.Month, period.Day, "", "", true, new string[0])
                    .Items.Select(i => i.ResourceGroup).Distinct(new StringIgnorecaseComparer()).Select(i=> new ListItem { Value = i, Text = i }).ToList();

                if(restoreState)
                    foreach (var group in groups)
                    {
                        // Matches the old items by exact Value, so a checked group that is gone
                        // from the new list is dropped.
                        var sGroup = chResourceGroups.Items.FirstOrDefault(c => c.Value == group.Value);
                        if (sGroup != null)
                        {
                            group.Selected = sGroup.Selected;
                        }
                    }

                chResourceGroups.Items = groups.ToList();

                var orgIdStr = ddlCustomers.SelectedValue;
				Organization org = ES.Services.Organizations.GetOrganization(int.Parse(orgIdStr));
                // Points the report link at the organization's package and the selected month.
                anchorConsumptionReport.HRef = NavigatePageURL("SpaceReports", "ItemID", orgIdStr, "ctl=organization_azure_consumption_report",
                    $"SpaceID={org.PackageId}",
                    "month=" + ddlPeriods.SelectedValue,
                    "isAdmin=true",
                    "moduleDefId=Reports"
                    );
            }
        }

        private string GetSelectedGroups()
        {
            // Ends each checked value with ";". For example, groups A and B give "A;B;", and no
            // checked groups give "".
            return chResourceGroups.GetSelectedItems().Aggregate("", (s, item) => s + item.Value + ";");
        }

        protected void btnSetGroups_OnClick(object sender, EventArgs e)
        {
            BindChartData();
        }

        private void BindChartData()
        {
            var grp = GetSelectedGroups() ?? "";
            // Rewrites the full URLs and replaces those from Page_Load. The per-organization chart
            // keeps its URL but is still rebound below.
            chartBurnRate.ChartDataUrl = $"api/AzureBurnRateTotalChart/{ddlCustomers.SelectedValue}?month={ddlPeriods.SelectedValue}&rgroups={grp}";
            chartCostByResources.ChartDataUrl = $"api/AzureCostByResourcesTotalChart/{ddlCustomers.SelectedValue}?month={ddlPeriods.SelectedValue}&rgroups={grp}";
            chartPerDaysPerResources.ChartDataUrl = $"api/PerDaysChart/ByResources?orgItemId={ddlCustomers.SelectedValue}&month={ddlPeriods.SelectedValue}&rgroups={grp}&isAdminReport=true";

			chartPerDaysPerResources.BindData();
            chartCostByResources.BindData();
            chartPerDaysPerOrgs.BindData();
            chartBurnRate.BindData();
        }

        protected void ddlCustomers_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Passes no restore flag, because the old group choices belong to the previous
            // organization.
            ResourceGroupsDataBind();
            BindChartData();
        }

        protected void btnDownloadReport_OnClick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(ddlCustomers.SelectedValue) && ddlCustomers.SelectedValue != "0")
            {
                // Only the year and month of the work date go into the report URL.
                var period = GetWorkDate(ddlPeriods.SelectedValue);
                var org = ES.Services.Organizations.GetOrganization(int.Parse(ddlCustomers.SelectedValue));

                var url = $"{Request.Url.Scheme}://{Request.Url.Authority}/api/ConsumptionReport" +
                          $"?itemId={org.Id}&packageId={org.PackageId}&year={period.Year}&month={period.Month}&isAdmin={true}&sufix={DateTime.Now:yyyyMMddHHmmss}";
                var script = @"window.open('" + url + @"');";

				// Opens the report in a new browser window after this postback, registered under a
				// fixed key for the page type.
				Page.ClientScript.RegisterStartupScript(Page.GetType(), "popupExportUsersReport", script, true);
				// Rebinds the charts so they are still shown after the download postback.
				BindChartData();
            }
        }
    }
}
