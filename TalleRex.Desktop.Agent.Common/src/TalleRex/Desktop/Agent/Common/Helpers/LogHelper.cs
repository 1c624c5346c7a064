/*
 * Adds an Ellipsis extension that shortens an object's text for log output.
 */
namespace TalleRex.Desktop.Agent.Common.Helpers
{
	public static class LogHelper
	{
		public static string Ellipsis(this object obj, int length = 10)
		{
			var str = obj?.ToString();
			if (str != null && str.Length > length)
				return str.Substring(0, length) + "...";
			return str;
		}
	}
}
