/*
 * Builds stacked bar chart configurations of daily Azure costs, either per organization or per
 * resource category of one organization. Each action fetches chart data from the enterprise
 * server, and PrepareData fills the _labels and _dataSets fields. GetChartConfig then reads those
 * fields, so PrepareData must run first on the same instance. On failure an action returns an
 * empty Config with the exception message as Title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;

namespace TalleRex.WebPortal.Controllers.AzureDashboards
{
    public class PerDaysChartController : ApiController
    {
        /// <summary>
        /// Both fields are null until PrepareData runs and are replaced completely on each call.
        /// </summary>
        private List<string> _labels;
        private Object[] _dataSets;

        [HttpPost]
        public object ByOrganizations(string month)
        {
            var service = new esMicrosoftOnlineServices();
            PortalUtils.ConfigureEnterpriseServerProxy(service);

            var now = DateTime.Today;
            // An empty month means today. The full date, including the day, is passed to the
            // service.
            var date = string.IsNullOrEmpty(month) ? now : PortalUtils.GetWorkDate(month);

            try {
                var chartData = service.GetAzurePerDayPerOrganizationData(date.Year, date.Month, date.Day);
                PrepareData(chartData);

                var config = GetChartConfig("Per Days per Organizations");
                var id = "";
                // The property takes its name from the variable, so the success object exposes
                // "config" while the error object uses "Config".
                return new {config, Id = id, Title = "", Client = ""};
            } catch (Exception exception) {
                return new { Config = "", Title = exception.Message, Client = "" };
            }
        }

        [HttpPost]
        public object ByResources(int orgItemId, string month, bool isAdminReport, string rgroups = "") {
            var service = new esMicrosoftOnlineServices();
            PortalUtils.ConfigureEnterpriseServerProxy(service);

            var now = DateTime.Today;
            var date = string.IsNullOrEmpty(month) ? now : PortalUtils.GetWorkDate(month);

            try {
                rgroups = rgroups ?? "";
                // The rgroups value is a semicolon-separated list with empty pieces dropped:
                // "a;;b;" gives ["a","b"], and null or "" gives an empty array.
                var rgroupsStringArray = rgroups.Split(new [] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                var chartData = service.GetAzurePerDayPerResourceData(orgItemId, date.Year, date.Month, date.Day, isAdminReport, rgroupsStringArray);
                PrepareData(chartData);

                var config = GetChartConfig("Per Days per Resource Categories");
                var id = "";
                return new { config, Id = id, Title = "", Client = "" };
            } catch (Exception exception) {
                return new { Config = "", Title = exception.Message, Client = "" };
            }
        }

        /// <summary>
        /// Stacking is enabled on both axes, so each day's bar piles up all datasets. The legend
        /// and title are hidden, so titleText is only carried in the config.
        /// </summary>
        private object GetChartConfig(string titleText) {
            return new {
                type = "bar",
                data = new { labels = _labels.ToArray(), datasets = _dataSets },
                options = new {
                    stacked = true,
                    legend = new { position = "bottom", display = false},
                    title = new {
                        display = false,
                        text = titleText
                    },
                    tooltips = new {
                        mode = "index",
                        displayColors = false,
                        position = "custom",
                        caretSize = 0
                    },
                    scales = new {
                        xAxes = new object[] { new {
                            stacked = true
                        }},
                        yAxes = new object[] { new {
                            stacked = true
                        }}
                    }
                }
            };
        }

        private void PrepareData(EnterpriseServer.Base.Azure.PerDayStackData chartData) {
            var monthStartDate = chartData.BillingPeriodStartDate;
            // Labels cover one calendar month from the billing start, in month/day form. A start
            // of Jan 15 ends on Feb 14 and yields 31 labels, "1/15" through "2/14".
            var monthEndDate = monthStartDate.AddMonths(1).AddDays(-1);
            _labels = new List<string>();
            for (DateTime i = monthStartDate; i <= monthEndDate; i = i.AddDays(1)) {
                _labels.Add($"{i:M/d}");
            }

            // Each stack becomes one dataset, labeled with its stack name and the currency, for
            // example "Storage, USD". Its color and data values are passed through unchanged.
            _dataSets = new object[chartData.DataSets.Count];
            for (int i = 0; i < chartData.DataSets.Count; i++) {
                _dataSets[i] = new {
                    label = chartData.DataSets[i].StackName + ", " + chartData.Currency,
                    backgroundColor = chartData.DataSets[i].Color,
                    data = chartData.DataSets[i].Data.ToArray()
                };
            }
        }
    }
}
