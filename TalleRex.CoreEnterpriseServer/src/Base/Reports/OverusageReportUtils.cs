/*
 * Helpers that read report values leniently, falling back to a default when text fails to parse or
 * a column is absent.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Reports
{
	using System.Data;

	public static class OverusageReportUtils
	{
		public static long GetLongValueOrDefault(string value, long detaultValue)
		{
			long result = 0;

			if (!long.TryParse(value, out result))
			{
				result = detaultValue;
			}

			// Maps -1 to long.MaxValue, so the input "-1" returns 9223372036854775807, and so does
			// an unparsable input whose default is -1.
			if (result == -1)
			{
				result = long.MaxValue;
			}

			return result;
		}

		public static string GetStringOrDefault(DataRow dr, string column, string defaultValue)
		{
			string result = defaultValue;

			// Returns the default only when the column is missing; a column that is present is
			// read through ToString.
			if (dr.Table.Columns.Contains(column))
			{
				result = dr[column].ToString();
			}

			return result;
		}
	}
}
