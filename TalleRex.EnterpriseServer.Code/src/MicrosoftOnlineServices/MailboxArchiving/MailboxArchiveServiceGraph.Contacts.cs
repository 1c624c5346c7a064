/*
 * Copies the mailbox's default contact folder tree into the PST. GetAllContactFolders collects the
 * root and then every descendant, depth-first. CreateContactFoldersInPst creates the matching PST
 * folders with their parent links and replaces the shared _allFoldersForPst list.
 * ProcessContactFoldersCollection then resolves each folder's PST id and writes its contacts one
 * at a time; each contact is mapped to a MapiContact, saved as MSG and queued on the PST writing
 * query. Folders and contacts already in the process state are skipped. A failure on one contact
 * is counted and the contact is skipped, except for PST write failures, while a folder-level
 * failure ends the pass.
 */
using System.Diagnostics;
using Aspose.Email.Mapi;
using Microsoft.Graph.Models;
using TalleRex.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving;

public partial class MailboxArchiveServiceGraph
{
	/// <summary>
	/// Contacts come only from the default contact folder and its subfolders.
	/// </summary>
	private void ProcessContacts()
	{
		// If the mailbox has no default contact folder id, the list is empty and both later steps
		// run over nothing.
		var contactFolders = GetAllContactFolders();
		// The folder sequence is materialized here and again below; GetAllContactFolders returns a
		// list, so the subfolders are already fetched once.
		CreateContactFoldersInPst(contactFolders.ToList());
		ProcessContactFoldersCollection(contactFolders.ToArray());
	}

	private ICollection<ContactFolder> GetAllContactFolders()
	{
		var result = new List<ContactFolder>();
		var rootFolderId = _requestsLimiter.RunRequest(() => graphClientMail.GetDefaultContactFolderIdAsync(_processMailboxOptions.SmtpAddress));
		if (rootFolderId is not null)
		{
			// A second request fetches the folder object itself, since the first request returned
			// only its id.
			var rootFolder = _requestsLimiter.RunRequest(() => graphClientMail.GetContactFolderAsync(_processMailboxOptions.SmtpAddress, rootFolderId));
			// The root's parent is cleared so it is created directly under the primary mailbox
			// folder in the PST.
			rootFolder.ParentFolderId = null;
			result.Add(rootFolder);
			// AddRange fully enumerates the lazy walk here, making one child-folder request per
			// folder in the tree. For example, a root with children A and B, each with one child,
			// takes 5 requests and gives the order root, A, A's child, B, B's child.
			result.AddRange(GetContactSubFolders(rootFolder));
		}

		return result;
	}

	/// <summary>
	/// Lazy depth-first walk; each folder's requests run only when the sequence is enumerated.
	/// </summary>
	private IEnumerable<ContactFolder> GetContactSubFolders(Entity rootFolder)
	{
		var childFolders = _requestsLimiter.RunRequest(() => graphClientMail.GetChildContactFolderAsync(_processMailboxOptions.SmtpAddress, rootFolder.Id));
		foreach (var subFolder in childFolders)
		{
			// Each folder is yielded before its own subtree, so a parent always comes before its
			// descendants in the result.
			yield return subFolder;
			foreach (var subSubFolder in GetContactSubFolders(subFolder))
			{
				yield return subSubFolder;
			}
		}
	}

	private void CreateContactFoldersInPst(IReadOnlyCollection<ContactFolder> contactFolders)
	{
		_logAction?.Invoke("CreateContactFoldersInPst. Start", LogActionSeverity.Info);
		_taskManager.InterruptionPoint();
		// Parent ids are kept, so the root, whose parent was cleared, goes under the primary
		// mailbox folder. Subfolders go under the PST folder of their Graph parent, which is
		// resolved through _allFoldersForPst.
		var foldersForPst = contactFolders.Select(f => new EwsFolder
		{
			DisplayName = f.DisplayName,
			FolderClass = ContactFolderClass,
			ParentFolderId = f.ParentFolderId,
		}).ToArray();
		// This replaces the lookup list left by the calendar step; each entry maps a Graph folder
		// id to its description.
		_allFoldersForPst = contactFolders.Select(f =>
			new EwsFolderChange
			{
				Folder = new EwsFolder { DisplayName = f.DisplayName, ParentFolderId = f.ParentFolderId, FolderClass = ContactFolderClass },
				FolderId = f.Id,
			}).ToArray();

		// With no contact folders, the PST call is skipped, but the lookup list has still been
		// replaced.
		if (foldersForPst.Any())
		{
			_mos.CreateFoldersInPst(_pstFileName, foldersForPst, _allFoldersForPst, PrimaryPstMailboxFolder);
		}

		_logAction?.Invoke("CreateContactFoldersInPst. End", LogActionSeverity.Info);
	}

