/*
 * Helpers for reading overusage report values. One parses a numeric limit in which -1 means
 * unlimited. The other reads a DataRow column only if the column exists.
 */
namespace TalleRex.EnterpriseServer.Base.Reports;

public static class OverusageReportUtils
{
    /// <summary>
    /// Input that fails to parse, including null, falls back to the default, and then -1 from
    /// either source becomes long.MaxValue. For example, "-1" gives long.MaxValue, and "abc" with
    /// default 5 gives 5.
    /// </summary>
    public static long GetLongValueOrDefault(string value, long detaultValue)
    {
        long longValue = 0;
        if (!long.TryParse(value, out longValue))
        {
            longValue = detaultValue;
        }

        if (longValue == -1) // -1 means no limit
        {
            longValue = long.MaxValue;
        }

        return longValue;
    }

    public static string GetStringOrDefault(global::System.Data.DataRow dr, string column, string defaultValue)
    {
        string value = defaultValue;
        // Checking for the column first avoids the ArgumentException a missing column would raise;
        // a DBNull value becomes an empty string through ToString.
        if (dr.Table.Columns.Contains(column))
        {
            value = dr[column].ToString();
        }
        return value;
    }
}
