/*
 * Summarises a window of samples. Null or empty input gives 0.0 from every method, and Percentile
 * sorts a copy before interpolating between neighbouring ranks.
 */
namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;

/// <summary>
/// Averages, maxima and linearly interpolated percentiles over aggregation windows.
/// </summary>
public static class PercentileHelper
{
    public static double Average(IReadOnlyList<double> values)
    {
        return values == null || values.Count == 0 ? 0.0 : values.Average();
    }

    public static double Max(IReadOnlyList<double> values)
    {
        return values == null || values.Count == 0 ? 0.0 : values.Max();
    }

    public static double Percentile(IReadOnlyList<double> values, double percentile)
    {
        if (values == null || values.Count == 0)
        {
            return 0.0;
        }
        var sorted = values.OrderBy(v => v).ToList();
        if (sorted.Count == 1)
        {
            return sorted[0];
        }

        // The rank runs from 0 to Count - 1. Example: p95 over 11 values gives a rank of 9.5, the
        // midpoint between the tenth and eleventh sorted values.
        double rank = (percentile / 100.0) * (sorted.Count - 1);
        int lower = (int)Math.Floor(rank);
        int upper = (int)Math.Ceiling(rank);
        if (lower == upper)
        {
            return sorted[lower];
        }
        return sorted[lower] + ((sorted[upper] - sorted[lower]) * (rank - lower));
    }
}
