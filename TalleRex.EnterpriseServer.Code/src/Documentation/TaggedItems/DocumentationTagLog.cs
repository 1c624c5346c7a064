/*
 * Writes audit-log entries when a tag is added to or removed from a note, password or certificate.
 * Both public methods go through Write. A note–password link is recorded in both the note's log
 * and the password's log, each side looking up the other's description or text. Other tags are
 * logged only on the linked item's own log, and only for tag types that have a display name. Each
 * write runs through DocumentationLogEntries.TryLog, so its failures are reported to the task
 * manager rather than thrown.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Documentation.Certificate;
using TalleRex.EnterpriseServer.Code.Documentation.Notes;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Documentation.TaggedItems
{
	public class DocumentationTagLog : IDocumentationTagLog
	{
		private readonly ITaskManager _taskManager;
		private readonly SecurityContext _securityContext;
		private readonly Defer<INotesController> _notesController;
		private readonly Defer<IPasswordsController> _passwordsController;
		private readonly Defer<INotesLogController> _notesLogController;
		private readonly Defer<IPasswordsLogController> _passwordsLogController;
		private readonly Defer<ICertificatesLogController> _certificatesLogController;

		public DocumentationTagLog(
			ITaskManager taskManager,
			SecurityContext securityContext,
			Defer<INotesController> notesController,
			Defer<IPasswordsController> passwordsController,
			Defer<INotesLogController> notesLogController,
			Defer<IPasswordsLogController> passwordsLogController,
			Defer<ICertificatesLogController> certificatesLogController)
		{
			_taskManager = taskManager;
			_securityContext = securityContext;
			_notesController = notesController;
			_passwordsController = passwordsController;
			_notesLogController = notesLogController;
			_passwordsLogController = passwordsLogController;
			_certificatesLogController = certificatesLogController;
		}

		public void TagAdded(TagType tagType, int tagTypeId, string tagName, LinkedItemType linkedItemType, int linkedItemId)
			=> Write(true, tagType, tagTypeId, tagName, linkedItemType, linkedItemId);

		public void TagRemoved(TagType tagType, int tagTypeId, string tagName, LinkedItemType linkedItemType, int linkedItemId)
			=> Write(false, tagType, tagTypeId, tagName, linkedItemType, linkedItemId);

		private void Write(bool added, TagType tagType, int tagTypeId, string tagName, LinkedItemType linkedItemType, int linkedItemId)
		{
			// A note/password relationship is recorded on both sides.
			if (tagType == TagType.NotesPassword && linkedItemType == LinkedItemType.Note)
			{
				// Here the linked item is the note and the tag id is the password.
				WriteLink(added, linkedItemId, tagTypeId);
				return;
			}

			if (tagType == TagType.TagsPassword && linkedItemType == LinkedItemType.Password)
			{
				// Here the tag id is passed as the note id and the linked item as the password.
				WriteLink(added, tagTypeId, linkedItemId);
				return;
			}

			string typeName = TagTypeName(tagType);
			// Tag types without a display name, such as Business or NotSet, produce no log entry
			// at all.
			if (typeName == null) return;

			// Falls back to the type and id when no name is given. For example, a Device tag with
			// id 12 and a blank name is logged as "Device 12".
			string name = string.IsNullOrWhiteSpace(tagName) ? $"{typeName} {tagTypeId}" : tagName;
			string comment = added
				? DocumentationLogEntries.TagAdded(name, typeName)
				: DocumentationLogEntries.TagRemoved(name, typeName);

			// Linked item types other than note, password and certificate are silently not logged.
			switch (linkedItemType)
			{
				case LinkedItemType.Note:
					// The deferred controller's Value is read inside the lambda, so any exception
					// it raises is also caught by TryLog.
					DocumentationLogEntries.TryLog(_taskManager, () => _notesLogController.Value.AddNoteLog(Actor(), linkedItemId, DateTime.UtcNow, comment));
					break;
				case LinkedItemType.Password:
					DocumentationLogEntries.TryLog(_taskManager, () => _passwordsLogController.Value.AddPasswordLog(Actor(), linkedItemId, DateTime.UtcNow, comment));
					break;
				case LinkedItemType.Certificate:
					DocumentationLogEntries.TryLog(_taskManager, () => _certificatesLogController.Value.AddCertificateLog(Actor(), linkedItemId, DateTime.UtcNow, comment));
					break;
			}
		}

		/// <summary>
		/// The two sides are written in separate TryLog calls. A failure on the note side, such as
		/// the password lookup throwing, does not stop the password side from being written.
		/// </summary>
		private void WriteLink(bool added, int noteId, int passwordId)
		{
			DocumentationLogEntries.TryLog(_taskManager, () =>
			{
				// A null password description is logged as an empty quoted name.
				string passwordDescription = _passwordsController.Value.GetPasswordById(passwordId).Description ?? string.Empty;
				_notesLogController.Value.AddNoteLog(Actor(), noteId, DateTime.UtcNow,
					added ? DocumentationLogEntries.PasswordLinked(passwordDescription) : DocumentationLogEntries.PasswordUnlinked(passwordDescription));
			});

			DocumentationLogEntries.TryLog(_taskManager, () =>
			{
				// The note's IsPrivate flag is passed as requiresAuthorization, so a private note
				// appears in the password log by id only.
				Note note = _notesController.Value.GetNoteById(noteId);
				string noteText = note.NoteText ?? string.Empty;
				_passwordsLogController.Value.AddPasswordLog(Actor(), passwordId, DateTime.UtcNow,
					added ? DocumentationLogEntries.NoteLinked(noteId, noteText, note.IsPrivate) : DocumentationLogEntries.NoteUnlinked(noteId, noteText, note.IsPrivate));
			});
		}

		/// <summary>
		/// Every entry is attributed to the user of the current security context.
		/// </summary>
		private int Actor() => _securityContext.User.UserId;

		/// <summary>
		/// The returned name appears in parentheses in the log entry. Assets becomes the singular
		/// "Asset" and PeerAccess becomes "Peer".
		/// </summary>
		private static string TagTypeName(TagType tagType)
		{
			switch (tagType)
			{
				case TagType.User: return "User";
				case TagType.Device: return "Device";
				case TagType.Location: return "Location";
				case TagType.Assets: return "Asset";
				case TagType.PeerAccess: return "Peer";
				default: return null;
			}
		}
	}
}