	private void ProcessContactFoldersCollection(IEnumerable<ContactFolder> contactFolders)
	{
		var stopwatch = Stopwatch.StartNew();
		foreach (var contactFolder in contactFolders)
		{
			var badItemsNumberInThisFolder = 0;
			try
			{
				_logAction?.Invoke($"Contact folder '{contactFolder.DisplayName}' start processing", LogActionSeverity.Info);

				stopwatch.Restart();
				// The prefixed key matches the one written by AddProcessedFolder below, so it
				// cannot collide with mail, task or calendar keys.
				if (!_processStateHash.Contains($"{ContactFolderIdPrefix}{contactFolder.Id}"))
				{
					string folderIdFromPst;
					// The lookup shares the lock with PST writes.
					lock (_pstLockObject)
					{
						folderIdFromPst = _mos.GetFolderIdFromPst(_pstFileName, PrimaryPstMailboxFolder,
							_allFoldersForPst, new EwsFolder
							{
								DisplayName = contactFolder.DisplayName,
								FolderClass = ContactFolderClass,
								ParentFolderId = contactFolder.ParentFolderId,
							});
					}

					// The folder is marked done only after every contact has been handled. An
					// exception in between leaves the folder unmarked, so the next pass revisits
					// it and skips saved contacts by id.
					badItemsNumberInThisFolder = ProcessContactFolder(folderIdFromPst, contactFolder);
					_pstWritingQuery.AddProcessedFolder($"{ContactFolderIdPrefix}{contactFolder.Id}");
				}

				stopwatch.Stop();
				_logAction?.Invoke($"Contact folder '{contactFolder.DisplayName}' is PROCESSED: " +
					$"Spent time={stopwatch.ElapsedMilliseconds:N0}ms; count={badItemsNumberInThisFolder}", LogActionSeverity.Info);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception exception)
			{
				stopwatch.Stop();
				var exceptionTypes = GetExceptionTypeWithInner(exception);
				_logAction?.Invoke($"FoldersLevel: {exception.Message}. {exceptionTypes}", LogActionSeverity.Warning);
				// A folder-level failure stops the remaining folders and propagates out of the
				// pass.
				throw;
			}
		}

		stopwatch.Reset();
	}

	private int ProcessContactFolder(string folderIdFromPst, Entity contactFolder)
	{
		// All contacts of the folder come from one request result, with no paging.
		var contactCollection = _requestsLimiter.RunRequest(() =>
			graphClientMail.GetContactsAsync(_processMailboxOptions.SmtpAddress, contactFolder.Id));

		var badItemsNumberInThisFolder = 0;
		foreach (var contact in contactCollection)
		{
			ProcessContact(folderIdFromPst, contact);
			// Counts contacts handled, not failures; used only for logging.
			badItemsNumberInThisFolder += 1;
		}

		return badItemsNumberInThisFolder;
	}

	private void ProcessContact(string folderIdFromPst, Contact contact)
	{
		// The contact name, not the folder name, is passed to the interruption point.
		var folderName = $"'{contact.DisplayName}'";
		try
		{
			_taskManager.InterruptionPoint(folderName);

			// Contacts are checked by their bare id, which is also the MessageId queued when the
			// contact is saved.
			if (!_processStateHash.Contains(contact.Id))
			{
				SaveContactToPst(folderIdFromPst, contact);
			}
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception exception)
		{
			// The counter is raised before ProcessArchivingException, which rethrows PST write
			// failures; so such a contact is both counted and ends the pass.
			_badItemsNumber++;
			ProcessArchivingException(exception);
			_logAction?.Invoke($"#WARNING#1.ItemLevel:IPM.Contact" +
				$":{contact.DisplayName}:{exception.Message}", LogActionSeverity.Warning);
		}
	}

	private void SaveContactToPst(string folderIdFromPst, Contact contact)
	{
		using var mapiContact = GetMapiContact(contact);
		using var memoryStream = new MemoryStream();
		// The MSG bytes are copied out with ToArray below, before the stream and the contact are
		// disposed.
		mapiContact.Save(memoryStream, ContactSaveFormat.Msg);

		_pstWritingQuery.WriteToPst(new MessageForSavingToPst
		{
			FolderId = folderIdFromPst,
			SendingState = false,
			Message = memoryStream.ToArray(),
			FolderClass = ContactFolderClass,
			MessageClass = ContactItemClass,
			MessageId = contact.Id
		}, _pstLockObject, _logAction);
	}

