/*
 * Serves the data for one month's burn-rate line chart. Post fetches daily cost figures from the
 * enterprise server for the given id and month. PrepareData lays those figures onto per-day arrays
 * held in instance fields, and Post wraps the arrays in a chart configuration together with an
 * HTML summary table from BuildChartTitle. Forecast series, forecast table cells and the
 * over-budget warning appear only when the requested month is the current calendar month.
 * PrepareData must run before the datasets are built, because they read the fields it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.WebPortal.Code;
using Newtonsoft.Json;

// ReSharper disable InconsistentNaming

namespace TalleRex.WebPortal.Controllers.AzureDashboards
{
	public class AzureBurnRateChartController : ApiController
	{
	  /// <summary>
	  /// The datasets and the title table share these colours, so the bar beside each figure
	  /// matches its line.
	  /// </summary>
	  string _monthToDateBackgroundColor = "rgba(54, 162, 235, 0.2)";
	  string _monthToDateBorderColor = "rgba(54, 162, 235, 1)";
	  string _forecastBackgroundColor = "rgba(255, 99, 132, 0.2)";
	  string _forecastBorderColor = "rgba(255,99,132,1)";
	  string _budgetBorderColor = "rgba(255, 206, 86, 0.8)";

    /// <summary>
    /// PrepareData fills these on each request; each array has one slot per label, and slots
    /// without data stay null.
    /// </summary>
    List<string> _labels;
    object[] _monthToDateValues;
    object[] _forecastValues;
    object[] _budgetValues;

    bool _isCurrentMonth;

    // POST api/<controller>
    public object Post(int id, string month, string rgroups = "")
    {
      esMicrosoftOnlineServices es = new esMicrosoftOnlineServices();
      TalleRex.Portal.PortalUtils.ConfigureEnterpriseServerProxy(es);

      DateTime today = DateTime.Today; 
      // An empty month means today; otherwise GetWorkDate turns the text into a date, and its
      // year, month and day are sent to the server.
      DateTime period = string.IsNullOrEmpty(month) ? today : TalleRex.Portal.PortalUtils.GetWorkDate(month);
      
      rgroups = rgroups ?? "";
      // Resource groups arrive as one semicolon-separated string with empty pieces dropped, so
      // "a;;b;" gives two groups and null gives none.
      var resourceGroups = rgroups.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

      BurnRateData chartData = es.GetAzureBurnRateData(id, period.Year, period.Month, period.Day, false, resourceGroups);
      // Only a period in the same year and month as today counts as current; for example, asking
      // for March while today is in April gives false, so no forecast is drawn.
      _isCurrentMonth = (today.Year == period.Year && today.Month == period.Month);
      var needForecast = _isCurrentMonth;

      PrepareData(chartData);

      var datasets = needForecast ? new object[]
      {
        // MTD
        new 
        {
          label = "Month-to-date, " + chartData.Currency,
          backgroundColor = _monthToDateBackgroundColor,
          borderColor = _monthToDateBorderColor,
          pointRadius = 1,
          data = _monthToDateValues,
          steppedLine = true,
        },
        // FC
        new
        {
          label = "Forecast, "+ chartData.Currency,
          backgroundColor = _forecastBackgroundColor,
          borderColor = _forecastBorderColor,
          pointRadius = 1,
          data = _forecastValues,
          steppedLine = true,
        },
        // Buget
        new
        {
          label = "Budget, " + chartData.Currency,
          borderColor = _budgetBorderColor,
          pointRadius = 1,
          data = _budgetValues,
          fontSize = 0,
          fill = false
        }
      } : new object[]
      {
        new
        {
          label = "Month-to-date, " + chartData.Currency,
          backgroundColor = _monthToDateBackgroundColor,
          borderColor = _monthToDateBorderColor,
          pointRadius = 1,
          data = _monthToDateValues,
          steppedLine = true,
        },
        new
        {
          label = "Budget, "+ chartData.Currency,
          borderColor = _budgetBorderColor,
          pointRadius = 1,
          data = _budgetValues,
          fontSize = 0,
          fill = false
        }
      };

      var config = new
      {
        type = "line",
        data = new
        {
          labels = _labels.ToArray(),
          datasets
        },
        options = new
        {
          responsive = true,
          legend = new
          {
            position = "bottom",
            display = false
          },
          title = new
          {
            display = false,
            text = "Burn rate"
          },
          tooltips = new
          {
            mode = "index",
            intersect = false
          },
          hover = new
          {
            intersect = true
          },
          scales = new
          {
            xAxes = new object[]
            {
              new { display = true }
            },
            yAxes = new object[]
            {
              new
              {
                // Suggests a y-axis maximum 5% above the budget; a budget of 1000 gives 1050, so
                // the budget line sits below the top edge.
                ticks = new { suggestedMax = chartData.Budget * 1.05 },
                display = true
              }
            }
          }
        }
      };

      var legend = "";
      var chartTitle = BuildChartTitle(needForecast, chartData);
      // The warning compares the last forecast point with the budget; past months never get it
      // because needForecast is false.
      var water = needForecast && chartData.ForecastValues.Last() > chartData.Budget ? "You will go over budget" : "";

      return new
      {
        config,
        chartLegend = legend,
        chartTitle,
        warningMessage = water
      };
    }

    /// <summary>
    /// Builds a two-row table: the first row holds a colour bar and caption per series. The second
    /// holds the latest month-to-date value, the last forecast value and the budget, each formatted
    /// with N2 and followed by the currency. Forecast cells are left out when needForecast is
    /// false.
    /// </summary>
    private string BuildChartTitle(bool needForecast, BurnRateData chartData)
    {
      return
        "<table class='table-chbr'>" +
        "    <tr>" +
        $"        <td rowspan = '2' style = 'background-color: {_monthToDateBackgroundColor}; width: 5px;' />" +
        "        <td style = 'padding-right: 15px; padding-left: 5px;' > MONTH-TO-DATE </td>" +
        (needForecast ? $"        <td rowspan = '2' style = 'background-color: {_forecastBackgroundColor}; width: 5px;' />" : "") +
        (needForecast ? "        <td style = 'padding-right: 15px; padding-left: 5px;' > FORECAST </td>" : "") +
        $"        <td rowspan = '2' style = 'background-color: {_budgetBorderColor}; width: 5px;' />" +
        "        <td style = 'padding-right: 15px; padding-left: 5px;'> BUDGET </td>" +
        "    </tr>" +
        "    <tr>" +
        "         <td style = 'padding-right: 15px; padding-left: 5px;'>" +
        $"             <span style = 'font-size: 2em'> {chartData.MonthToDateValues.Last():N2} </span>" +
        $"             <span style = 'font-size: 1em'> {chartData.Currency} </span>" +
        "         </td>" +
        (needForecast ? "         <td style = 'padding-right: 15px; padding-left: 5px;'>" : "") +
        (needForecast ? $"             <span style = 'font-size: 2em'> {chartData.ForecastValues.Last():N2} </span>" : "") +
        (needForecast ? $"             <span style = 'font-size: 1em'> {chartData.Currency} </span>" : "") +
        (needForecast ? "         </td>" : "") +
        "         <td style = 'padding-right: 15px; padding-left: 5px;'>" +
        $"             <span style = 'font-size: 2em' > {chartData.Budget:N2} </span>" +
        $"             <span style = 'font-size: 1em' > {chartData.Currency} </span>" +
        "         </td>" +
        "     </tr>" +
        "</table>";
    }

    /// <summary>
    /// The period runs from BillingPeriodStartDate to the day before the same date next month. The
    /// labels start with an empty entry, then one M/d label per day, so a start on the 1st of a
    /// 30-day month gives 31 slots.
    /// </summary>
    private void PrepareData(BurnRateData chartData)
    {
      DateTime startDate = chartData.BillingPeriodStartDate;
      DateTime endDate = startDate.AddMonths(1).AddDays(-1);

      _labels = new List<string> { "" };
      for (DateTime date = startDate; date <= endDate; date = date.AddDays(1))
      {
        _labels.Add($"{date:M/d}");
      }

      _monthToDateValues = new object[_labels.Count];
      _forecastValues = new object[_labels.Count];
      _budgetValues = new object[_labels.Count];

      for (int index = 0; index < chartData.MonthToDateValues.Count; index++)
      {
        _monthToDateValues[index] = Math.Round(chartData.MonthToDateValues[index], 4);
        // The budget is repeated for each slot that has an actual value, so the budget line covers
        // those days.
        _budgetValues[index] = chartData.Budget;
      }

      // The forecast starts at the index of the last actual value, so its first point overlaps the
      // last month-to-date point; with 10 actual values the forecast fills indices 9 onward.
      var lastIndex = chartData.MonthToDateValues.Count - 1;
      if (chartData.ForecastValues.Count > 0)
      {
        for (int index = 0; index < chartData.ForecastValues.Count; index++)
        {
          _forecastValues[index + lastIndex] = Math.Round(chartData.ForecastValues[index], 4);
          _budgetValues[index + lastIndex] = chartData.Budget;
        }
      }
    }
  }
}
