/*
 * Copies one customer's passwords and/or notes to another customer, re-creates their tags against
 * the destination's own resources, and can delete the copied originals. DoWorkAsync reads and
 * validates the task parameters, then runs CopyPasswords and CopyNotesAsync, which fill maps from
 * source id to new id. After both copies finish, RelinkTagsAsync uses those maps and name indexes
 * built from both customers' organization users, devices, locations and assets. Items skipped as
 * duplicates are neither copied nor removed. A one-time schedule is deleted when the run ends,
 * whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.AssetManager;
using TalleRex.EnterpriseServer.Code.Documentation.Notes;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	/// <summary>
	/// Controllers are held as Defer wrappers and reached through .Value at each call.
	/// </summary>
	public class CopyDataBetweenCustomersTask : SchedulerTask
	{
		private readonly ITaskManager _taskManager;
		private readonly Defer<IPasswordsController> _passwordsController;
		private readonly Defer<INotesController> _notesController;
		private readonly Defer<ISchedulerController> _schedulerController;
		private readonly Defer<IUserController> _userController;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IWindowsAgentController> _windowsAgentController;
		private readonly Defer<IAssetManagerController> _assetManagerController;
		private readonly Defer<ITaggedItemsController> _taggedItemsController;

		public CopyDataBetweenCustomersTask(
			ITaskManager taskManager,
			Defer<IPasswordsController> passwordsController,
			Defer<INotesController> notesController,
			Defer<ISchedulerController> schedulerController,
			Defer<IUserController> userController,
			Defer<IOrganizationController> organizationController,
			Defer<IWindowsAgentController> windowsAgentController,
			Defer<IAssetManagerController> assetManagerController,
			Defer<ITaggedItemsController> taggedItemsController)
		{
			_taskManager = taskManager;
			_passwordsController = passwordsController;
			_notesController = notesController;
			_schedulerController = schedulerController;
			_userController = userController;
			_organizationController = organizationController;
			_windowsAgentController = windowsAgentController;
			_assetManagerController = assetManagerController;
			_taggedItemsController = taggedItemsController;
		}

		public override async Task DoWorkAsync()
		{
			_taskManager.Write("Start CopyDataBetweenCustomersTask");
			// Read before the try block because the finally block needs the schedule type and id
			// to delete one-time schedules.
			ScheduleInfo schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

			try
			{
				var parameters = _taskManager.TopTask;
				// GetIntParam yields 0 for a missing or non-numeric value, so the check below also
				// catches an unselected customer.
				int sourceUserId = GetIntParam("SOURCE_CUSTOMER_ID");
				int destinationUserId = GetIntParam("DESTINATION_CUSTOMER_ID");
				// GetBoolParam yields false for a missing value or any text other than a boolean
				// literal.
				bool copyPasswords = GetBoolParam("COPY_PASSWORDS");
				bool copyNotes = GetBoolParam("COPY_NOTES");
				bool removeFromSource = GetBoolParam("REMOVE_FROM_SOURCE");
				// Passed on as the acting user when password values are read.
				int actorId = parameters.EffectiveUserId;

				if (sourceUserId <= 0 || destinationUserId <= 0)
				{
					_taskManager.WriteError("Source and destination customers must be selected.");
					return;
				}

				if (sourceUserId == destinationUserId)
				{
					_taskManager.WriteError("Source and destination customers must be different.");
					return;
				}

				if (!copyPasswords && !copyNotes)
				{
					_taskManager.WriteWarning("Neither Passwords nor Notes selected. Nothing to do.");
					return;
				}

				// Both users are loaded before either is checked, so a missing source is reported
				// ahead of a missing destination.
				var sourceUser = _userController.Value.GetUser(sourceUserId);
				var destinationUser = _userController.Value.GetUser(destinationUserId);
				if (sourceUser is null)
				{
					_taskManager.WriteError($"Source customer (UserId {sourceUserId}) was not found.");
					return;
				}
				if (destinationUser is null)
				{
					_taskManager.WriteError($"Destination customer (UserId {destinationUserId}) was not found.");
					return;
				}

				_taskManager.Write($"Source: {sourceUser.Username} (UserId {sourceUserId}); " +
					$"Destination: {destinationUser.Username} (UserId {destinationUserId}); " +
					$"Passwords: {copyPasswords}; Notes: {copyNotes}; RemoveFromSource: {removeFromSource}");

				// The lists and maps start empty so relinking and removal work when only one kind
				// is selected; RelinkTagsAsync returns at once when both lists are empty.
				var copiedPasswords = new List<CopiedItem>();
				var copiedNotes = new List<CopiedItem>();
				// Source id to new id maps, filled during copying and read during relinking to
				// rewrite password/note cross-reference tags.
				var passwordIdMap = new Dictionary<int, int>();
				var noteIdMap = new Dictionary<int, int>();

				if (copyPasswords)
					copiedPasswords = CopyPasswords(sourceUserId, destinationUserId, actorId, passwordIdMap);

				if (copyNotes)
					copiedNotes = await CopyNotesAsync(sourceUserId, destinationUserId, actorId, noteIdMap);

				// Runs only after both copies so a password tagged with a note, or the reverse,
				// finds the new id in the map.
				await RelinkTagsAsync(sourceUserId, destinationUserId,
					copiedPasswords, copiedNotes, passwordIdMap, noteIdMap);

				// Only items in the copied lists are deleted, so duplicates skipped during copying
				// stay in the source. Any exception before this point leaves the source untouched.
				if (removeFromSource)
				{
					if (copyPasswords)
						RemovePasswords(copiedPasswords.Select(c => c.SourceId).ToList());
					if (copyNotes)
						RemoveNotes(copiedNotes.Select(c => c.SourceId).ToList());
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown to the caller; every other exception is logged and
				// swallowed, so the task ends normally.
				throw;
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
			}
			finally
			{
				// Also runs after the early returns above, so a one-time schedule is removed even
				// when validation fails.
				if (schedule.ScheduleType == ScheduleType.OneTime)
					_schedulerController.Value.DeleteSchedule(schedule.ScheduleId);

				_taskManager.Write("End CopyDataBetweenCustomersTask");
			}
		}

		/// <summary>
		/// Loads every source password as one page of size int.MaxValue and seeds a set with the
		/// destination's descriptions, null counted as empty. The comparison is ordinal, so "VPN"
		/// and "vpn" are different. Each copied description joins the set, so two source passwords
		/// both described "VPN" yield one copy and one skip.
		/// </summary>
		private List<CopiedItem> CopyPasswords(int sourceUserId, int destinationUserId, int actorId,
			Dictionary<int, int> passwordIdMap)
		{
			var copied = new List<CopiedItem>();
			var sourcePasswords = _passwordsController.Value
				.GetPasswordsPaged(sourceUserId, "Description", null, "Description", 0, int.MaxValue, null,
					false, false).Items;
			var existingDescriptions = new HashSet<string>(
				_passwordsController.Value.GetPasswordsPaged(destinationUserId, "Description", null,
					"Description", 0, int.MaxValue, null, false, false).Items
					.Select(p => p.Description ?? string.Empty),
				StringComparer.Ordinal);

			_taskManager.Write($"Passwords to copy: {sourcePasswords.Length}");
			foreach (var summary in sourcePasswords)
			{
				// The full record is read for each summary to get tags, flags, dates and authors.
				var password = _passwordsController.Value.GetPasswordById(summary.Id);

				if (!existingDescriptions.Add(password.Description ?? string.Empty))
				{
					_taskManager.WriteWarning($"Skipped password {summary.Id} ('{password.Description}'): " +
						"destination customer already has a password with the same description. " +
						"Not copied and not removed from source - move it manually if required.");
					continue;
				}

				// The value is read with the acting user and a message format holding a {0}
				// placeholder.
				string passwordValue = _passwordsController.Value.GetPasswordValueById(
					summary.Id, actorId, "Password value copied to another customer (version: {0})");

				// Only free-text tags go in at creation; resource and cross-reference tags are
				// added later by RelinkTagsAsync.
				var freeTags = ToFreeTagModels(password.TagItemModels);
				// The copy keeps the original created/updated dates and authors rather than the
				// task's own.
				int newId = _passwordsController.Value.AddPassword(password.Description, password.IsPrivate,
					destinationUserId, freeTags, LinkedItemType.Password,
					password.CreatedDate, password.UpdatedDate, password.CreatedBy, password.UpdatedBy,
					passwordValue, password.NotifyOnAccess);

				// The MFA secret is copied onto the new id only when one exists and is non-empty.
				if (_passwordsController.Value.IsMfaSecretKeyExistsByPasswordId(summary.Id,
					PasswordRequestType.EnableMsa))
				{
					string mfaSecretKey = _passwordsController.Value
						.GetMfaSecretKeyByPasswordId(summary.Id, PasswordRequestType.EnableMsa);
					if (!string.IsNullOrEmpty(mfaSecretKey))
						_passwordsController.Value.UpdateMfaSecretKey(newId, mfaSecretKey);
				}

				// Recorded only for copied items, so references to skipped passwords cannot be
				// relinked.
				passwordIdMap[summary.Id] = newId;
				copied.Add(new CopiedItem { SourceId = summary.Id, NewId = newId,
					SourceTags = password.TagItemModels });
				_taskManager.Write($"Copied password {summary.Id} -> {newId}");
			}
			return copied;
		}

		/// <summary>
		/// Same pattern as CopyPasswords, with duplicates detected by exact ordinal note text. Each
		/// AddNote call is awaited before the next note starts.
		/// </summary>
		private async Task<List<CopiedItem>> CopyNotesAsync(int sourceUserId, int destinationUserId, int actorId,
			Dictionary<int, int> noteIdMap)
		{
			var copied = new List<CopiedItem>();
			var sourceNotes = _notesController.Value
				.GetNotesPaged(sourceUserId, "Note", null, "Note", 0, int.MaxValue, null, false).Items;
			var existingNoteTexts = new HashSet<string>(
				_notesController.Value.GetNotesPaged(destinationUserId, "Note", null, "Note", 0,
					int.MaxValue, null, false).Items
					.Select(n => n.NoteText ?? string.Empty),
				StringComparer.Ordinal);

			_taskManager.Write($"Notes to copy: {sourceNotes.Length}");
			foreach (var summary in sourceNotes)
			{
				var note = _notesController.Value.GetNoteById(summary.Id);

				// Adding the text also blocks a second source note with identical text from being
				// copied.
				if (!existingNoteTexts.Add(note.NoteText ?? string.Empty))
				{
					_taskManager.WriteWarning($"Skipped note {summary.Id}: " +
						"destination customer already has a note with the same text. " +
						"Not copied and not removed from source - move it manually if required.");
					continue;
				}

				var freeTags = ToFreeTagModels(note.TagItemModels);
				int newId = await _notesController.Value.AddNote(new AddNoteRequest
				{
					Note = note.NoteText,
					IsPrivate = note.IsPrivate,
					UserId = destinationUserId,
					Tags = freeTags,
					CreatedDate = note.CreatedDate,
					UpdatedDate = note.UpdatedDate,
					CreatedBy = note.CreatedBy,
					UpdatedBy = note.UpdatedBy,
					UseInAIDecisionMaking = note.UseInAIDecisionMaking
				});

				noteIdMap[summary.Id] = newId;
				copied.Add(new CopiedItem { SourceId = summary.Id, NewId = newId,
					SourceTags = note.TagItemModels });
				_taskManager.Write($"Copied note {summary.Id} -> {newId}");
			}
			return copied;
		}

		/// <summary>
		/// Source resources are indexed id to name and destination resources name to ids, so a tag
		/// is carried over by matching the resource's name.
		/// </summary>
		private async Task RelinkTagsAsync(int sourceUserId, int destinationUserId,
			List<CopiedItem> copiedPasswords, List<CopiedItem> copiedNotes,
			Dictionary<int, int> passwordIdMap, Dictionary<int, int> noteIdMap)
		{
			if (copiedPasswords.Count == 0 && copiedNotes.Count == 0)
				return;

			var sourceNames = BuildNameById(await CollectResourcesAsync(sourceUserId));
			var destIndex = BuildNameIndex(await CollectResourcesAsync(destinationUserId));

			int relinked = 0;
			relinked += RelinkItemTags(destinationUserId, copiedPasswords, LinkedItemType.Password,
				passwordIdMap, noteIdMap, sourceNames, destIndex);
			relinked += RelinkItemTags(destinationUserId, copiedNotes, LinkedItemType.Note,
				passwordIdMap, noteIdMap, sourceNames, destIndex);
			_taskManager.Write($"Relinked {relinked} resource/cross-reference tag(s).");
		}

		/// <summary>
		/// Gathers the customer's resources from every organization: users (by account id and
		/// display name), devices, and locations stored under the Organization tag type, plus the
		/// customer's assets. Ids from different types may collide, so the indexes key on type
		/// first.
		/// </summary>
		private async Task<List<ResourceRow>> CollectResourcesAsync(int customerUserId)
		{
			var rows = new List<ResourceRow>();

			foreach (var org in _organizationController.Value.GetAllOrganizationsByUserId(customerUserId))
			{
				foreach (var u in _organizationController.Value.GetOrganizationUsers(org.Id))
					rows.Add(new ResourceRow { Type = TagType.User, Id = u.AccountId,
						Name = u.DisplayName });

				var devices = _windowsAgentController.Value
					.GetDevicesPaged(org.Id, "", "", "", 0, int.MaxValue, false).Items;
				foreach (var d in devices)
					rows.Add(new ResourceRow { Type = TagType.Device, Id = d.ID, Name = d.Name });

				foreach (var loc in _organizationController.Value.GetOrganizationLocations(org.Id))
					rows.Add(new ResourceRow { Type = TagType.Organization, Id = loc.Id,
						Name = loc.LocationName });
			}

			var assets = await _assetManagerController.Value.GetAssets(customerUserId, null);
			foreach (var asset in assets)
				rows.Add(new ResourceRow { Type = TagType.Assets, Id = asset.Id,
					Name = asset.Name });

			return rows;
		}

		/// <summary>
		/// Returns how many tags were re-created. Every tag that cannot be mapped is logged and
		/// dropped rather than failing the item.
		/// </summary>
		private int RelinkItemTags(int destinationUserId, List<CopiedItem> items, LinkedItemType linkedItemType,
			Dictionary<int, int> passwordIdMap, Dictionary<int, int> noteIdMap,
			Dictionary<TagType, Dictionary<int, string>> sourceNames,
			Dictionary<TagType, Dictionary<string, List<int>>> destIndex)
		{
			int relinked = 0;
			foreach (var item in items)
			{
				foreach (var tag in item.SourceTags ?? Enumerable.Empty<TaggedItem>())
				{
					switch (tag.TagType)
					{
						// Free-text tags were already attached when the item was created.
						case TagType.None:
						case TagType.Default:
							continue;

						case TagType.Organization:
						case TagType.Device:
						case TagType.User:
						case TagType.Assets:
							// Resolves the source resource's name; an unknown id or a blank name
							// drops the tag.
							string name = sourceNames.TryGetValue(tag.TagType, out var names)
								&& names.TryGetValue(tag.TagTypeId, out var resolvedName)
									? resolvedName
									: null;
							if (string.IsNullOrWhiteSpace(name))
							{
								_taskManager.WriteWarning($"No-match: source {tag.TagType} resource id " +
									$"{tag.TagTypeId} not found - tag dropped on {linkedItemType} {item.NewId}.");
								break;
							}
							// Looks up the trimmed name case-insensitively. Example: source device
							// 17 named "PC-01 " gives key "PC-01"; if the destination has devices
							// 40 "pc-01" and 41 "PC-01", there are two matches, so the tag is
							// dropped as ambiguous.
							if (destIndex.TryGetValue(tag.TagType, out var byName)
								&& byName.TryGetValue(name.Trim(), out var matches))
							{
								if (matches.Count == 1)
								{
									AddTag(destinationUserId, tag.TagType, matches[0], linkedItemType, item.NewId, name);
									relinked++;
									_taskManager.Write($"Matched {tag.TagType} '{name}' {tag.TagTypeId} -> " +
										$"{matches[0]} on {linkedItemType} {item.NewId}.");
								}
								else
								{
									_taskManager.WriteWarning($"Ambiguous: {tag.TagType} '{name}' matches " +
										$"{matches.Count} destination resources - tag dropped on {linkedItemType} {item.NewId}.");
								}
							}
							else
							{
								_taskManager.WriteWarning($"No-match: {tag.TagType} '{name}' has no destination " +
									$"resource - tag dropped on {linkedItemType} {item.NewId}.");
							}
							break;

						case TagType.Password:
						case TagType.Note:
							// A reference resolves only when its target was copied in this run;
							// targets that were skipped, or whose kind was not selected, drop the
							// tag.
							var map = tag.TagType == TagType.Password ? passwordIdMap : noteIdMap;
							if (map.TryGetValue(tag.TagTypeId, out int newRefId))
							{
								AddTag(destinationUserId, tag.TagType, newRefId, linkedItemType, item.NewId, tag.TagTypeName);
								relinked++;
								_taskManager.Write($"Relinked {tag.TagType} cross-reference {tag.TagTypeId} -> " +
									$"{newRefId} on {linkedItemType} {item.NewId}.");
							}
							else
							{
								_taskManager.WriteWarning($"No-match: {tag.TagType} cross-reference " +
									$"{tag.TagTypeId} on {linkedItemType} {item.NewId} was not copied to " +
									$"destination - tag dropped.");
							}
							break;

						// Any other tag type is dropped with a warning.
						default:
							_taskManager.WriteWarning($"Unsupported: {tag.TagType} tag (id {tag.TagTypeId}) cannot be " +
								$"moved between customers - tag dropped on {linkedItemType} {item.NewId}.");
							break;
					}
				}
			}
			return relinked;
		}

		private void AddTag(int userId, TagType tagType, int tagTypeId, LinkedItemType linkedItemType,
			int linkedItemId, string tagTypeName)
		{
			// The new tag gets the current UTC time, not the source tag's date.
			_taggedItemsController.Value.AddTaggedItem(userId, (int)tagType, tagTypeId, (int)linkedItemType,
				linkedItemId, DateTime.UtcNow, tagTypeName);
		}

		/// <summary>
		/// Builds type to (id to name). A later row with the same type and id overwrites an earlier
		/// one; blank names are kept here and rejected in RelinkItemTags.
		/// </summary>
		private static Dictionary<TagType, Dictionary<int, string>> BuildNameById(List<ResourceRow> rows)
		{
			var result = new Dictionary<TagType, Dictionary<int, string>>();
			foreach (var row in rows)
			{
				if (!result.TryGetValue(row.Type, out var byId))
				{
					byId = new Dictionary<int, string>();
					result[row.Type] = byId;
				}
				byId[row.Id] = row.Name;
			}
			return result;
		}

		/// <summary>
		/// Builds type to (trimmed name to ids), case-insensitive, skipping blank names. Keeping
		/// every id per name is what lets RelinkItemTags tell a unique match from an ambiguous one.
		/// </summary>
		private static Dictionary<TagType, Dictionary<string, List<int>>> BuildNameIndex(List<ResourceRow> rows)
		{
			var result = new Dictionary<TagType, Dictionary<string, List<int>>>();
			foreach (var row in rows)
			{
				if (string.IsNullOrWhiteSpace(row.Name))
					continue;
				if (!result.TryGetValue(row.Type, out var byName))
				{
					byName = new Dictionary<string, List<int>>(StringComparer.OrdinalIgnoreCase);
					result[row.Type] = byName;
				}
				string key = row.Name.Trim();
				if (!byName.TryGetValue(key, out var list))
				{
					list = new List<int>();
					byName[key] = list;
				}
				list.Add(row.Id);
			}
			return result;
		}

		/// <summary>
		/// Deletes one at a time; if a delete throws, earlier deletions stay done and the error is
		/// logged by DoWorkAsync.
		/// </summary>
		private void RemovePasswords(List<int> passwordIds)
		{
			_taskManager.Write($"Removing {passwordIds.Count} password(s) from source.");
			foreach (var id in passwordIds)
			{
				_passwordsController.Value.DeletePassword(id);
				_taskManager.Write($"Removed source password {id}");
			}
		}

		private void RemoveNotes(List<int> noteIds)
		{
			_taskManager.Write($"Removing {noteIds.Count} note(s) from source.");
			foreach (var id in noteIds)
			{
				_notesController.Value.DeleteNote(id);
				_taskManager.Write($"Removed source note {id}");
			}
		}

		/// <summary>
		/// Null yields an empty array; only Default tags are kept, with their id and text.
		/// </summary>
		private static TagItemModel[] ToFreeTagModels(List<TaggedItem> tags)
		{
			if (tags == null)
				return Array.Empty<TagItemModel>();
			return tags.Where(t => t.TagType == TagType.Default)
				.Select(t => new TagItemModel
				{
					Id = t.TagTypeId,
					Text = t.TagTypeName,
					TagType = TagType.Default,
					TagTypeInt = (int)TagType.Default
				}).ToArray();
		}

		/// <summary>
		/// Parsed with the invariant culture: "12" gives 12, while "abc" or a missing parameter
		/// gives 0.
		/// </summary>
		private int GetIntParam(string name)
		{
			string value = _taskManager.TopTask.GetParamValue(name)?.ToString();
			return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : 0;
		}

		private bool GetBoolParam(string name)
		{
			string value = _taskManager.TopTask.GetParamValue(name)?.ToString();
			// bool.TryParse accepts "true"/"false" in any letter case; anything else counts as
			// false.
			return bool.TryParse(value, out bool result) && result;
		}

		/// <summary>
		/// Links a source item to its copy and keeps the source's tags for relinking; SourceId also
		/// drives removal.
		/// </summary>
		private sealed class CopiedItem
		{
			public int SourceId { get; set; }
			public int NewId { get; set; }
			public List<TaggedItem> SourceTags { get; set; }
		}

		/// <summary>
		/// One resource of a customer as used for name matching; Id is only unique within its Type.
		/// </summary>
		private sealed class ResourceRow
		{
			public TagType Type { get; set; }
			public string Name { get; set; }
			public int Id { get; set; }
		}
	}
}