	/// <summary>
	/// Graph keeps phones and emails as lists, while MAPI has fixed slots. Up to two business and
	/// two home phones and three emails are copied; any further entries are dropped.
	/// </summary>
	private static MapiContact GetMapiContact(Contact contact)
	{
		// Each address field is null-propagated, so a missing business, home or other address
		// leaves all of that address's fields null.
		var mapiContact = new MapiContact
		{
			PhysicalAddresses =
			{
				WorkAddress =
				{
					City = contact.BusinessAddress?.City,
					Country = contact.BusinessAddress?.CountryOrRegion,
					PostalCode = contact.BusinessAddress?.PostalCode,
					StateOrProvince = contact.BusinessAddress?.State,
					Street = contact.BusinessAddress?.Street,
				},
				HomeAddress =
				{
					City = contact.HomeAddress?.City,
					Country = contact.HomeAddress?.CountryOrRegion,
					PostalCode = contact.HomeAddress?.PostalCode,
					StateOrProvince = contact.HomeAddress?.State,
					Street = contact.HomeAddress?.Street,
				},
				OtherAddress =
				{
					City = contact.OtherAddress?.City,
					Country = contact.OtherAddress?.CountryOrRegion,
					PostalCode = contact.OtherAddress?.PostalCode,
					StateOrProvince = contact.OtherAddress?.State,
					Street = contact.OtherAddress?.Street,
				}
			},
			ProfessionalInfo =
			{
				CompanyName = contact.CompanyName,
				DepartmentName = contact.Department,
				Title = contact.JobTitle,
				OfficeLocation = contact.OfficeLocation,
				ManagerName = contact.Manager,
				Profession = contact.Profession,
			},
		};

		// ElementAtOrDefault gives null when the list is too short. For example, business phones
		// [A, B, C] give Business=A, Business2=B and Primary=A, while a single home phone leaves
		// Home2 null.
		mapiContact.Telephones.BusinessTelephoneNumber = contact.BusinessPhones?.FirstOrDefault();
		mapiContact.Telephones.Business2TelephoneNumber = contact.BusinessPhones?.ElementAtOrDefault(1);
		mapiContact.Telephones.HomeTelephoneNumber = contact.HomePhones?.FirstOrDefault();
		mapiContact.Telephones.Home2TelephoneNumber = contact.HomePhones?.ElementAtOrDefault(1);
		mapiContact.Telephones.MobileTelephoneNumber = contact.MobilePhone;
		// The primary number repeats the first business phone.
		mapiContact.Telephones.PrimaryTelephoneNumber = contact.BusinessPhones?.FirstOrDefault();

		mapiContact.NameInfo.DisplayName = contact.DisplayName;
		mapiContact.NameInfo.GivenName = contact.GivenName;
		mapiContact.NameInfo.MiddleName = contact.MiddleName;
		mapiContact.NameInfo.Surname = contact.Surname;
		mapiContact.NameInfo.Generation = contact.Generation;
		mapiContact.NameInfo.Initials = contact.Initials;

		// The address and the name of the same Graph entry go into the same slot. A null entry
		// leaves both of them null.
		mapiContact.ElectronicAddresses.Email1.EmailAddress = contact.EmailAddresses?.FirstOrDefault()?.Address;
		mapiContact.ElectronicAddresses.Email2.EmailAddress = contact.EmailAddresses?.ElementAtOrDefault(1)?.Address;
		mapiContact.ElectronicAddresses.Email3.EmailAddress = contact.EmailAddresses?.ElementAtOrDefault(2)?.Address;
		mapiContact.ElectronicAddresses.Email1.DisplayName = contact.EmailAddresses?.FirstOrDefault()?.Name;
		mapiContact.ElectronicAddresses.Email2.DisplayName = contact.EmailAddresses?.ElementAtOrDefault(1)?.Name;
		mapiContact.ElectronicAddresses.Email3.DisplayName = contact.EmailAddresses?.ElementAtOrDefault(2)?.Name;

		mapiContact.PersonalInfo.Notes = contact.PersonalNotes;
		// The children are copied into a new array; a null list stays null.
		mapiContact.PersonalInfo.Children = contact.Children?.Select(c => c).ToArray();
		mapiContact.PersonalInfo.SpouseName = contact.SpouseName;

		return mapiContact;
	}
}
