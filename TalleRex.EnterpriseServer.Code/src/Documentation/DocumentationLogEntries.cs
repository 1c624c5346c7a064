/*
 * Builds the fixed English text written to the documentation audit logs for passwords, notes, tags
 * and authorization changes. It also wraps log writes so that a failed write is reported through
 * the task manager rather than thrown to the caller. Descriptions and tag names are passed through
 * Truncate with MaxNameLength before quoting. Note text is first converted from HTML to plain
 * text, and notes needing authorization are named only by id.
 */
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Documentation
{
	/// <summary>Plain descriptive text for every Documentation log entity.</summary>
	internal static class DocumentationLogEntries
	{
		private const int MaxNameLength = 200;

		public const string PasswordDisabled = "Password was disabled";
		public const string PasswordEnabled = "Password was enabled";
		public const string CertificateDisabled = "Certificate was disabled";
		public const string CertificateEnabled = "Certificate was enabled";

		public static string PasswordCreatedAndLinked(string description) => "Password \"" + description.Truncate(MaxNameLength) + "\" was created and linked";

		public static string NoteCreatedAndLinked(int noteId, string text, bool requiresAuthorization) => NoteName(noteId, text, requiresAuthorization) + " was created and linked";

		public static string PasswordLinked(string description) => "Password \"" + description.Truncate(MaxNameLength) + "\" was linked";

		public static string PasswordUnlinked(string description) => "Password \"" + description.Truncate(MaxNameLength) + "\" was unlinked";

		public static string NoteLinked(int noteId, string text, bool requiresAuthorization) => NoteName(noteId, text, requiresAuthorization) + " was linked";

		public static string NoteUnlinked(int noteId, string text, bool requiresAuthorization) => NoteName(noteId, text, requiresAuthorization) + " was unlinked";

		public static string TagAdded(string name, string type) => $"Tag \"{name.Truncate(MaxNameLength)}\" ({type}) was added";

		public static string TagRemoved(string name, string type) => $"Tag \"{name.Truncate(MaxNameLength)}\" ({type}) was removed";

		/// <summary>
		/// Names a note in a log line. A note that requires authorization is named by id alone, so
		/// its text is never put into the log. Otherwise the plain text is quoted, falling back to
		/// the id when that text is empty or whitespace. For example, note 7 requiring
		/// authorization gives "Note 7 (requires authorization)".
		/// </summary>
		public static string NoteName(int noteId, string text, bool requiresAuthorization)
		{
			if (requiresAuthorization)
				return $"Note {noteId} (requires authorization)";

			string plain = NoteText(text);
			return string.IsNullOrWhiteSpace(plain)
				? $"Note {noteId}"
				: "Note \"" + plain.Truncate(MaxNameLength) + "\"";
		}

		/// <summary>
		/// Newlines are replaced with spaces so that multi-line note text fits inside a single
		/// quoted entry.
		/// </summary>
		public static string NoteText(string text) => EmailTriageRules.HtmlToText(text).Replace('\n', ' ');

		/// <summary>
		/// Only the new value is passed, and the old value is taken to be its opposite. So true
		/// yields "No to Yes".
		/// </summary>
		public static string RequiresAuthorizationChanged(bool required) => required
			? "Requires Authorization changed from No to Yes"
			: "Requires Authorization changed from Yes to No";

		/// <summary>
		/// Runs the log write and catches any exception, reporting it with a fixed message. This
		/// keeps a failed log entry from failing the operation that was being logged.
		/// </summary>
		public static void TryLog(ITaskManager taskManager, Action work)
		{
			try
			{
				work();
			}
			catch (Exception ex)
			{
				taskManager.WriteError(ex, "Failed to write documentation log");
			}
		}
	}
}
