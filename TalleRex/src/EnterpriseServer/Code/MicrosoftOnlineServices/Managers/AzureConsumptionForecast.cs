using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers
{
    /// <summary>
    /// Builds a month-end forecast; subclasses supply the projection from past values.
    /// </summary>
    public abstract class AzureConsumptionForecastTemplate
    {
        /// <summary>
        /// Generate forecast array
        /// </summary>
        protected abstract double[] GenerateForecast(double[] initData, int horizon);

        /// <summary>
        /// If there is only one value in consumedDataStartedFromZero it will not show it on chart. Call this function to
        /// generate forecast line, the actual value will be at index 0.
        /// </summary>
        public double[] GetForecastData(int year, int month, int startBillingDay, double[] consumedDataStartedFromZero)
        {
            var startDate = new DateTime(year, month, startBillingDay);
            // Example: start 10 Jan gives 31 days, +1, minus 12 known values, horizon 20.
            int horizon = (startDate.AddMonths(1) - startDate).Days + 1 - consumedDataStartedFromZero.Length; // +1 to create forecasts for today but at index 0
            // More data than days in the billing month yields an empty forecast.
            if (horizon < 0)
            {
                return new double[]{};
            }

            // Counts non-positive values; assumes they are leading zeros before consumption began.
            int actualDataStartIdx = consumedDataStartedFromZero.Where(z => !(z > 0)).Count();
            // Keeps the last zero as a starting point so the trend begins at zero.
            double[] actualData = actualDataStartIdx == consumedDataStartedFromZero.Length
                ? consumedDataStartedFromZero
                : consumedDataStartedFromZero.Skip(actualDataStartIdx - 1).Take(consumedDataStartedFromZero.Length - actualDataStartIdx + 1).ToArray();

            List<double> forecastData;
            // With over two points, project from all but the last and check against it.
            if (actualData.Length > 2)
            {
                horizon++;
                var noLastItem = actualData.Take(actualData.Length - 1).ToArray();
                forecastData = GenerateForecast(noLastItem, horizon).ToList();
                // If that projection starts below the real last value, refit including it and
                // anchor index 0 to it.
                if (forecastData.First() < actualData.Last())
                {
                    forecastData = GenerateForecast(actualData, --horizon).ToList();
                    forecastData.Insert(0, 0);
                    forecastData[0] = actualData.Last();
                }
            }
            else
            {
                // Two or fewer points: fit all and put the actual last value at index 0.
                forecastData = GenerateForecast(actualData, horizon).ToList();
                forecastData.Insert(0, 0);
                forecastData[0] = actualData.Last();
            }

            // Cumulative spend never falls, so no forecast point may be below the latest value.
            for (int i = 0; i < forecastData.Count; i++)
            {
                forecastData[i] = Math.Max(forecastData[i], consumedDataStartedFromZero.Last());
            }

            return forecastData.ToArray();
        }
    }

    /// <summary>
    /// Projects by the average step between the first and last value.
    /// </summary>
    public class AzureConsumptionForecastSimple : AzureConsumptionForecastTemplate
    {
        /// <summary>
        /// Generate forecast array
        /// </summary>
        protected override double[] GenerateForecast(double[] initData, int horizon)
        {
            var result = new double[horizon];
            var firstData = initData.First();
            var lastData = initData.Last();
            var len = initData.Length - 1;
            // Example: 0 to 30 over 4 values gives 10 per step; one value gives no step.
            var incrementData = len > 0 ? (lastData - firstData) / len : 0;

            for (int i = 0; i < horizon; ++i)
            {
                result[i] = lastData + (i + 1) * incrementData;
            }

            return result;
        }
    }

    /// <summary>
    /// Projects along a least-squares straight line fitted to index versus value.
    /// </summary>
    public class AzureConsumptionForecastLine : AzureConsumptionForecastTemplate
    {
        /// <summary>
        /// Generate forecast array
        /// </summary>
        protected override double[] GenerateForecast(double[] initData, int horizon)
        {
            var result = new double[horizon];
            var x = new double[initData.Length];
            for (int i = 0; i < x.Length; i++)
            {
                x[i] = i;
            }

            double a, b; // y = a + b * x
            var p = Fit.Line(x, initData);
            a = p.Item1; // intercept - aka the value of f(x) where x = 0
            b = p.Item2; // slope - aka Gradient
            for (int i = 0; i < result.Length; i++)
            {
                // Continues x from initData.Length, the first index after the data.
                result[i] = a + b * (initData.Length + i);
            }

            return result;
        }
    }
}
