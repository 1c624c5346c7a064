/*
 * Serves a burn-rate line chart for an organization or, with id 0, for the whole system. Post
 * fetches burn-rate data from the enterprise server, PrepareData spreads it over one slot per day
 * of the billing period, and Post then wraps those arrays in a line-chart configuration.
 * BuildChartTitle renders an HTML legend table showing the latest figure of each series. The
 * per-series arrays live in instance fields, so PrepareData must run before the datasets are
 * built. Forecast series and legend columns appear only when the requested month is the current
 * one, and any exception turns the reply into an error object carrying the message.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Portal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.AzureDashboards {

    public class AzureBurnRateTotalChartController : ApiController {
        /// <summary>
        /// Chart series filled by PrepareData and read when Post builds the datasets; each array
        /// has one slot per entry of _labels, and slots that get no data stay null.
        /// </summary>
        private List<string> _labels;
        private Object[] _monthToDateValues;
        private Object[] _monthToDateMargins;
        private Object[] _forecastValues;
        private Object[] _forecastMargins;
        private Object[] _systemwideLimitValues;
        private Object[] _budgetValues;
        private Object[] _extCostMarginValues;
        private Object[] _forecastExtCostMarginValues;
        private bool _isCurrentMonth;

        /// <summary>
        /// Returns a chart reply for organization id, for the month given by month, limited to the
        /// semicolon-separated groups in rgroups; id 0 shows the system-wide limit in place of the
        /// budget.
        /// </summary>
        public object Post(int id, string month, string rgroups = "") {
            var service = new esMicrosoftOnlineServices();
            PortalUtils.ConfigureEnterpriseServerProxy(service);

            var currMonth = DateTime.Today;
            // A null or empty month means today; otherwise PortalUtils.GetWorkDate turns the text
            // into the date whose year, month and day are sent to the server.
            var date = string.IsNullOrEmpty(month) ? currMonth : PortalUtils.GetWorkDate(month);
            try {
                // Null becomes empty so Split cannot throw; empty entries are dropped, so "a;;b;"
                // gives two groups and "" gives an empty array.
                rgroups = rgroups ?? "";
                var rgroupsStringArray = rgroups.Split(new [] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                var chartData = service.GetAzureBurnRateData(id, date.Year, date.Month, date.Day, true, rgroupsStringArray);
                // Only year and month are compared, so any day of the present month counts as
                // current, while the same month of another year does not.
                _isCurrentMonth = currMonth.Year == date.Year && currMonth.Month == date.Month;
                var needForecast = _isCurrentMonth;

                // Must run before the datasets below are built, since it allocates and fills every
                // array they reference.
                PrepareData(chartData);
                // Seven datasets with forecast and four without, so past and future months show no
                // forecast cost, margin or revenue. Margin series fill the area under the line,
                // the limit line hides its points, and id 0 swaps the budget series for the
                // system-wide limit.
                var datasets = needForecast ? new Object[]{
                    new{label= "Cost, " + chartData.Currency, backgroundColor= _monthToDateBackgroundColor, borderColor=_monthToDateBorderColor, borderWidth= 1, data= _monthToDateValues, fill = false},
                    new{label= "Cost-forecast, " + chartData.Currency, backgroundColor= _forecastBackgroundColor, borderColor=_forecastBorderColor, borderWidth= 1, data= _forecastValues, fill = false},
                    new{label= "Margin, " + chartData.Currency, backgroundColor= _marginBackgroundColor, borderColor=_marginBorderColor, borderWidth= 1, data= _monthToDateMargins, fill = true},
                    new{label= "Margin-forecast, " + chartData.Currency, backgroundColor= _forecastMarginBackgroundColor, borderColor=_forecastMarginBorderColor, borderWidth= 1, data= _forecastMargins, fill = true},
                    new{label= id == 0 ? "System-limit, " + chartData.Currency : "Budget, " + chartData.Currency, borderColor=_budgetBorderColor, borderWidth= 1, data= id == 0 ? _systemwideLimitValues : _budgetValues, pointRadius = 0, fill=false},
                    new{label= "Revenue, " + chartData.Currency, backgroundColor= _extCostMarginBackgroundColor, borderColor=_extCostMarginBorderColor, borderWidth= 1, data= _extCostMarginValues, fill = false},
                    new{label= "Revenue-forecast, " + chartData.Currency, backgroundColor= _forecastExtCostMarginBackgroundColor, borderColor=_forecastExtCostMarginBorderColor, borderWidth= 1, data= _forecastExtCostMarginValues, fill = false}
                } : new Object[]{
                    new{label= "Cost, " + chartData.Currency, backgroundColor= _monthToDateBackgroundColor, borderColor=_monthToDateBorderColor, borderWidth= 1, data= _monthToDateValues, fill = false},
                    new{label= "Margin, " + chartData.Currency, backgroundColor= _marginBackgroundColor, borderColor=_marginBorderColor, borderWidth= 1, data= _monthToDateMargins, fill = true},
                    new{label= id == 0 ? "System-limit, " + chartData.Currency : "Budget, " + chartData.Currency, borderColor=_budgetBorderColor, borderWidth= 1, data= id == 0 ? _systemwideLimitValues : _budgetValues, pointRadius = 0, fill=false},
                    new{label= "Revenue, " + chartData.Currency, backgroundColor= _extCostMarginBackgroundColor, borderColor=_extCostMarginBorderColor, borderWidth= 1, data= _extCostMarginValues, fill = false},
                };
                // Line-chart config in the xAxes/yAxes layout; labels and datasets share
                // PrepareData's per-day indexing. suggestedMax is SystemwideLimit times 1.05
                // whatever the id, so a limit of 1000 suggests 1050 as the top of the y axis.
                var config = new {
                                   type = "line",
                                   data = new { labels = _labels.ToArray(), datasets = datasets},
                                   options = new {
                                       responsive = true,
                                       legend = new { position = "bottom", display = false },
                                       title = new { display = false, text = "Burn rate" },
                                       tooltips = new { mode = "index", displayColors = false },
                                       hover = new { intersect = true },
                                       scales = new { xAxes = new object[]{new { display = true }},
                                                      yAxes = new object[] { new { ticks = new { suggestedMax = chartData.SystemwideLimit*1.05}, display = true }}
                                       }
                                   }
                                 };
                // BuildChartTitle runs inside the try, so a Last() call on an empty series throws
                // InvalidOperationException and ends in the error reply.
                return new { config, Title = "", chartTitle = BuildChartTitle(needForecast, chartData, id) };
            } catch (Exception exception) {
                // Failure reply: an empty Config, the exception message in Title, and an empty
                // Client.
                return new { Config = "", Title = exception.Message, Client = "" };
            }
        }

        /// <summary>
        /// Builds a two-row HTML table used as the legend. The first row pairs a colour swatch with
        /// each series name, and the second shows that series' last value with two decimals (N2,
        /// culture-formatted) followed by the currency.
        /// </summary>
        private string BuildChartTitle(bool needForecast, BurnRateData chartData, int orgId) {
            // Same id rule as the datasets: 0 shows the system-wide limit, any other id shows the
            // budget.
            string topLabel = (orgId == 0 ? "SYSTEM-LIMIT" : "BUDGET");
            double topValue = (orgId == 0 ? chartData.SystemwideLimit : chartData.Budget);
            // Each forecast cell is added through its own needForecast conditional, so both rows
            // gain or lose three columns together; header and value cells must be kept in step
            // when editing. The revenue-forecast figure is the last forecast cost plus the last
            // forecast margin, not a value taken from ForecastExtCostMargins.
            return @"<table>
                <tr>
                    <td rowspan = '2' style = 'background-color: " + _monthToDateBackgroundColor + @"; width: 5px;' />
                    <td style = 'padding-right: 15px; padding-left: 5px;' >COST</td>
                    <td rowspan = '2' style = 'background-color: " + _extCostMarginBorderColor + @"; width: 5px;' />
                    <td style = 'padding-right: 15px; padding-left: 5px;'>REVENUE</td>
                    <td rowspan = '2' style = 'background-color: " + _marginBackgroundColor + @"; width: 5px;' />
                    <td style = 'padding-right: 15px; padding-left: 5px;' >MARGIN</td>" +
                    (needForecast ? @"
                    <td rowspan = '2' style = 'background-color: " + _forecastBackgroundColor + @"; width: 5px;' />" : "") + (needForecast ? @"
                    <td style = 'padding-right: 15px; padding-left: 5px;' >COST-<br/>FORECAST</td>": "") + (needForecast ? @"
                    <td rowspan = '2' style = 'background-color: " + _forecastBackgroundColor + @"; width: 5px;' />" : "") + (needForecast ? @"
                    <td style = 'padding-right: 15px; padding-left: 5px;' >REVENUE-<br/>FORECAST</td>" : "") + (needForecast ? @"
                    <td rowspan = '2' style = 'background-color: " + _forecastMarginBackgroundColor + @"; width: 5px;' />" : "") + (needForecast ? @"
                    <td style = 'padding-right: 15px; padding-left: 5px;' >MARGIN-<br/>FORECAST</td>" : "") + @"
                    <td rowspan = '2' style = 'background-color: " + _budgetBorderColor + @"; width: 5px;' />
                    <td style = 'padding-right: 15px; padding-left: 5px;'>" + topLabel + @"</td>
                </tr>
                <tr> " +
                     @"<td style = 'padding-right: 15px; padding-left: 5px;'>" +
                           $@"<span style = 'font-size: 1.5em'> {chartData.MonthToDateValues.Last():N2} </span>" +
                          @"<span style = 'font-size: 1em'> " + chartData.Currency + @" </span>" +
                     @"</td>" +
                     @"<td style = 'padding-right: 15px; padding-left: 5px;'>" +
                          $@"<span style = 'font-size: 1.5em' > {chartData.ExtCostMargins.Last():N2} </span>" +
                          @"<span style = 'font-size: 1em' > " + chartData.Currency + @" </span>" +
                     @"</td>" +
                     @"<td style = 'padding-right: 15px; padding-left: 5px;'>" +
                           $@"<span style = 'font-size: 1.5em'> {chartData.MonthToDateMargins.Last():N2} </span>" +
                          @"<span style = 'font-size: 1em'> " + chartData.Currency + @" </span>" +
                     @"</td>" + (needForecast ? @"
                     <td style = 'padding-right: 15px; padding-left: 5px;'>" : "") + (needForecast ? 
                          $@"<span style = 'font-size: 1.5em'> {chartData.ForecastValues.Last():N2} </span>" : "") + (needForecast ? 
                          @"<span style = 'font-size: 1em'> " + chartData.Currency + @" </span>" : "") + (needForecast ? @"
                     </td>" : "") + (needForecast ? @"
                     <td style = 'padding-right: 15px; padding-left: 5px;'>" : "") + (needForecast ?
                        $@"<span style = 'font-size: 1.5em'> {chartData.ForecastValues.Last()+chartData.ForecastMargins.Last():N2} </span>" : "") + (needForecast ?
                          @"<span style = 'font-size: 1em'> " + chartData.Currency + @" </span>" : "") + (needForecast ? @"
                     </td>" : "") + (needForecast ? @"
                     <td style = 'padding-right: 15px; padding-left: 5px;'>" : "") + (needForecast ?
                           $@"<span style = 'font-size: 1.5em'> {chartData.ForecastMargins.Last():N2} </span>" : "") + (needForecast ?
                          @"<span style = 'font-size: 1em'> " + chartData.Currency + @" </span>" : "") + (needForecast ? @"
                     </td>" : "") + @"
                     <td style = 'padding-right: 15px; padding-left: 5px;'>" +
                       $@"<span style = 'font-size: 1.5em' > {topValue:N2} </span>" +
                          @"<span style = 'font-size: 1em' > " + chartData.Currency + @" </span>" +
                     @"</td>
                </tr></table>";
        }

        /// <summary>
        /// Colours shared by the chart datasets and the legend swatches, as CSS rgba strings;
        /// backgrounds use alpha 0.2 and borders alpha 1, while the budget line has only a border
        /// at 0.8.
        /// </summary>
        private string _monthToDateBackgroundColor = @"rgba(54, 162, 235, 0.2)"; // Azul
        private string _monthToDateBorderColor = @"rgba(54, 162, 235, 1)"; // Azul

        private string _forecastBackgroundColor = @"rgba(255, 99, 132, 0.2)"; // Rojo
        private string _forecastBorderColor = @"rgba(255,99,132,1)";

        private string _budgetBorderColor = @"rgba(255, 206, 86, 0.8)"; // Amarillo

        private string _marginBackgroundColor = @"rgba(0, 255, 64, 0.2)"; // Verde
        private string _marginBorderColor = @"rgba(0, 255, 64, 1)";

        private string _forecastMarginBackgroundColor = @"rgba(255, 128, 64, 0.2)"; // Naranja
        private string _forecastMarginBorderColor = @"rgba(255,128,64,1)";

        private string _extCostMarginBackgroundColor = @"rgba(204,0,204,0.2)"; // Lila
        private string _extCostMarginBorderColor = @"rgba(204,0,204,1)";

        private string _forecastExtCostMarginBackgroundColor = @"rgba(127,0,255,0.2)"; // Violeta
        private string _forecastExtCostMarginBorderColor = @"rgba(127,0,255,1)";

        /// <summary>
        /// Lays the data over the billing period: slot 0 has an empty label, then one slot follows
        /// per calendar day, so every array is one longer than the number of days.
        /// </summary>
        private void PrepareData(BurnRateData chartData) {
            var monthStartDate = chartData.BillingPeriodStartDate;
            // Last day of the period is the start plus one month minus one day; a period starting
            // on the 1st of a 31-day month ends on the 31st, giving 32 labels.
            var monthEndDate = monthStartDate.AddMonths(1).AddDays(-1);
            _labels = new List<string>{""};
            for (DateTime i = monthStartDate; i <= monthEndDate; i = i.AddDays(1))
            {
                // In a custom format the / is replaced by the current culture's date separator, so
                // labels follow the server's culture.
                _labels.Add($"{i:M/d}");
            }
            // Unwritten slots stay null, which is how each series is confined to its own span of
            // days.
            _monthToDateValues = new Object[_labels.Count];
            _forecastValues = new Object[_labels.Count];
            _monthToDateMargins = new Object[_labels.Count];
            _forecastMargins = new Object[_labels.Count];
            _systemwideLimitValues = new Object[_labels.Count];
            _budgetValues = new Object[_labels.Count];
            _extCostMarginValues = new Object[_labels.Count];
            _forecastExtCostMarginValues = new Object[_labels.Count];
            // Actual values fill from index 0, rounded to four decimals. MonthToDateMargins and
            // ExtCostMargins need at least as many entries as MonthToDateValues, and more values
            // than slots throw IndexOutOfRangeException, which Post catches.
            for (int i=0; i < chartData.MonthToDateValues.Count; i++)
            {
                _monthToDateValues[i] = Math.Round(chartData.MonthToDateValues[i], 4);
                _monthToDateMargins[i] = Math.Round(chartData.MonthToDateMargins[i], 4);
                // Limit and budget repeat in every slot, so they draw as flat lines across the
                // actual span.
                _systemwideLimitValues[i] = chartData.SystemwideLimit;
                _budgetValues[i] = chartData.Budget;
                _extCostMarginValues[i] = Math.Round(chartData.ExtCostMargins[i], 4);
            }

            // Forecast starts at the last actual slot so its line joins the actual one: with 11
            // actual values at indices 0 to 10, forecast item 0 lands at index 10 in the separate
            // forecast arrays. An empty actual list makes lastIndex -1, so the first forecast item
            // is written at -1 and throws.
            var lastIndex = chartData.MonthToDateValues.Count - 1;
            if (chartData.ForecastValues.Count > 0) {
                for (int i=0; i < chartData.ForecastValues.Count; i++)
                {
                    // ForecastMargins and ForecastExtCostMargins need at least as many entries as
                    // ForecastValues, and a forecast running past the last label slot throws.
                    _forecastValues[i + lastIndex] = Math.Round(chartData.ForecastValues[i], 4);
                    _forecastMargins[i + lastIndex] = Math.Round(chartData.ForecastMargins[i], 4);
                    // Limit and budget continue over the forecast span, so those flat lines run to
                    // the end of the forecast.
                    _systemwideLimitValues[i + lastIndex] = chartData.SystemwideLimit;
                    _budgetValues[i + lastIndex] = chartData.Budget;
                    _forecastExtCostMarginValues[i + lastIndex] = Math.Round(chartData.ForecastExtCostMargins[i],4);
                }
            }
        }
    }
}
