/*
 * Stores and manages passwords. Each password's metadata lives in database rows and its secret
 * value lives in Azure Key Vault. MFA secret keys, application secrets, tenant refresh tokens and
 * BitLocker recovery keys are kept in the vault in the same way. Most public operations open a
 * named task on the task manager, check access through the security context, and change rows
 * through the data provider or a fresh EF Core context. They then read or write the vault through
 * a SecretClient built from settings on each call. A password row keeps the vault object name and
 * the current secret version, so every vault write that returns a version has that version written
 * back to the row. Reads of secret values are logged in the password log and can send a
 * notification email to the owner's authorizers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using ObjectNotFoundException = TalleRex.EnterpriseServer.Code.Common.Managers.ObjectNotFoundException;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Access;
using TalleRex.EnterpriseServer.Code.Documentation.Notes;
using TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.Base.HostedSolution;
using Azure.Identity;
using Azure.Security.KeyVault.Secrets;
using Microsoft.EntityFrameworkCore;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.Documentation.Passwords
{
	// ReSharper disable once InconsistentNaming
	public partial class PasswordsController : IPasswordsController
	{
		/// <summary>
		/// Templates for the password log, formatted with the invariant culture: {0} gets the
		/// password id and {1} gets the text built from the description, the privacy flag and the
		/// tag texts.
		/// </summary>
		private const string PASSWORD_CREATED = "Password created (id = {0} data = {1})";
		private const string PASSWORD_UPDATED = "Password updated (id = {0} data = {1})";
		/// <summary>
		/// Logged by AddOrUpdateRenewedUserPassword when an existing account password is
		/// overwritten with a new value.
		/// </summary>
		private const string PASSWORD_RENEWED = "Password was auto-regenerated";
		/// <summary>
		/// MFA secrets sit in the vault under this prefix plus a hyphen plus the password's object
		/// name. For object name "Passwords-7-admin", the MFA key is stored as
		/// "MfaSecretKey-Passwords-7-admin".
		/// </summary>
		private const string SecretKeyPrefix = "MfaSecretKey";
		/// <summary>
		/// Matched case-insensitively against a vault exception's message and inner message. A
		/// match turns a missing secret into a null result instead of an error.
		/// </summary>
		private const string NotFound = "NotFound";

		private readonly IDataProvider _dataProvider;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IPasswordsLogController> _passwordsLogController;
		private readonly Defer<INotesLogController> _notesLogController;
		private readonly Defer<ISecretsCache> _secretsCache;
		private readonly SecurityContext _securityContext;
		private readonly Defer<ITaggedItemsController> _taggedItemsController;
		private readonly ITaskManager _taskManager;
		private readonly Defer<IUserController> _userController;
		private readonly Defer<IWindowsAgentController> _windowsAgentController;
		private readonly Defer<IAccessItemsController> _accessItemsController;
		private readonly Defer<IPackageController> _packageController;
		private readonly Defer<IMailHelper> _mailHelper;
		private readonly Defer<ISystemController> _systemController;
		/// <summary>
		/// Each method creates and disposes its own context from this factory, so no context or
		/// change tracker is shared between calls.
		/// </summary>
		private readonly IDbContextFactory _dbContextFactory;
		/// <summary>
		/// Used only by MarkPasswordDeleted to stamp DeletedAt; other timestamps in this class come
		/// from DateTime.UtcNow.
		/// </summary>
		private readonly IClock _clock;
		/// <summary>
		/// Common start of every BitLocker key description. It serves both as a LIKE pattern prefix
		/// for the data provider and as a StartsWith check in memory.
		/// </summary>
		private const string PASSWORD_DESCRIPTION_PREFIX = "BitLocker Recovery Key - ";

		public PasswordsController(SecurityContext securityContext, ITaskManager taskManager,
			IDataProvider dataProvider, Defer<ITaggedItemsController> taggedItemsController, Defer<IUserController> userController,
			Defer<IPasswordsLogController> passwordsLogController, Defer<IOrganizationController> organizationController,
			Defer<ISecretsCache> secretsCache, Defer<IWindowsAgentController> windowsAgentController, Defer<IAccessItemsController> accessItemsController,
			Defer<IPackageController> packageController, Defer<ISystemController> systemController, Defer<IMailHelper> mailHelper,
			IDbContextFactory dbContextFactory, IClock clock, Defer<INotesLogController> notesLogController)
		{
			_securityContext = securityContext;
			_taskManager = taskManager;
			_taggedItemsController = taggedItemsController;
			_userController = userController;
			_passwordsLogController = passwordsLogController;
			_notesLogController = notesLogController;
			_organizationController = organizationController;
			_secretsCache = secretsCache;
			_dataProvider = dataProvider;
			_windowsAgentController = windowsAgentController;
			_accessItemsController = accessItemsController;
			_packageController = packageController;
			_mailHelper = mailHelper;
			_systemController = systemController;
			_dbContextFactory = dbContextFactory;
			_clock = clock;
		}

		/// <summary>
		/// Returns one page of the user's passwords, seen as the current user. Any row whose MFA
		/// state was never recorded gets that state filled from the vault before the page is
		/// returned.
		/// </summary>
		public PasswordsPaged GetPasswordsPaged(int userId, string filterColumn, string filterValue, string sortColumn,
			int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted, bool fillUserAccess = false)
		{
			using (_taskManager.StartTask("Passwords", "GET_PASSWORDS_PAGED"))
			{
				_taskManager.WriteParameter("USER_ID", userId);

				try
				{
					var result = new PasswordsPaged();

					using (var reader = _dataProvider.GetPasswordsPaged(_securityContext.User.UserId, userId, filterColumn,
							   filterValue, sortColumn, startRow, maximumRows, tags, showDeleted))
					{
						// The data provider returns two result sets. The first is a single row
						// whose first column is the total number of matching passwords; the second
						// holds the rows of the requested page. The reader has to be advanced with
						// NextResult between them.
						reader.Read();

						result.Count = (int)reader[0];

						reader.NextResult();

						result.Items = reader.CreateListFromDataReader<Password>().ToArray();

						// A null ContainsMfaSecretKey means the MFA state was never recorded.
						// UpdatePasswordMfaSecretKeyState checks the vault for each such row,
						// saves true or false to the database and writes it onto these same
						// objects. The returned page therefore carries a definite value, at the
						// cost of one vault read per row the first time only.
						var passwordsWithEmpryMfaSecretKeyState = result.Items
							.Where(x => x.ContainsMfaSecretKey == null)
							.ToArray();

						UpdatePasswordMfaSecretKeyState(passwordsWithEmpryMfaSecretKeyState);

						// Sets per-item access information on the page items for userId, using the
						// Password item type.
						if (fillUserAccess)
							_securityContext.FillUserAccessStatus(userId, result.Items, LinkedItemType.Password);

						return result;
					}
				}
				catch (Exception ex)
				{
					// WriteError records the exception on the open task and returns an exception,
					// which is thrown here so the caller still sees the failure.
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Counts only rows with no DeletedAt, so passwords disabled through DisablePassword are
		/// excluded.
		/// </summary>
		public async Task<int> GetActivePasswordsCountByUserId(int userId)
		{
			await using var db = _dbContextFactory.Create();

			return await db.Passwords
				.Where(x => x.UserId == userId)
				.Where(x => x.DeletedAt == null)
				.CountAsync();
		}

		/// <summary>
		/// Authorization is required when either the user's own setting or a group-enforced setting
		/// is on. A user that cannot be found counts as having the own setting off, so the result
		/// then depends on the enforced check alone.
		/// </summary>
		public bool IsSendPasswordsRequiresAuthorizationEnforced(int userId)
		{
			var user = _userController.Value.GetUser(userId);

			bool isUserOn = user?.RequireAuthorizationForSendingPasswords
				 ?? false;
			bool isEnforcedGroupOn = _userController.Value.GetIsUserEnforcedAuthorizationForSendingPasswords(userId);

			return isUserOn || isEnforcedGroupOn;
		}

		/// <summary>
		/// Same two-result-set reading as GetPasswordsPaged, filtered to passwords related to the
		/// given tag and linked item. Unlike that method, it does not fill missing MFA state.
		/// </summary>
		public PasswordsPaged GetRelatedPasswordsByTagsPaged(int userId, string filterColumn, string filterValue,
			string sortColumn,
			int startRow, int maximumRows, int tagType, int tagTypeId, int linkedItemId, int linkedItemType,
			bool showDeleted, bool fillUserAccess = false)
		{
			using (_taskManager.StartTask("Passwords", "GET_RELATED_PASSWORDS_BY_TAGS"))
			{
				_taskManager.WriteParameter("USER_ID", userId);

				try
				{
					var result = new PasswordsPaged();

					using (var reader = _dataProvider.GetRelatedPasswordsByTagsPaged(_securityContext.User.UserId, userId, filterColumn,
							   filterValue, sortColumn,
							   startRow, maximumRows, tagType, tagTypeId, linkedItemId, linkedItemType, showDeleted))
					{
						reader.Read();

						result.Count = (int)reader[0];

						reader.NextResult();

						result.Items = reader.CreateListFromDataReader<Password>().ToArray();

						if (fillUserAccess)
							_securityContext.FillUserAccessStatus(userId, result.Items, LinkedItemType.Password);

						return result;
					}
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Returns the subset of deviceIds that have at least one BitLocker recovery key saved. A
		/// device qualifies either through the older description that names the device id, or
		/// through a Device tag on a per-drive key item.
		/// </summary>
		public HashSet<int> GetDeviceIdsWithSavedBitLockerKeys(int[] deviceIds)
		{
			try
			{
				using (var context = _dbContextFactory.Create())
				{
					// The whole lookup runs inside OpenCryptoKey, so decrypting each description
					// and both queries happen while it is open. The HashSet built inside is
					// returned as the method's result.
					return context.OpenCryptoKey(() =>
					{
						const string descriptionPrefix = "BitLocker Recovery Key - ";

						// Load passwords into memory for decryption
						List<PasswordsEntity> potentialPasswords = context.Passwords
							.Where(p => p.Description != null && EF.Functions.Like(p.Description, descriptionPrefix + "%"))
							.ToList();

						HashSet<int> result = new HashSet<int>();
						List<int> perDrivePasswordIds = new List<int>();

						// Filter in memory for accurate decrypted description match and device ID
						foreach (PasswordsEntity password in potentialPasswords)
						{
							var decryptedDescription = DataProviderBase.GetDecryptedValue("Passwords", password.ID, "Description", password.Description);

							// Match exactly the pattern, then extract device ID
							const string deviceIdPattern = @"^BitLocker Recovery Key - Device \(ID: (\d+)\)$";

							// Descriptions of the form "BitLocker Recovery Key - Device (ID: 42)"
							// yield device 42. Descriptions in the per-drive format written by
							// SaveBitLockerRecoveryKeys are resolved through their Device tags,
							// read below for all of them at once.
							var deviceIdMatch = Regex.Match(decryptedDescription, deviceIdPattern);

							// When the description is not the device-id form but matches
							// "BitLocker Recovery Key - <something> (ID: <text without ')'>)", it
							// is the per-drive form, such as "BitLocker Recovery Key - C: (ID:
							// 1A2B)". Its password id is collected for the tag lookup; other
							// descriptions are skipped.
							if (!deviceIdMatch.Success)
							{
								if (Regex.IsMatch(decryptedDescription, @"^BitLocker Recovery Key - .+ \(ID: [^)]+\)$"))
									perDrivePasswordIds.Add(password.ID);

								continue;
							}

							// The group holds only digits, but a run longer than int can hold
							// makes int.Parse throw OverflowException, which ends in the catch
							// below.
							var deviceId = int.Parse(deviceIdMatch.Groups[1].Value);

							if (deviceIds.Contains(deviceId))
								result.Add(deviceId);
						}

						// One query fetches the TagTypeId, which is the device id, of every Device
						// tag whose linked password is among the collected per-drive ids. A
						// per-drive key thus counts for each device it is tagged with.
						if (perDrivePasswordIds.Count > 0)
						{
							var taggedDeviceIds = context.TaggedItems
								.Where(t => perDrivePasswordIds.Contains(t.LinkedItemId)
									&& t.LinkedItemType == (int)LinkedItemType.Password
									&& t.TagType == (int)TagType.Device)
								.Select(t => t.TagTypeId)
								.ToList();

							foreach (var taggedDeviceId in taggedDeviceIds)
								if (deviceIds.Contains(taggedDeviceId))
									result.Add(taggedDeviceId);
						}

						return result;
					});
				}
			}
			catch (Exception ex)
			{
				// The task is opened only when an error occurs, so successful calls leave no task
				// record. The error is recorded and then rethrown.
				using (_taskManager.StartTask("Passwords", "GET_DEVICES_WITH_SAVED_BITLOCKER_KEYS"))
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Finds a password tagged with a Device tag whose name equals the device name, ignoring
		/// case because both sides are upper-cased. The method first checks access to the device's
		/// ItemID. It returns null when nothing matches.
		/// </summary>
		public Password GetDevicePassword(DeviceInfoBase device)
		{
			_securityContext.CheckAccess(device.ItemID);

			// Starts as an empty array so FirstOrDefault below yields null when the query finds no
			// rows.
			Password[] passwords = [];

			using (var context = _dbContextFactory.Create())
			{
				var query =
					context.TaggedItems.Where(t =>
							 t.TagType == (int)TagType.Device &&
							 !string.IsNullOrEmpty(t.TagTypeName) &&
							 t.TagTypeName!.ToUpper().Equals(device.Name.ToUpper()))
						.Join(
							context.Passwords,
							tagged => tagged.LinkedItemId,
							password => password.ID,
							(ti, p) => new Password()
							{
								Description = EnterpriseServerContext.CYNEDEXDecryptString(p.Description) ?? p.Description,
								CreatedBy = p.CreatedBy,
								CreatedDate = p.CreatedDate,
								DeletedAt = p.DeletedAt,
								Id = p.ID,
								IsPrivate = p.IsPrivate,
								NotifyOnAccess = p.NotifyOnAccess ?? false,
								ObjectName = p.ObjectName,
								UpdatedBy = p.UpdatedBy,
								UpdatedDate = p.UpdatedDate,
								UserId = p.UserId,
								Version = p.Version,
								ContainsMfaSecretKey = p.ContainsMfaSecretKey,
							});

				// The query is deferred. It has to be materialised inside OpenCryptoKey so that
				// CYNEDEXDecryptString can decrypt the description.
				context.OpenCryptoKey(() =>
				{
					passwords = query.ToArray();
				});

				return passwords.FirstOrDefault();
			}
		}
		/// <summary>
		/// Adds a password in several ordered steps. First it validates write access for every tag.
		/// It then inserts the row and tags through the data provider to get the new id. Next it
		/// writes the secret to the vault under a key built from that id and the owner's name,
		/// stores the vault object name and version on the row, and writes the log entries. Returns
		/// the new password id.
		/// </summary>
		public int AddPassword(string description, bool isPrivate, int userId, TagItemModel[] tagTypes,
			LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy,
			string value, bool notifyOnAccess)
		{
			// Normalized once before the task so that the logged parameter, the access checks and
			// the XML all use the same tag list.
			var selectedTags = TagItemModelNormalizer.Normalize(tagTypes);

			using (var task = _taskManager.StartTask("Passwords", "ADD_PASSWORD"))
			{
				_taskManager.WriteParameter("USER_ID", userId);
				_taskManager.WriteParameter("DESCRIPTION", description);
				_taskManager.WriteParameter("IS_PRIVASTE", isPrivate);
				_taskManager.WriteParameter("TAG_TYPES",
					string.Join(",", selectedTags.Select(tt => $"{tt.Id}:{tt.TagTypeInt}")));
				_taskManager.WriteParameter("TAG_ITEM_TYPE", linkedItemType);
				_taskManager.WriteParameter("CREATED_BY", createdBy);
				_taskManager.WriteParameter("UPDATED_BY", updatedBy);
				_taskManager.WriteParameter("NOTIFY_ON_ACCESS", notifyOnAccess);

				try
				{
					// ValidateTagWrite takes a Defer of the context factory, so the existing
					// factory is wrapped rather than replaced.
					var defDbContext = new Defer<IDbContextFactory>(() => _dbContextFactory);
					foreach (var tagType in selectedTags)
						DocumentationAccessHelper.ValidateTagWrite(defDbContext, userId, tagType.TagType, tagType.Id,
							linkedItemType);

					// The tags travel as XML so the data provider can insert the password and its
					// tags in a single call.
					var tagsXml = XmlHelper.Serialize(selectedTags);

					int id;

					using (var reader = _dataProvider.AddPassword(description, isPrivate, userId, tagsXml,
							   (int)linkedItemType, createdDate, updatedDate, createdBy, updatedBy, notifyOnAccess))
					{
						reader.Read();
						// The first column of the first row is the id of the inserted password.
						id = (int)reader[0];
					}

					string vaultKeyName;
					string version;

					try
					{
						// The vault key depends on the new id and the owner's UserName, so it can
						// only be built after the insert. If the owner lookup or the vault write
						// throws, the catch removes the inserted row and everything attached to
						// it, so no row is left without a secret.
						var user = _userController.Value.GetUser(userId);
						vaultKeyName = GetVaultKey(id, user.UserName);
						// A null previous version tells SetPasswordToVault there is no earlier
						// version to disable.
						version = SetPasswordToVault(vaultKeyName, value, null);
					}
					catch
					{
						// remove the password saved to the data provider if it could not be saved to the vault
						DeletePasswordCore(id);
						throw;
					}

					// Until this call the row has no vault object name, so the value cannot be
					// read back before the vault write has succeeded.
					_dataProvider.SetPasswordObjectNameAndVersion(id, vaultKeyName, version);

					var tagsDescription =
						$"Text: {description}, Is Private: {isPrivate}, Tag Types: {string.Join(", ", selectedTags.Select(t => t.Text.Truncate(200)))}";

					_passwordsLogController.Value.AddPasswordLog(createdBy, id, createdDate,
						string.Format(CultureInfo.InvariantCulture, PASSWORD_CREATED, id, tagsDescription));

					// Only Note tags with a positive id get an entry in that note's own log, each
					// written through DocumentationLogEntries.TryLog.
					var notesToUpdate = selectedTags
						.Where(t => t.TagType == TagType.Note
							&& t.Id > 0)
						.ToList();

					foreach (var noteTag in notesToUpdate)
						DocumentationLogEntries.TryLog(_taskManager, () => _notesLogController.Value.AddNoteLog(
							createdBy,
							noteTag.Id,
							createdDate,
							DocumentationLogEntries.PasswordCreatedAndLinked(description)));


					return id;
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Soft-disables a password. DeletedAt is set on the row, the row's current vault version
		/// is disabled and expired, and the version returned by the vault is stored back on the
		/// row. The secret itself is kept, so EnablePassword can restore it.
		/// </summary>
		public void DisablePassword(int id)
		{
			using (_taskManager.StartTask("Passwords", "DISABLE_PASSWORD"))
			{
				_taskManager.WriteParameter("PASSWORD_ID", id);

				try
				{
					// Loading the password first makes a missing id fail before anything changes.
					// It also provides the vault object name.
					var pwd = GetPasswordById(id);

					// mark as deleted ("soft" disable)
					MarkPasswordDeleted(id);

					// The database row is already marked deleted at this point. If the vault
					// update throws, the row stays marked deleted with its old version.
					var version = DeletePasswordFromVault(pwd.ObjectName, _dataProvider.GetPasswordVersion(id), false);

					_dataProvider.SetPasswordVersion(id, version);

					DocumentationLogEntries.TryLog(_taskManager,
						() => _passwordsLogController.Value.AddPasswordLog(_securityContext.User.UserId, id,
							DateTime.UtcNow, "Password was disabled"));
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Removes a link between a password and another item after checking access. It handles
		/// only the combinations tested below and throws a BasePanelException for any other pair of
		/// tag type and linked item type.
		/// </summary>
		public void UnlinkPasswordFromItem(int passwordId, int itemId, TagType itemTagType,
			LinkedItemType itemLinkedType)
		{
			using (_taskManager.StartTask("Passwords", "UNLINK_PASSWORD"))
			{
				_taskManager.WriteParameter("PASSWORD_ID", passwordId);

				try
				{
					// Two logical link types are supported:
					//   Notes ↔ Password and Web ↔ Password: the link is stored in both directions
					//   Software, Device, Account or OS ↔ Password: only the item's tag on the password is stored
					bool linkingDeviceOrWeb = itemLinkedType == LinkedItemType.Documents && itemTagType == TagType.Note ||
											  itemLinkedType == LinkedItemType.WindowsServer && itemTagType == TagType.Web;
					// One-way links are recognized by the zero value of LinkedItemType together
					// with one of the four listed tag types.
					bool linkingSoftware = itemLinkedType == default(LinkedItemType) &&
										   itemTagType is TagType.Software or TagType.Device or TagType.Account or TagType.OperatingSystem;

					if (!linkingDeviceOrWeb && !linkingSoftware)
						throw new BasePanelException($"Cannot unlink a password from {itemTagType} / {itemLinkedType}.");

					// Check Password access
					DocumentationAccessHelper.EnsureAccess(_securityContext, LinkedItemType.Password, passwordId);

					// Check access to the counterpart item
					if (linkingDeviceOrWeb)
						DocumentationAccessHelper.EnsureAccess(_securityContext, itemLinkedType, itemId);

					// Removes the item's tag on the password. A null return is taken to mean
					// nothing was removed, as the logging check below shows.
					var removedName = _dataProvider.DeleteTaggedItems(itemTagType, itemId, LinkedItemType.Password, passwordId);

					string? removedNameForPassword = null;
					// Only two-way links have a second record: the password's tag stored on the
					// item.
					if (linkingDeviceOrWeb)
						removedNameForPassword = _dataProvider.DeleteTaggedItems(TagType.Password, passwordId, itemLinkedType, itemId);

					// A single log entry is written on the password side when either direction
					// removed a tag. An empty name is used when only the reverse tag existed.
					if (removedName != null || removedNameForPassword != null)
						DocumentationLogEntries.TryLog(_taskManager, () => _taggedItemsController.Value.LogTagRemoved(itemTagType, itemId,
							removedName ?? string.Empty, LinkedItemType.Password, passwordId));
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Reverses DisablePassword. The version stored on the row is enabled in the vault first,
		/// then DeletedAt is cleared, then the version the vault reports is saved. If the vault
		/// call fails, the row stays deleted.
		/// </summary>
		public void EnablePassword(int id)
		{
			using (_taskManager.StartTask("Passwords", "ENABLE_PASSWORD"))
			{
				_taskManager.WriteParameter("PASSWORD_ID", id);

				try
				{
					var pwd = GetPasswordById(id);

					var version = EnablePasswordToVault(pwd.ObjectName, _dataProvider.GetPasswordVersion(id));

					_dataProvider.UndeletePassword(id);

					_dataProvider.SetPasswordVersion(id, version);

					DocumentationLogEntries.TryLog(_taskManager, () => _passwordsLogController.Value.AddPasswordLog(_securityContext.User.UserId,
						id, DateTime.UtcNow, "Password was enabled"));
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Hard-deletes every password of the user, including disabled ones because showDeleted is
		/// true, fetched as one page of up to int.MaxValue rows sorted by description.
		/// </summary>
		public void DeleteAllUserPasswords(int userId)
		{
			using (_taskManager.StartTask("Passwords", "DELETE_ALL_PASSWORDS_FOR_USER"))
			{
				_taskManager.WriteParameter("USER_ID", userId);

				try
				{
					var passwords = GetPasswordsPaged(userId, nameof(Password.Description), null,
						nameof(Password.Description), 0, int.MaxValue, null, true).Items;

					// A vault failure for one password is only logged as a warning. The finally
					// block still removes that password's rows, so the loop continues with the
					// next password.
					foreach (var password in passwords)
						try
						{
							try
							{
								// Delete the key for the password object from Vault
								DeleteUSerPassword(password);
							}
							catch (Exception ex)
							{
								_taskManager.WriteWarning("Failed to delete password from vault: " + ex);
							}
						}
						finally
						{
							// Make sure the password row is deleted from the panel's database even if deletion from vault failed
							DeletePasswordCore(password.Id);
						}
				}
				catch (Exception ex)
				{
					// The error is recorded but not rethrown, so a failure in this method returns
					// normally to the caller.
					_taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Hard-deletes one password. The method checks that the item exists and is accessible,
		/// starts deleting the whole vault secret, then removes the row and all rows that depend on
		/// it. If the vault call throws, the database rows are left in place.
		/// </summary>
		public void DeletePassword(int id)
		{
			using (_taskManager.StartTask("Passwords", "DELETE_PASSWORD"))
			{
				_taskManager.WriteParameter("PASSWORD_ID", id);

				try
				{
					DocumentationAccessHelper.EnsureAccessToExistingItem(_securityContext,
						LinkedItemType.Password, id);

					var (objectName, version) = GetPasswordObjectNameAndVersion(id);

					DeletePasswordFromVault(objectName, version, true);

					DeletePasswordCore(id);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Reads the row's ObjectName and Version through CYNEDEXDecryptString inside
		/// OpenCryptoKey, keeping the stored text when the call yields null. First throws when the
		/// id has no row.
		/// </summary>
		private (string ObjectName, string Version) GetPasswordObjectNameAndVersion(int id)
		{
			using (var context = _dbContextFactory.Create())
			{
				var pwdBasicInfo = context.OpenCryptoKey(ctx =>
					ctx.Passwords
						.Where(p => p.ID == id)
						.Select(p => new
						{
							ObjectName =
								EnterpriseServerContext.CYNEDEXDecryptString(p.ObjectName) ?? p.ObjectName,
							Version = EnterpriseServerContext.CYNEDEXDecryptString(p.Version) ?? p.Version,
						})
						.First());

				return (pwdBasicInfo.ObjectName, pwdBasicInfo.Version);
			}
		}

		/// <summary>
		/// Removes a password and everything that refers to it in one transaction. This covers tags
		/// on the password, tags on other items that point to it, access items, log, history, share
		/// history, and finally the row itself. ExecuteDelete runs each statement directly without
		/// the change tracker. If any statement throws, disposing the transaction without Commit
		/// rolls all of them back.
		/// </summary>
		private void DeletePasswordCore(int id)
		{
			using (var context = _dbContextFactory.Create())
			{
				using (var transaction = context.Database.BeginTransaction())
				{
					context.TaggedItems
						.Where(t => t.LinkedItemId == id && t.LinkedItemType == (int)LinkedItemType.Password)
						.ExecuteDelete();

					context.TaggedItems
						.Where(t => t.TagTypeId == id && t.TagType == (int)TagType.Password)
						.ExecuteDelete();

					context.AccessItems
						.Where(a => a.LinkedItemId == id && a.LinkedItemType == (int)LinkedItemType.Password)
						.ExecuteDelete();

					context.PasswordsLog
						.Where(l => l.PasswordId == id)
						.ExecuteDelete();

					context.PasswordsHistory
						.Where(h => h.PasswordId == id)
						.ExecuteDelete();

					context.PasswordsShareHistory
						.Where(s => s.PasswordId == id)
						.ExecuteDelete();

					context.Passwords
						.Where(p => p.ID == id)
						.ExecuteDelete();

					transaction.Commit();
				}
			}
		}

		/// <summary>
		/// A single UPDATE sets DeletedAt to the injected clock's current instant in UTC. It does
		/// no access check and leaves tags and the vault untouched.
		/// </summary>
		private void MarkPasswordDeleted(int id)
		{
			DateTime deletedAt;
			using (var context = _dbContextFactory.Create())
			{
				deletedAt = _clock.GetCurrentInstant().ToDateTimeUtc();
				context.Passwords
					.Where(p => p.ID == id)
					.ExecuteUpdate(s =>
						s.SetProperty(p => p.DeletedAt, deletedAt));
			}
		}

		/// <summary>
		/// Hard-deletes every password carrying an Account tag for this account. Distinct prevents
		/// the same password from being deleted twice when it carries several such tags. Each
		/// DeletePassword call checks access itself, and the first failure propagates and stops the
		/// loop.
		/// </summary>
		public void DeleteOrganizationUserPasswords(int accountId)
		{
			using (_taskManager.StartTask("Passwords", "DELETE_ORG_USER_PASSWORDS"))
			{
				_taskManager.WriteParameter("ACCOUNT_ID", accountId);

				using (var context = _dbContextFactory.Create())
				{
					var passwordIdsToDelete = context.TaggedItems
						.Where(t => t.TagType == (int)TagType.Account && t.TagTypeId == accountId &&
									t.LinkedItemType == (int)LinkedItemType.Password)
						.Select(t => t.LinkedItemId)
						.Distinct()
						.ToArray();

					foreach (var passwordId in passwordIdsToDelete)
					{
						DeletePassword(passwordId);
					}
				}
			}
		}

		/// <summary>
		/// Checks access to the exchange account, then reports whether any tagged item carries an
		/// Account tag with this account id.
		/// </summary>
		public async Task<bool> IsOrganizationUserPasswordsExists(int accountId)
		{
			_securityContext.CheckAccessToExchangeAccount(accountId);

			await using var db = _dbContextFactory.Create();

			return await db.TaggedItems.AnyAsync(t =>
				t.TagType == (int)TagType.Account && t.TagTypeId == accountId);
		}

		public Password GetPasswordById(int id)
		{
			// Reads as the current user. Callers with no user context use
			// GetPasswordByIdAndActorId with an explicit actor.
			return GetPasswordByIdAndActorId(id, _securityContext.User.UserId);
		}

		/// <summary>
		/// Builds a Password from the data provider's rows, where each row is one tag and also
		/// repeats the password's own columns. The first row supplies the password fields, and
		/// First throws when there are no rows. Value is always the mask "********", which
		/// UpdatePassword and UpdateMfaSecretKey treat as the sentinel for an unchanged value.
		/// </summary>
		public Password GetPasswordByIdAndActorId(int id, int actorId)
		{
			using (_taskManager.StartTask("Passwords", "GET_PASSWORD_BY_ID"))
			{
				_taskManager.WriteParameter("PASSWORD_ID", id);

				try
				{
					using (var reader = _dataProvider.GetPasswordById(actorId, id))
					{
						var gettedTags = reader.CreateListFromDataReader<PasswordTag>().ToArray();

						var tagArq = gettedTags.First();

						var createdByUsername = _userController.Value.GetUserInternally(tagArq.CreatedBy)?.UserName ?? string.Empty;
						// The second user lookup is skipped when creator and updater are the same
						// user.
						var updatedByUsername = tagArq.CreatedBy != tagArq.UpdatedBy
							? _userController.Value.GetUserInternally(tagArq.UpdatedBy)?.UserName ?? string.Empty
							: createdByUsername;

						var result = new Password()
						{
							Id = tagArq.Id ?? 0,
							CreatedDate = tagArq.CreatedDate,
							IsPrivate = tagArq.IsPrivate ?? false,
							UserId = tagArq.UserId ?? 0,
							Description = tagArq.Description,
							UserName = tagArq.UserName,
							CreatedBy = tagArq.CreatedBy,
							CreatedByUsername = createdByUsername,
							UpdatedBy = tagArq.UpdatedBy,
							UpdatedByUsername = updatedByUsername,
							TagItemModels = new List<TaggedItem>(),
							Value = "********",
							ObjectName = tagArq.ObjectName,
							UpdatedDate = tagArq.UpdatedDate,
							Version = tagArq.Version,
							NotifyOnAccess = tagArq.NotifyOnAccess,
							ContainsMfaSecretKey = tagArq.ContainsMfaSecretKey
						};

						// Every row becomes a TaggedItem. Missing ids default to 0 and a missing
						// tag type becomes -1.
						foreach (var tag in gettedTags)
						{
							result.TagItemModels.Add(new TaggedItem()
							{
								Id = tag.TaggedItemId ?? 0,
								TagType = (TagType)(tag.TagTypeInt ?? -1),
								UserId = tag.UserId ?? 0,
								LinkedItemType = (LinkedItemType)(tag.TagItemTypeInt ?? 0),
								CreatedDate = tag.CreatedDate,
								LinkedItemId = tag.TagItemId ?? 0,
								TagTypeId = tag.TagTypeId ?? 0,
								TagTypeName = tag.TagTypeName
							});
						}

						return result;
					}
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Returns one page of the password's share history after checking access to the password.
		/// An optional text filter can target one column or search all requested columns, and users
		/// that no longer exist are shown by their recovered names.
		/// </summary>
		public async Task<PagedData<PasswordShareHistory>> GetPasswordShareHistory(int passwordId,
			DataQueryOptions queryOptions)
		{
			DocumentationAccessHelper.EnsureAccess(_securityContext, LinkedItemType.Password, passwordId);

			await using var db = _dbContextFactory.Create();

			var query = db.PasswordsShareHistory.Include(x => x.User)
				.Where(x => x.PasswordId == passwordId)
				.AsQueryable();

			// Maps a column name to a predicate factory. A FilterColumn that is not one of these
			// keys makes the indexer below throw KeyNotFoundException.
			var searchableColumns =
				new Dictionary<string, Func<string, Expression<Func<PasswordsShareHistoryEntity, bool>>>>
				{
					{ nameof(PasswordShareHistory.Username), (value) => x => x.User.Username.Contains(value) },
					{ nameof(PasswordShareHistory.SentToEmail), (value) => x => x.SentToEmail.Contains(value) }
				};

			if (!string.IsNullOrEmpty(queryOptions.FilterValue))
			{
				if (queryOptions.FilterColumn == null)
				{
					// Builds x => false || p1(x) || p2(x) ... over the requested
					// SearchableColumns, skipping names not in the map. For columns Username and
					// SentToEmail with value "ann", a row matches when either contains "ann".
					// Starting from the constant false means no known columns give no rows at all.
					var parameter = Expression.Parameter(typeof(PasswordsShareHistoryEntity), "x");
					Expression body = Expression.Constant(false);
					foreach (var column in queryOptions.SearchableColumns)
					{
						if (searchableColumns.TryGetValue(column, out var exprTemplate))
						{
							var expr = exprTemplate(queryOptions.FilterValue);
							body = Expression.OrElse(body, Expression.Invoke(expr, parameter));
						}
					}

					var lambda = Expression.Lambda<Func<PasswordsShareHistoryEntity, bool>>(body, parameter);

					query = query.Where(lambda);
				}
				else
				{
					var searchExpression = searchableColumns[queryOptions.FilterColumn](queryOptions.FilterValue);
					query = query.Where(searchExpression);
				}
			}

			// The total is counted after filtering but before paging, so it covers all matching
			// rows.
			var total = await query.CountAsync();

			var orderColumns = new Dictionary<string, Expression<Func<PasswordsShareHistoryEntity, object>>>
			{
				{ nameof(PasswordShareHistory.Date), (x) => x.Date },
				{ nameof(PasswordShareHistory.ExpirationDate), (x) => x.ExpirationDate }
			};

			if (!string.IsNullOrEmpty(queryOptions.OrderBy))
			{
				// The OrderBy text is read as "Column [DESC]": "ExpirationDate desc" sorts newest
				// expiry first because the direction is upper-cased, and "Date" alone sorts
				// ascending. An unknown column falls back to Date descending.
				var orderParts = queryOptions.OrderBy.Split(' ');
				var columnName = orderParts[0];
				var descending = orderParts.Length > 1 && orderParts[1].ToUpper() == "DESC";

				if (orderColumns.TryGetValue(columnName, out var orderExpression))
				{
					query = descending ? query.OrderByDescending(orderExpression) : query.OrderBy(orderExpression);
				}
				else
				{
					query = query.OrderByDescending(x => x.Date);
				}
			}
			else
			{
				query = query.OrderByDescending(x => x.Date);
			}

			query = query.Skip(queryOptions.StartRow).Take(queryOptions.PageSize);

			// The projection keeps UserId and whether the User row still exists, so shares made by
			// deleted users can be given names afterwards.
			var result = query.Select(x => new
			{
				Share = new PasswordShareHistory
				{
					Id = x.Id,
					PasswordId = x.PasswordId,
					Username = x.User != null ? x.User.Username : null,
					Date = x.Date,
					ExpirationDate = x.ExpirationDate,
					SentToEmail = x.SentToEmail
				},
				x.UserId,
				UserExists = x.User != null
			}).ToArray();

			var deletedIds = result
				.Where(r => !r.UserExists && r.UserId.HasValue)
				.Select(r => r.UserId!.Value)
				.ToArray();

			if (deletedIds.Length > 0)
			{
				// Fetch the names of the users that have been deleted from the DB.
				var deletedUsernames = db.OpenCryptoKey(() => DeletedAuthorNames.Get(db, deletedIds));
				foreach (var r in result.Where(r => !r.UserExists && r.UserId.HasValue))
				{
					r.Share.Username = deletedUsernames[r.UserId!.Value];
				}
			}

			var shares = result.Select(r => r.Share).ToArray();

			return new PagedData<PasswordShareHistory>
			{
				Data = shares,
				Total = total
			};
		}

		/// <summary>
		/// Lists every version of the password's vault secret, newest by creation first. The
		/// version string is the last segment of the version id. For example, an id ending in
		/// "/secrets/Passwords-7-admin/abc123" gives "abc123". Nothing is logged.
		/// </summary>
		public PasswordHistory[] GetPasswordsHistory(int id)
		{
			var client = GetKeyVaultClient(out var baseUrl);
			var password = GetPasswordById(id);

			var result = new List<PasswordHistory>();
			foreach (var property in client.GetPropertiesOfSecretVersions(password.ObjectName))
				result.Add(new PasswordHistory
				{
					Version = property.Id.ToString().Split('/')[^1],
					Updated = property.UpdatedOn?.DateTime,
					Enabled = property.Enabled,
					Created = property.CreatedOn?.DateTime,
					Expires = property.ExpiresOn?.DateTime,
					NotBefore = property.NotBefore?.DateTime,
					RecoveryLevel = property.RecoveryLevel
				});

			return result.OrderByDescending(o => o.Created).ToArray();
		}

		/// <summary>
		/// Writes a new secret version unless the value is the mask, then updates the row. A
		/// non-privileged caller cannot change notifyOnAccess, and the MFA flag is kept or
		/// re-derived. Renames references to this password to the new description.
		/// </summary>
		private void UpdatePassword(int passwordId, string description, bool isPrivate, int userId,
			DateTime createdDate,
			DateTime updatedDate, int updatedBy, string value, bool notifyOnAccess)
		{
			using (_taskManager.StartTask("Passwords", "UPDATE_PASSWORD"))
			{
				_taskManager.WriteParameter("PASSWORD_ID", passwordId);
				_taskManager.WriteParameter("USER_ID", userId);
				_taskManager.WriteParameter("DESCRIPTION", description);
				_taskManager.WriteParameter("IS_PRIVATE", isPrivate);
				_taskManager.WriteParameter("UPDATED_BY", updatedBy);
				try
				{
					// "********" means the value did not change, so the current version is kept.
					// Any other value becomes a new vault version, the previous version is
					// disabled, and the new version is stored on the row.
					var version = value != "********"
						? SetPasswordToVault(GetPasswordById(passwordId).ObjectName, value,
							_dataProvider.GetPasswordVersion(passwordId))
						: _dataProvider.GetPasswordVersion(passwordId);

					// Re-reads the row with actor id 1 and fills a Password from the first row of
					// the reader.
					var password = _dataProvider.GetPasswordById(1, passwordId).FillObjectFromDataReader<Password>();

					// Callers who are not system admins, not the creator and not among the owner's
					// authorizers keep the stored NotifyOnAccess, so their requested value is
					// ignored.
					if (!_securityContext.HasAdminSystemRole(_securityContext.User) &&
						_securityContext.User.UserId != password.CreatedBy &&
						!_accessItemsController.Value.GetAuthorizers(password.UserId).Contains(_securityContext.User.UserId))
					{
						notifyOnAccess = password.NotifyOnAccess;
					}

					// A recorded MFA state is passed through unchanged. A null state is resolved
					// by checking the vault before the row is written.
					var containsMfaSecretKey = password.ContainsMfaSecretKey
						?? IsMfaSecretKeyExistsByPasswordIdForStateSync(passwordId);

					_dataProvider.UpdatePassword(passwordId, description, isPrivate, userId, createdDate, updatedDate,
						updatedBy, version, notifyOnAccess, containsMfaSecretKey);

					// Password tags on Documents items carry the password's description as their
					// name, so they are renamed to match.
					_taggedItemsController.Value.UpdateTaggedItemsNameByTagTypeAndTagTypeId(TagType.Password,
						passwordId,
						LinkedItemType.Documents, description);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Stores an MFA secret next to the password's vault object. A masked value leaves
		/// everything untouched. Any other value is written with no previous version to disable,
		/// and the row is then marked as containing an MFA key.
		/// </summary>
		public void UpdateMfaSecretKey(int passwordId, string value)
		{
			using (_taskManager.StartTask("Passwords", "UPDATE_MFA_SECRET_KEY"))
			{
				_taskManager.WriteParameter("PASSWORD_ID", passwordId);

				try
				{
					if (value != "********")
					{
						var password = GetPasswordById(passwordId);

						SetPasswordToVault($"{SecretKeyPrefix}-{password.ObjectName}", value, null);

						UpdatePasswordMfaSecretKeyState(passwordId, true);
					}
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Updates a password and replaces its whole tag set. A null tag array throws before any
		/// task is opened.
		/// </summary>
		public void UpdatePasswordWithTags(int passwordId, string description, bool isPrivate,
			TagItemModel[] selectedTags, int updatedBy, string value, bool notifyOnAccess)
		{
			ArgumentNullException.ThrowIfNull(selectedTags, nameof(selectedTags));
			var selectedTagsResult = TagItemModelNormalizer.Normalize(selectedTags);

			using (var task = _taskManager.StartTask("Passwords", "UPDATE_PASSWORD_WITH_TAGS"))
			{
				_taskManager.WriteParameter("PASSWORD_ID", passwordId);
				_taskManager.WriteParameter("DESCRIPTION", description);
				_taskManager.WriteParameter("IS_PRIVATE", isPrivate);

				try
				{
					var password = GetPasswordById(passwordId);
					if (password == null)
					{
						throw new ObjectNotFoundException($"Password with id = {passwordId} not found.");
					}

					var updatedDate = DateTime.UtcNow;
					// The description is HTML-decoded before it is stored, so "A &amp; B" is saved
					// as "A & B". The log entry below uses the text as received.
					UpdatePassword(password.Id, HttpUtility.HtmlDecode(description), isPrivate, password.UserId,
						password.CreatedDate, updatedDate, updatedBy, value, notifyOnAccess);

					// All existing tags on the password are removed and the normalized list is
					// added back, each with the same updatedDate as the row.
					_taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(password.Id,
						(int)LinkedItemType.Password);

					foreach (var tagType in selectedTagsResult)
					{
						_taggedItemsController.Value.AddTaggedItem(password.UserId, (int)tagType.TagType, tagType.Id,
							(int)LinkedItemType.Password, passwordId, updatedDate, tagType.Text);
					}

					var tagsDescription =
						$"Text: {description}, Is Private: {isPrivate}, Tag Types: {string.Join(", ", selectedTagsResult.Select(t => t.Text.Truncate(200)))}";
					_passwordsLogController.Value.AddPasswordLog(updatedBy, passwordId, updatedDate,
						string.Format(CultureInfo.InvariantCulture, PASSWORD_UPDATED, passwordId, tagsDescription));
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Returns the current secret value after logging the request. When NotifyOnAccess is on,
		/// it mails the authorizers first. A failed notification throws, so the value is not
		/// returned in that case.
		/// </summary>
		public string GetPasswordValueById(int id, PasswordRequestType passwordRequestType = PasswordRequestType.INFO)
		{
			var pwd = GetPasswordById(id);

			LogPasswordRequest(id, passwordRequestType, pwd.Version, "Password value");

			SendPasswordAccessLetter(pwd);
			
			return GetPasswordFromVault(pwd.ObjectName);
		}

		/// <summary>
		/// Logs the request and reads the MFA secret stored under the prefixed object name. No
		/// access notification is sent.
		/// </summary>
		public string GetMfaSecretKeyByPasswordId(int id, PasswordRequestType passwordRequestType = PasswordRequestType.INFO)
		{
			var pwd = GetPasswordById(id);

			LogPasswordRequest(id, passwordRequestType, pwd.Version, "MFA code");
			
			return GetPasswordFromVault($"{SecretKeyPrefix}-{pwd.ObjectName}");
		}

		/// <summary>
		/// Any failure, including a missing password or a missing vault secret, gives false.
		/// Whitespace-only secrets also count as absent.
		/// </summary>
		public bool IsMfaSecretKeyExistsByPasswordId(int id, PasswordRequestType passwordRequestType = PasswordRequestType.INFO)
		{
			try
			{
				var pwd = GetPasswordById(id);

				return !string.IsNullOrWhiteSpace(GetPasswordFromVault($"{SecretKeyPrefix}-{pwd.ObjectName}"));
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Same check as IsMfaSecretKeyExistsByPasswordId, but it looks the row up with actor id 1
		/// instead of the current user. It is used when the stored MFA state is being synchronized.
		/// </summary>
		private bool IsMfaSecretKeyExistsByPasswordIdForStateSync(int id)
		{
			try
			{
				var pwd = GetPasswordByIdAndActorId(id, 1);

				return !string.IsNullOrWhiteSpace(GetPasswordFromVault($"{SecretKeyPrefix}-{pwd.ObjectName}"));
			}
			catch (Exception)
			{
				return false;
			}
		}

		public AuthOtpCode GetTotPassword(int passwordId, PasswordRequestType passwordRequestType)
		{
			var pwd = GetPasswordById(passwordId);

			LogPasswordRequest(passwordId, passwordRequestType, pwd.Version, "TOT Password");

			var secretKey = GetPasswordFromVault($"{SecretKeyPrefix}-{pwd.ObjectName}");

			// The stored MFA secret is passed to AuthOtpService to produce the current one-time
			// code.
			return AuthOtpService.GetAuthOtpBySecret(secretKey);
		}

		public string GetPasswordValueByIdVersion(int id, string version)
		{
			var objectName = GetPasswordById(id).ObjectName;
			// The log entry records the current user, or 1 when there is no user context.
			_passwordsLogController.Value.AddPasswordLog(_securityContext.User?.UserId ?? 1, id, DateTime.UtcNow,
				"History password value (version: " + version + ") requested from Vault");
			return GetPasswordFromVault(objectName, version);
		}

		public string GetPasswordValueById(int id, int userId, string message)
		{
			var pwd = GetPasswordById(id);
			// message is used as a format string with the version as {0}, for example "...
			// (version: {0})". Any other braces in it make string.Format throw.
			_passwordsLogController.Value.AddPasswordLog(userId, id, DateTime.UtcNow,
				string.Format(message, pwd.Version));
			return GetPasswordFromVault(pwd.ObjectName);
		}

		public int GetPasswordId(int itemId, int accountId, int customerId)
		{
			var user = _organizationController.Value.GetAccount(itemId, accountId);
			var userPassword = GetUserRenewedPassword(user, customerId);

			if (userPassword is not null)
				return userPassword.Id;

			// Returns 0 when the account has no matching password.
			return 0;
		}

		/// <summary>
		/// Finds the stored password for an organization user. Candidates are the customer's
		/// non-deleted passwords whose decrypted description equals the user principal name. Each
		/// candidate is flagged by whether it carries an Account tag for this account id, and
		/// candidates are ordered by id.
		/// </summary>
		public Password GetUserRenewedPassword(OrganizationUser user, int customerId)
		{
			List<(Password Password, bool HasTag)> userPasswords;
			using (var context = _dbContextFactory.Create())
			{
				userPasswords = context.OpenCryptoKey(ctx =>
				{
					var passwordsQuery = ctx.Passwords
						.Where(p => p.UserId == customerId
							&& p.DeletedAt == null
							&& (EnterpriseServerContext.CYNEDEXDecryptString(p.Description) ?? p.Description) ==
								user.UserPrincipalName);

					var taggedItemsQuery = ctx.TaggedItems
						.Where(ti => ti.TagType == (int)TagType.Account
							&& ti.TagTypeId == user.AccountId
							&& ti.LinkedItemType == (int)LinkedItemType.Password);

					return passwordsQuery
						.GroupJoin(
							taggedItemsQuery,
							p => p.ID,
							t => t.LinkedItemId,
							(p, tags) => new { p, tags })
						.OrderBy(x => x.p.ID)
						.Select(x => new
						{
							Password = new Password
							{
								Id = x.p.ID,
								UserId = x.p.UserId,
								Description = EnterpriseServerContext.CYNEDEXDecryptString(x.p.Description) ?? x.p.Description,
								ObjectName = EnterpriseServerContext.CYNEDEXDecryptString(x.p.ObjectName) ?? x.p.ObjectName,
								CreatedDate = x.p.CreatedDate,
								UpdatedDate = x.p.UpdatedDate,
								IsPrivate = x.p.IsPrivate,
								NotifyOnAccess = x.p.NotifyOnAccess ?? false,
								ContainsMfaSecretKey = x.p.ContainsMfaSecretKey,
								CreatedBy = x.p.CreatedBy,
								UpdatedBy = x.p.UpdatedBy,
							},
							HasTag = x.tags.Any()
						})
						.Select(x => new ValueTuple<Password, bool>(x.Password, x.HasTag))
						.ToList();
				});
			}

			if (userPasswords.Count == 0)
				return null;

			// A single candidate is returned whether or not it is tagged. Its MFA state is filled
			// in first when it was never recorded.
			if (userPasswords.Count == 1)
			{
				var hostedSolutionPassword = userPasswords[0].Password;

				if (hostedSolutionPassword.ContainsMfaSecretKey == null)
					UpdatePasswordMfaSecretKeyState(new[] { hostedSolutionPassword });

				return hostedSolutionPassword;
			}
			else
			{
				// With several candidates, the lowest-id tagged one wins. For example, with ids 5
				// and 9 where only 9 is tagged, 9 is returned. When none is tagged, FirstOrDefault
				// yields the default tuple, whose Password is null.
				var hostedSolutionPassword = userPasswords.FirstOrDefault(x => x.HasTag).Password;

				if (hostedSolutionPassword == null)
					return null;

				if (hostedSolutionPassword.ContainsMfaSecretKey == null)
					UpdatePasswordMfaSecretKeyState(new[] { hostedSolutionPassword });

				return hostedSolutionPassword;
			}
		}
		
		/// <summary>
		/// Saves a regenerated account password. An existing matching password gets a new value;
		/// otherwise one is created, unless onlyUpdate is set. Either way the Account tag is then
		/// ensured. Nothing happens when the vault is not available, and that check runs before the
		/// null check on user.
		/// </summary>
		public void AddOrUpdateRenewedUserPassword(OrganizationUser user, string passwordText, int customerId,
			int? customerIdBefore = null, bool onlyUpdate = false)
		{
			if (!KeyVaultAvailable())
				return;

			if (user is null)
				throw new ArgumentNullException(nameof(user));
			
			int? passwordId = null;

			// The existing password is searched under customerIdBefore when it is given, otherwise
			// under customerId.
			var password = GetUserRenewedPassword(user, customerIdBefore.GetValueOrDefault(customerId));
			
			if (password is null)
			{
				if (!onlyUpdate)
				{
					passwordId = AddPassword(user.UserPrincipalName, false, customerId, Array.Empty<TagItemModel>(),
								LinkedItemType.Password, DateTime.UtcNow, DateTime.UtcNow, customerId, customerId, passwordText, false);
				}
			}
			else
			{
				passwordId = password.Id;
				// The existing row is updated with customerId as its owner and as the updater,
				// keeping its description, privacy and notification flag.
				UpdatePassword(password.Id, password.Description, password.IsPrivate, customerId, password.CreatedDate, DateTime.UtcNow,
					customerId, passwordText, password.NotifyOnAccess);
				_passwordsLogController.Value.AddPasswordLog(1, passwordId.Value, DateTime.UtcNow,
					PASSWORD_RENEWED);
			}
			
			if (passwordId.HasValue)
			{
				_taggedItemsController.Value.AddTaggedItemIfNotExists(customerId, TagType.Account, user.AccountId,
					LinkedItemType.Password, passwordId.Value, DateTime.UtcNow, user.DisplayName);
			}
		}

		public string GetApplicationSecret(int orgItemId, string applicationClientId)
		{
			if (applicationClientId.IsNullOrEmpty())
				return null;

			// The cache either returns a stored secret for this client id or calls the loader,
			// which reads it from the vault. A null or empty client id returns null without
			// touching the cache.
			return _secretsCache.Value.GetApplicationSecret(applicationClientId,
				appId => GetApplicationSecretFromVault(orgItemId, appId));
		}

		private string GetApplicationSecretFromVault(int orgItemId, string appId)
		{
			try
			{
				// Keys take the form "Secret-<orgItemId>-<client id>". A vault error whose message
				// or inner message contains NotFound gives null; any other error is rethrown.
				var keyName = GetVaultKey(appId, orgItemId);
				return GetPasswordFromVault(keyName);
			}
			catch (Exception ex)
			{
				if (ex.Message.Contains(NotFound, StringComparison.InvariantCultureIgnoreCase) ||
					(ex.InnerException != null &&
					 ex.InnerException.Message.Contains(NotFound, StringComparison.InvariantCultureIgnoreCase)))
				{
					return null;
				}

				throw;
			}
		}

		private string GetTenantRefreshTokenFromVault(int orgItemId, Guid tenantId)
		{
			try
			{
				var keyName = GetVaultKey(orgItemId, tenantId);
				return GetPasswordFromVault(keyName);
			}
			catch (Exception ex)
			{
				if (ex.Message.Contains(NotFound, StringComparison.InvariantCultureIgnoreCase) ||
					(ex.InnerException != null &&
					 ex.InnerException.Message.Contains(NotFound, StringComparison.InvariantCultureIgnoreCase)))
				{
					return null;
				}

				throw;
			}
		}

		public string GetApplicationSecretWithoutCache(int orgItemId, string applicationClientId)
		{
			return GetApplicationSecretFromVault(orgItemId, applicationClientId);
		}

		public string GetTenantRefreshToken(int orgItemId, Guid tenantId)
		{
			return GetTenantRefreshTokenFromVault(orgItemId, tenantId);
		}

		/// <summary>
		/// Writes the secret as a new vault version without disabling earlier ones. It then drops
		/// the cached entry so the next GetApplicationSecret reads the new value.
		/// </summary>
		public void SaveApplicationSecret(int orgItemId, string applicationClientId, string secret)
		{
			var keyName = GetVaultKey(applicationClientId, orgItemId);
			SetPasswordToVault(keyName, secret, null);
			_secretsCache.Value.RemoveApplicationSecret(applicationClientId);
		}

		public void SaveTenantRefreshToken(int orgItemId, Guid tenantId, string refreshToken)
		{
			var keyName = GetVaultKey(orgItemId, tenantId);
			SetPasswordToVault(keyName, refreshToken, null);
		}

		/// <summary>
		/// Sets the requires-authorization flag on the given passwords through the data provider
		/// and logs each password whose flag actually changes. Access is checked for every distinct
		/// id before anything is written, so one inaccessible id stops the whole call.
		/// </summary>
		public void SetRequiresAuthorization(List<int> ids, bool required)
		{
			List<int> changedIds = [];

			void logChanges()
			{
				// GetPasswordUpdates compares each row's current IsPrivate with the requested
				// value. It must run before the update below, because afterwards no row would
				// differ.
				changedIds = GetPasswordUpdates();
			}

			ArgumentNullException.ThrowIfNull(ids, nameof(ids));

			using (_taskManager.StartTask("Passwords", "SET_REQUIRES_AUTHORIZATION"))
			{
				_taskManager.WriteParameter("PASSWORD_IDS", string.Join(",", ids));
				_taskManager.WriteParameter("REQUIRES_AUTHORIZATION", required);

				foreach (var id in ids.Distinct())
					DocumentationAccessHelper.EnsureAccessToExistingItem(_securityContext, LinkedItemType.Password, id);

				changedIds = [];

				// When a peer switches authorization on, the changed ids are computed directly and
				// the peer's access to them is kept. In every other case they are computed inside
				// TryLog.
				if (required && _securityContext.User.IsPeer)
				{
					changedIds = GetPasswordUpdates();

					_accessItemsController.Value.KeepAccessForPeerWhoClosed(LinkedItemType.Password, changedIds);
				}
				else
				{
					DocumentationLogEntries.TryLog(_taskManager, logChanges);
				}

				_dataProvider.SetPasswordsRequiresAuthorization(ids, required);

				// Only ids whose stored value differed get a log entry. Ids already in the
				// requested state are updated silently.
				foreach (var id in changedIds)
					DocumentationLogEntries.TryLog(_taskManager, () =>
							_passwordsLogController.Value.AddPasswordLog(_securityContext.User.UserId,
						id,
						DateTime.UtcNow,
						DocumentationLogEntries.RequiresAuthorizationChanged(required)));
			}

			return;
			
			// A local function that captures ids and required. It lists ids whose IsPrivate
			// differs from required, using a fresh context.
			List<int> GetPasswordUpdates()
			{
				using (var dbContext = _dbContextFactory.Create())
				{
					return dbContext.Passwords
						.Where(p => ids.Contains(p.ID) && p.IsPrivate != required)
						.Select(p => p.ID)
						.ToList();
				}
			}
		}

		/// <summary>
		/// Creates or updates a password identified by name under the owner of the given package. A
		/// return of 0 from GetPasswordByName means no password exists yet, so a new one is added
		/// with the name as description.
		/// </summary>
		public void SavePasswordByName(int packageId, string name, string password)
		{
			using (_taskManager.StartTask("Passwords", "SavePasswordByName"))
			{
				_taskManager.WriteParameter("name", name);

				try
				{
					// get package
					var package = _dataProvider.GetPackage(_securityContext.User.UserId, packageId).FillObjectFromDataReader<PackageInfo>();

					// get password id
					var pwdId = _dataProvider.GetPasswordByName(package.UserId, name);

					if (pwdId == 0)
					{
						AddPassword(name, false, package.UserId, Array.Empty<TagItemModel>(), LinkedItemType.Password,
							DateTime.UtcNow,
							DateTime.UtcNow,
							_securityContext.User.UserId,
							_securityContext.User.UserId,
							password, false);
					}
					else
					{
						var pwd = GetPasswordById(pwdId);
						UpdatePassword(pwd.Id, pwd.Description, pwd.IsPrivate, pwd.UserId, pwd.CreatedDate, DateTime.UtcNow, _securityContext.User.UserId, password, pwd.NotifyOnAccess);
					}
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// For ("AB-cd-12", 5) the key is "Secret-5-abcd12": lower-cased, hyphens removed. A null
		/// client id gives "Secret-5-".
		/// </summary>
		internal static string GetVaultKey(string applicationClientId, int orgItemId)
		{
			if (applicationClientId == null)
				applicationClientId = "";
			return $"Secret-{orgItemId}-{applicationClientId.ToLowerInvariant().Replace("-", "", StringComparison.InvariantCultureIgnoreCase)}";
		}

		/// <summary>
		/// The tenant GUID is rendered in "D" form, lower-cased and stripped of hyphens, giving
		/// "RefreshToken-&lt;orgItemId&gt;-" followed by 32 hex digits.
		/// </summary>
		internal static string GetVaultKey(int orgItemId, Guid tenantId)
		{
			return
			$"RefreshToken-{orgItemId}-{tenantId.ToString("D", CultureInfo.InvariantCulture).ToLowerInvariant().Replace("-", "", StringComparison.InvariantCultureIgnoreCase)}";
		}

		/// <summary>
		/// Removes '.', ',', ' ', '_' and '&amp;' from the user name and keeps other characters.
		/// For example, (7, "ops.team_1") gives "Passwords-7-opsteam1".
		/// </summary>
		private string GetVaultKey(int id, string userName)
		{
			return
				$"Passwords-{id}-{userName.Replace(".", "").Replace(",", "").Replace(" ", "").Replace("_", "").Replace("&", "")}";
		}

		/// <summary>
		/// Reads a secret value, optionally at a given version. It returns null when no vault
		/// client can be built.
		/// </summary>
		private string GetPasswordFromVault(string key, string version = null)
		{
			var client = GetKeyVaultClient(out var baseUrl);
			if (client == null)
				return null;
			try
			{
				return client.GetSecret(key, version).Value.Value;
			}
			catch (global::Azure.RequestFailedException ex) when (ex.Message?.Contains("disabled secret") ?? false)
			{
				// A disabled version is read by enabling it briefly. The version is the given one,
				// or the newest by creation when none is given. The finally block disables it
				// again even when the read throws.
				var activeVersion = !string.IsNullOrEmpty(version)
					? version
					: GetLatestSecretVersion(client, key);

				client.UpdateSecretProperties(new SecretProperties(GetVersionUrl(baseUrl, key, activeVersion))
				{
					Enabled = true
				});

				try
				{
					return client.GetSecret(key, activeVersion).Value.Value;
				}
				finally
				{
					client.UpdateSecretProperties(new SecretProperties(GetVersionUrl(baseUrl, key, activeVersion))
					{
						Enabled = false
					});
				}
			}
		}

		/// <summary>
		/// Picks the version with the latest CreatedOn. First throws when the secret has no
		/// versions.
		/// </summary>
		private static string GetLatestSecretVersion(SecretClient client, string key)
		{
			var properties = client.GetPropertiesOfSecretVersions(key)
				.OrderByDescending(properties => properties.CreatedOn)
				.First();

			return properties.Version;
		}

		/// <summary>
		/// Builds "&lt;baseUrl&gt;/secrets/&lt;key&gt;[/&lt;version&gt;]", adding the slash after
		/// baseUrl only when it is missing, and omitting the version segment when version is empty.
		/// </summary>
		private static Uri GetVersionUrl(string baseUrl, string key, string version)
		{
			return new Uri(
				$"{baseUrl}{(baseUrl.EndsWith("/", StringComparison.InvariantCultureIgnoreCase) ? "" : "/")}secrets/{key}{(string.IsNullOrEmpty(version) ? "" : "/" + version)}");
		}

		/// <summary>
		/// Writes value as a new version of key and returns that version.
		/// </summary>
		private string SetPasswordToVault(string key, string value, string version)
		{
			var client = GetKeyVaultClient(out var baseUrl);

			var resVersion = client.SetSecret(key, value).Value.Properties.Version;

			// When a previous version is given, it is disabled and expired now, so only the new
			// version stays active.
			if (!string.IsNullOrEmpty(version))
			{
				try
				{
					client.UpdateSecretProperties(new SecretProperties(GetVersionUrl(baseUrl, key, version))
					{
						Enabled = false,
						NotBefore = null,
						ExpiresOn = DateTime.UtcNow
					});
				}
				catch (global::Azure.RequestFailedException ex) when (ex.Status == 404)
				{
					// Old version no longer exists in Key Vault (e.g. already permanently deleted),
					// there is nothing to disable - the password itself was saved as a new version.
					_taskManager.WriteWarning(ex, $"The previous version '{version}' of vault secret '{key}' no longer exists, so it was not disabled. The new version '{resVersion}' is saved.");
				}
			}

			return resVersion;
		}

		/// <summary>
		/// Enables the given version of the secret and returns the version reported back by the
		/// vault.
		/// </summary>
		private string EnablePasswordToVault(string key, string version)
		{
			var client = GetKeyVaultClient(out var baseUrl);

			return client.UpdateSecretProperties(new SecretProperties(GetVersionUrl(baseUrl, key, version))
			{
				Enabled = true
			}).Value.Version;
		}

		/// <summary>
		/// With physical set, deletion of the whole secret, including all versions, is started
		/// without waiting, and null is returned. Otherwise only the given version is disabled and
		/// expired, and its version is returned.
		/// </summary>
		private string DeletePasswordFromVault(string key, string version, bool physical)
		{
			var client = GetKeyVaultClient(out var baseUrl);

			if (physical)
			{
				client.StartDeleteSecret(key);
				return null;
			}

			return client.UpdateSecretProperties(new SecretProperties(GetVersionUrl(baseUrl, key, version))
			{
				Enabled = false,
				NotBefore = null,
				ExpiresOn = DateTime.UtcNow
			}).Value.Version;
		}

		/// <summary>
		/// Builds a new SecretClient on every call from the Key Vault policy settings read with
		/// user id 1. It returns null, with baseUrl null, when the client id or client secret is
		/// empty. The enabled flag is not consulted here.
		/// </summary>
		private SecretClient GetKeyVaultClient(out string baseUrl)
		{
			var userSettings =
				_userController.Value.GetUserSettingsBehalfOfUser(1,
					UserSettings.AZURE_KEY_VAULT_POLICY);

			var clientId = userSettings[UserSettings.AZURE_KEY_VAULT_CLIENT_ID];
			var clientSecret = userSettings[UserSettings.AZURE_KEY_VAULT_CLIENT_SECRET];
			var tenantId = userSettings[UserSettings.AZURE_KEY_VAULT_TENANT_ID];
			var keyVaultUrl = userSettings[UserSettings.AZURE_KEY_VAULT_BASE_URL];

			if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(clientSecret))
			{
				baseUrl = null;
				return null;
			}

			var credential = new ClientSecretCredential(tenantId, clientId, clientSecret);
			baseUrl = keyVaultUrl;
			var client = new SecretClient(new Uri(keyVaultUrl), credential);

			return client;
		}

		/// <summary>
		/// True only when the enabled setting equals "True" ignoring case, such as "true" or
		/// "TRUE", and client id, client secret and base URL are all non-empty.
		/// </summary>
		public bool KeyVaultAvailable()
		{
			var userSettings =
				_userController.Value.GetUserSettingsBehalfOfUser(1,
					UserSettings.AZURE_KEY_VAULT_POLICY);

			var enabled = userSettings[UserSettings.AZURE_KEY_VAULT_ENABLED];
			var clientId = userSettings[UserSettings.AZURE_KEY_VAULT_CLIENT_ID];
			var clientSecret = userSettings[UserSettings.AZURE_KEY_VAULT_CLIENT_SECRET];
			var keyVaultUrl = userSettings[UserSettings.AZURE_KEY_VAULT_BASE_URL];

			return
				bool.TrueString.Equals(enabled, StringComparison.InvariantCultureIgnoreCase) &&
				!clientId.IsNullOrEmpty() &&
				!clientSecret.IsNullOrEmpty() &&
				!keyVaultUrl.IsNullOrEmpty();
		}

		/// <summary>
		/// Generates a random password using the organization's password settings and stores it for
		/// the device. A new password is created with a Device tag when none exists; otherwise the
		/// existing one is updated. Returns the generated plain text.
		/// </summary>
		public string GenerateDevicePassword(Guid deviceId, string description, bool isPrivate)
		{
			var device = _windowsAgentController.Value.GetDevice(deviceId);

			// get package
			var package = _dataProvider.GetPackage(_securityContext.User.UserId, device.PackageId).FillObjectFromDataReader<PackageInfo>();

			var devicePassword = GetDevicePassword(device);
			var pwd = PasswordGenerator.GenerateRandomPassword(_organizationController.Value.GetOrganizationPasswordSettings(device.ItemID));

			if (devicePassword == null)
			{
				var tags = new TagItemModel[]
				{
					new()
					{
						TagType = TagType.Device,
						TagTypeInt = (int)TagType.Device,
						Id = device.ID,
						Text = device.Name
					} 
				};

				AddPassword(description, isPrivate, package.UserId, tags, LinkedItemType.Password, DateTime.UtcNow, DateTime.UtcNow, _securityContext.User.UserId, _securityContext.User.UserId, pwd, false);
			}
			else
			{
				// The existing device password is updated with updatedBy 1, isPrivate false and
				// its stored description and notification flag.
				UpdatePassword(devicePassword.Id, devicePassword.Description, false, devicePassword.UserId, devicePassword.CreatedDate, DateTime.UtcNow, 1, pwd, devicePassword.NotifyOnAccess);
			}

			return pwd;
		}

		public void RemoveDevicePassword(Guid deviceGuid, string description)
		{
			var device = _windowsAgentController.Value.GetDevice(deviceGuid);

			// get package
			var package = _dataProvider.GetPackage(_securityContext.User.UserId, device.PackageId).FillObjectFromDataReader<PackageInfo>();

			// The device password is found through its Device tag and removed with a hard delete,
			// which includes its vault secret.
			var devicePassword = GetDevicePassword(device);
			if (devicePassword != null)
			{
				DeletePassword(devicePassword.Id);
			}
		}

		/// <summary>
		/// Saves BitLocker recovery keys to the vault, using one password item per drive letter and key protector.
		/// Existing items are updated with the reported key, which is saved as a new password version.
		/// Items that no longer have a matching key reported by the agent are deleted.
		/// </summary>
		public void SaveBitLockerRecoveryKeys(Guid deviceGuid, BitLockerRecoveryKeyInfo[] keys)
		{
			// Produces descriptions such as "BitLocker Recovery Key - C: (ID: <protector id>)".
			// GetDeviceIdsWithSavedBitLockerKeys recognizes this form as per-drive.
			const string DescriptionTemplate = "BitLocker Recovery Key - {0} (ID: {1})";

			using (_taskManager.StartTask("Passwords", "SaveBitLockerRecoveryKeys"))
			{
				_taskManager.WriteParameter("DEVICE_GUID", deviceGuid);
				// A null keys array is logged as 0 here and then throws at the foreach below,
				// ending in WriteError.
				_taskManager.WriteParameter("KEYS_COUNT", keys?.Length ?? 0);

				try
				{
					var device = _windowsAgentController.Value.GetDevice(deviceGuid);
					var package = _dataProvider.GetPackage(_securityContext.User.UserId, device.PackageId).FillObjectFromDataReader<PackageInfo>();
					var userId = package.UserId;

					HashSet<int> seenPasswordIds = new HashSet<int>();

					foreach (var key in keys)
					{
						// A key with no recovery password is skipped. Its existing item is then
						// never marked as seen, so the cleanup below deletes it.
						if (string.IsNullOrEmpty(key.RecoveryPassword))
							continue;

						// Search by the new unique description format
						string keyIdUpper = Guid.TryParse(key.KeyProtectorId, out var guidObj)
							? guidObj.ToString("D").ToUpper()
							: key.KeyProtectorId;

						var searchDescription = string.Format(DescriptionTemplate, key.MountPoint, keyIdUpper);
						// Looks up an existing item by description, taking at most one row.
						var paged = GetPasswordsPaged(userId, nameof(Password.Description), searchDescription,
							nameof(Password.CreatedDate), 0, 1, null, false, false);

						if (paged.Items != null && paged.Items.Length > 0)
						{
							var existingPwd = paged.Items[0];
							seenPasswordIds.Add(existingPwd.Id);

							// The reported key becomes a new vault version and the previous
							// version is disabled. The description is rewritten in the normalized
							// form.
							UpdatePassword(
								existingPwd.Id,
								searchDescription,
								false,
								userId,
								existingPwd.CreatedDate,
								DateTime.UtcNow,
								userId,
								key.RecoveryPassword,
								false);
						}
						else
						{
							var tags = new TagItemModel[]
							{
								new() { TagType = TagType.Device, TagTypeInt = (int)TagType.Device, Id = device.ID, Text = device.Name }
							};

							int newPwdId = AddPassword(
								description: searchDescription,
								isPrivate: false,
								userId: userId,
								tagTypes: tags,
								linkedItemType: LinkedItemType.Password,
								createdDate: DateTime.UtcNow,
								updatedDate: DateTime.UtcNow,
								createdBy: userId,
								updatedBy: userId,
								value: key.RecoveryPassword,
								notifyOnAccess: false);

							seenPasswordIds.Add(newPwdId);
						}
					}

					// Cleanup: delete items that are no longer active on the agent
					// Search by the device tag, then check the description prefix in memory.
					var relatedPaged = GetRelatedPasswordsByTagsPaged(userId, nameof(Password.Description), PASSWORD_DESCRIPTION_PREFIX + "%",
						nameof(Password.CreatedDate), 0, int.MaxValue, (int)TagType.Device, device.ID, 0,
						(int)LinkedItemType.Password, false, false);

					if (relatedPaged.Items != null)
					{
						foreach (var pwd in relatedPaged.Items)
						{
							// Items that start with the prefix but were neither updated nor
							// created in this call are hard-deleted along with their vault
							// secrets.
							if (pwd.Description.StartsWith(PASSWORD_DESCRIPTION_PREFIX) && !seenPasswordIds.Contains(pwd.Id))
							{
								// Always perform hard delete for formatting issues or duplicates
								DeletePassword(pwd.Id);
								_taskManager.WriteParameter("DELETED_PASSWORD_ID", pwd.Id);
							}
						}
					}
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Checks for a BitLocker item on the given drive among passwords tagged with the device.
		/// For drive "C:" the pattern is "BitLocker Recovery Key - C:%". With checkVault set, the
		/// first match counts only if its vault value can be read and is non-empty.
		/// </summary>
		public bool IsBitLockerKeySaved(Guid deviceGuid, string driveLetter, bool checkVault)
		{
			var device = _windowsAgentController.Value.GetDevice(deviceGuid);
			var package = _dataProvider.GetPackage(_securityContext.User.UserId, device.PackageId).FillObjectFromDataReader<PackageInfo>();
			var userId = package.UserId;

			var descriptionSearch = PASSWORD_DESCRIPTION_PREFIX + driveLetter + "%";
			var paged = GetRelatedPasswordsByTagsPaged(userId, nameof(Password.Description), descriptionSearch,
				nameof(Password.CreatedDate), 0, 1, (int)TagType.Device, device.ID, 0,
				(int)LinkedItemType.Password, false, false);

			if (paged.Items == null || paged.Items.Length == 0)
				return false;

			if (!checkVault)
				return true;

			var pwd = GetPasswordById(paged.Items[0].Id);

			return !string.IsNullOrEmpty(GetValueFromVaultByKey(pwd.ObjectName));
		}

		/// <summary>
		/// Returns null instead of throwing when the vault reports the key as not found, judged by
		/// NotFound in the message or inner message. Other errors propagate.
		/// </summary>
		public string GetValueFromVaultByKey(string key)
		{
			try
			{
				return GetPasswordFromVault(key);
			}
			catch (Exception ex)
			{
				if (ex.Message.Contains(NotFound, StringComparison.InvariantCultureIgnoreCase) ||
					(ex.InnerException != null &&
					 ex.InnerException.Message.Contains(NotFound, StringComparison.InvariantCultureIgnoreCase)))
				{
					return null;
				}

				throw;
			}
		}

		public void SaveValueToVaultByKey(string key, string value)
		{
			SetPasswordToVault(key, value, null);
		}

		/// <summary>
		/// Mails the password owner's authorizers when the password has NotifyOnAccess set. The
		/// subject and body come from a template evaluated with the password, the current user and
		/// the access time. A non-zero send result or any other error is recorded and rethrown.
		/// </summary>
		private void SendPasswordAccessLetter(Password pwd)
		{
			if (!pwd.NotifyOnAccess)
				return;

			using (_taskManager.StartTask("PasswordsController", "SendPasswordAccessLetter"))
			{
				try
				{
					var template = _userController.Value.GetMailTemplate(1, "DocumentationPasswordAccessNotificationLetter");

					var from = template.From;
					var cc = template.CC;
					var subject = template.Subject;
					bool isHtml = true;
					var body = isHtml ? template.HtmlBody : template.TextBody;
					var priority = template.Priority;

					// AccessTime uses the server's local time, formatted with the current culture.
					var variables =
						new DocumentationPasswordAccessNotificationLetter
						{
							Settings = _userController.Value.GetUserSettings(1, "DocumentationPasswordAccessNotificationLetter"),
							Priority = priority,
							AccessTime = DateTime.Now.ToString(),
							Password = pwd,
							User = _userController.Value.GetUserInternally(_securityContext.User.UserId)
						}.GetTemplateHashtable(_userController.Value, _organizationController.Value);

					subject = _packageController.Value.EvaluateTemplate(subject, variables);
					body = _packageController.Value.EvaluateTemplate(body, variables);

					// All authorizer email addresses are joined with commas into a single
					// recipient string.
					var messageToAuthorizers = _accessItemsController.Value.GetAuthorizers(pwd.UserId).Select(x => _userController.Value.GetUserInternally(x).Email);

					var result = _mailHelper.Value.SendMessage(from, string.Join(",", messageToAuthorizers), cc, subject, body,
						_userController.Value.GetUserGlobalMailCSSSettings(1), priority, isHtml);

					if (result != 0)
						throw new BasePanelException($"Send message finished with error, error code - {result}");
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Enables the password manager button when a partner organization is configured and either
		/// the logged-in user is an Administrator or the organization belongs to the user's owner.
		/// When the user has no owner, the organization must belong to the user itself. For
		/// example, user 40 with OwnerId 12 sees it when the organization's UserId is 12.
		/// </summary>
		public PasswordManagerButton GetPasswordManagementButton()
		{
			var org = GetPartnerOrg();

			if (org is null)
				return new PasswordManagerButton();

			var loggedUser = _userController.Value.GetUser(_securityContext.User.UserId);

			var upperUser = loggedUser.OwnerId > 0
				? _userController.Value.GetUser(loggedUser.OwnerId)
					: loggedUser;

			var shouldShowFunctionality = loggedUser.Role == UserRole.Administrator
				|| (org.UserId == upperUser.UserId);

			return shouldShowFunctionality
				? new PasswordManagerButton { Enabled = true, PartnerOrgUserId = org.UserId }
				: new PasswordManagerButton();
		}

		public async Task<List<PasswordsAccessTokenViewDbModel>> GetPasswordsByIds(List<int> ids)
		{
			using var dbContext = _dbContextFactory.Create();

			// One query returns id, stored description and owner for the given ids. Ids with no
			// row are simply absent from the list.
			return await dbContext.Passwords
				.Where(p => ids.Contains(p.ID))
				.Select(p => new PasswordsAccessTokenViewDbModel
				{
					Id = p.ID,
					PasswordDescription = p.Description,
					PasswordUserId = p.UserId
				}).ToListAsync();
		}

		private Organization GetPartnerOrg()
		{
			var systemSettings = _systemController.Value.GetSystemSettings("PartnerOrgSettings");
			// Yields null when the settings group is missing or has no PartnerOrgId value, so no
			// organization lookup is made.
			var orgIdValue = systemSettings?.GetValueOrDefault("PartnerOrgId", string.Empty);

			return string.IsNullOrEmpty(orgIdValue)
				? null
				: _organizationController.Value.GetOrganizationById(orgIdValue);
		}

		private void LogPasswordRequest(int id, PasswordRequestType passwordRequestType, string pwdVersion,
			string passwordTypeName)
		{
			// For a View request with type name "Password value" and version "v1" the text is
			// "Password value was shown (version: v1)". Types other than View and Copy, such as
			// the INFO default, produce the "requested from Vault" text.
			var message = passwordRequestType switch
			{
				PasswordRequestType.View => passwordTypeName + " was shown (version: " + pwdVersion + ")",
				PasswordRequestType.Copy => passwordTypeName + " was copied to clipboard (version: " + pwdVersion + ")",
				_ => $"Current {passwordTypeName} for password value (version: {pwdVersion}) requested from Vault",
			};

			// Logged as the current user, or as 1 when there is no user context.
			_passwordsLogController.Value.AddPasswordLog(_securityContext.User?.UserId ?? 1, id, DateTime.UtcNow, message);
		}

		/// <summary>
		/// For each password, the MFA state is checked in the vault and written to both the tracked
		/// entity and the passed object. All changes are saved once at the end. Ids with no row are
		/// skipped and their objects keep a null state.
		/// </summary>
		private void UpdatePasswordMfaSecretKeyState(Password[] passwords)
		{
			using (var db = _dbContextFactory.Create())
			{
				foreach (var password in passwords)
				{
					var passwordEntity = db.Passwords.Find(password.Id);

					if (passwordEntity != null)
					{
						passwordEntity.ContainsMfaSecretKey = IsMfaSecretKeyExistsByPasswordIdForStateSync(password.Id);

						password.ContainsMfaSecretKey = passwordEntity.ContainsMfaSecretKey;
					}
				}

				db.SaveChanges();
			}
		}

		/// <summary>
		/// Stores the given MFA state on one row. Nothing is saved when the row does not exist.
		/// </summary>
		private void UpdatePasswordMfaSecretKeyState(int passwordId, bool containsMfaSecretKey)
		{
			using (var db = _dbContextFactory.Create())
			{
				var passwordEntity = db.Passwords.Find(passwordId);

				if (passwordEntity != null)
				{
					passwordEntity.ContainsMfaSecretKey = containsMfaSecretKey;

					db.SaveChanges();
				}
			}
		}
	}
}
