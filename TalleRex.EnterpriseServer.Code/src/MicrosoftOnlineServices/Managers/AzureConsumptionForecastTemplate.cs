using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers
{
    public abstract class AzureConsumptionForecastTemplate
    {
        public double[] GetForecastData(int year, int month, int startBillingDay, double[] consumedDataStartedFromZero)
        {
            var firstDayOfNextPeriod = new DateTime(year, month, startBillingDay);

            // Days in the period including both ends, minus the days already known, e.g. 31 + 1 -
            // 10 = 22.
            var horizon = (firstDayOfNextPeriod.AddMonths(1) - firstDayOfNextPeriod).Days + 1 -
                          consumedDataStartedFromZero.Length;

            if (horizon < 0) return Array.Empty<double>();

            // Counts every non-positive value, not only the leading ones.
            var zerosData = consumedDataStartedFromZero.Count(z => !(z > 0));

            // Keeps one zero before the first positive day, e.g. [0,0,0,1,3] becomes [0,1,3].
            var inputData = zerosData == consumedDataStartedFromZero.Length
                ? consumedDataStartedFromZero
                : consumedDataStartedFromZero.Skip(zerosData - 1).Take(consumedDataStartedFromZero.Length - zerosData + 1)
                    .ToArray();

            List<double> result;
            // in case there were just too small data - we may provide wrong result for future data (decreased line that is not correct behavior)
            if (inputData.Length > 2)
            {
                // similar forecast with smaller data - line will be bigger
                horizon++;
                // Dropping the last point and forecasting one extra day makes result[0] a
                // prediction for the last known day, so it can be checked against the actual
                // value.
                var reducedInitData = inputData.Take(inputData.Length - 1).ToArray();
                result = GenerateForecast(reducedInitData, horizon).ToList();

                // still wrong result - take initial data, but start from last data as initial
                if (result.First() < inputData.Last())
                {
                    // Restores the original horizon. Putting the actual last value first keeps the
                    // length at horizon + 1, the same as the other branch.
                    result = GenerateForecast(inputData, --horizon).ToList();
                    result.Insert(0, 0);
                    result[0] = inputData.Last();
                }
            }
            else
            {
                result = GenerateForecast(inputData, horizon).ToList();
                result.Insert(0, 0);
                result[0] = inputData.Last();
            }

            // Cumulative usage can't fall, so no value goes below the amount already used.
            for (var i = 0; i < result.Count; i++)
                result[i] = Math.Max(result[i], consumedDataStartedFromZero.Last());
            return result.ToArray();
        }

        protected abstract double[] GenerateForecast(double[] initData, int horizon);
    }
}
