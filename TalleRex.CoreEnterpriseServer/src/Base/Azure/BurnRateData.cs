/*
 * Chart data for one billing period's spend: month-to-date and forecast series for values, margins
 * and external-cost margins, together with the budget, currency and a systemwide limit.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.Azure
{
    public class BurnRateData
    {
        public DateTime BillingPeriodStartDate { get; set; }
        public List<double> MonthToDateValues { get; set; }
        public List<double> ForecastValues { get; set; }

        public List<double> MonthToDateMargins { get; set; }
        public List<double> ForecastMargins { get; set; }

        public List<double> ExtCostMargins { get; set; }
        public List<double> ForecastExtCostMargins { get; set; }

        public double Budget { get; set; }
        public string Currency { get; set; }

        public double SystemwideLimit { get; set; }

        /// <summary>
        /// Every list starts empty rather than null, so callers can Add to them and enumerate them
        /// without null checks.
        /// </summary>
        public BurnRateData()
        {
            MonthToDateValues = new List<double>();
            ForecastValues = new List<double>();
            MonthToDateMargins = new List<double>();
            ForecastMargins = new List<double>();
            ExtCostMargins = new List<double>();
            ForecastExtCostMargins = new List<double>();
        }
    }
}
