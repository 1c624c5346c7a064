/*
 * Encodes SharePointOnlineErrorKind values as strings with a "SharePointOnline." prefix and
 * decodes them back. Decoding returns null for anything that isn't such a string naming a defined
 * kind.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline
{
	public static class SharePointOnlineErrorKindWire
	{
		public const string Family = "SharePointOnline";
		private const string Prefix = Family + ".";

		public static string ToWireValue(this SharePointOnlineErrorKind kind)
		{
			return Prefix + kind;
		}

		public static SharePointOnlineErrorKind? TryParseWireValue(string wireValue)
		{
			if (string.IsNullOrEmpty(wireValue) || !wireValue.StartsWith(Prefix, StringComparison.Ordinal))
				return null;

			SharePointOnlineErrorKind kind;
			// Enum.TryParse also accepts digits, so "SharePointOnline.7" parses. IsDefined then
			// rejects numbers with no named member, and comma-joined combinations.
			return Enum.TryParse(wireValue.Substring(Prefix.Length), out kind) && Enum.IsDefined(typeof(SharePointOnlineErrorKind), kind)
				? kind
				: (SharePointOnlineErrorKind?)null;
		}
	}
}
