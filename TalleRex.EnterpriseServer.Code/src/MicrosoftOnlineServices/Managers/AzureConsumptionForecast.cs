/*
 * Two forecast strategies extend a day-by-day series by `horizon` values, starting the day after
 * its last point. One fits a least-squares line, and the other carries on the average rise between
 * the first and last points.
 */
using System.Linq;
using MathNet.Numerics;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers
{
    public class AzureConsumptionForecastLine : AzureConsumptionForecastTemplate
    {
        protected override double[] GenerateForecast(double[] initData, int horizon)
        {
            var result = new double[horizon];
            var xs = new double[initData.Length];
            // Day indexes 0..n-1 act as x, so the points are taken as evenly spaced.
            for (var i = 0; i < xs.Length; i++) xs[i] = i;

            var ts = Fit.Line(xs, initData);

            var first = ts.Item1;
            var second = ts.Item2;
            // Fit.Line gives (intercept, slope), and x continues from n. For example, [1,3,5]
            // gives 1 + 2x, so horizon 2 yields 7 and 9.
            for (var i = 0; i < result.Length; i++) result[i] = first + second * (initData.Length + i);

            return result;
        }
    }

    public class AzureConsumptionForecastSimple : AzureConsumptionForecastTemplate
    {
        protected override double[] GenerateForecast(double[] initData, int horizon)
        {
            var result = new double[horizon];

            // First() and Last() throw on an empty array.
            var firstData = initData.First();
            var lastData = initData.Last();

            double count = initData.Length - 1;
            // Average daily rise from first to last point, e.g. [2,5,8] gives 3 and a forecast of
            // 11, 14; one point gives no rise.
            var linePerDay = count > 0 ? (lastData - firstData) / count : 0;
            for (var i = 0; i < horizon; i++) result[i] = lastData + (i + 1) * linePerDay;

            return result;
        }
    }
}
