using System.Linq;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.Reports
{
	/// <summary>
	/// Makes a name (a user name, an organization name) safe as one segment of a blob path: path
	/// separators, characters that URLs reserve and control characters become '_', and the trailing
	/// dots and spaces blob storage does not keep are trimmed.
	/// </summary>
	public static class BlobPathSegmentSanitizer
	{
		private const string UnsafeCharacters = "/\\?#%\"<>|:*";

		public static string Sanitize(string segment)
		{
			StringBuilder sb = new StringBuilder(segment.Length);
			foreach (char c in segment.Trim())
			{
				sb.Append(char.IsControl(c) || UnsafeCharacters.Contains(c) ? '_' : c);
			}

			return sb.ToString().TrimEnd('.', ' ');
		}
	}
}
