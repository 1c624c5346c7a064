using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using NodaTime;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.System;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ObjectAuditLog
{
	public class ObjectAuditLogController : IObjectAuditLogController
	{
		private readonly IDbContextFactory _dbContextFactory;
		private readonly SecurityContext _securityContext;
		private readonly ITaskManager _taskManager;
		private readonly Defer<ISystemController> _systemController;
		private readonly IClock _clock;

		private const int MaxContentTypeLength = 200;
		public const string ObjectAccessDeniedMessage = "Access to the history of the object is denied.";
		private const int MaxMessageLength = 200;

		public ObjectAuditLogController(
			IDbContextFactory dbContextFactory,
			SecurityContext securityContext,
			Defer<ISystemController> systemController,
			ITaskManager taskManager,
			IClock clock)
		{
			_dbContextFactory = dbContextFactory;
			_securityContext = securityContext;
			_taskManager = taskManager;
			_clock = clock;
			_systemController = systemController;
		}

		/// <summary>
		/// Checks if the user has access to the object
		/// </summary>
		/// <param name="db">Database context</param>
		/// <param name="objectTypeId">Object type</param>
		/// <param name="objectId">Object id as string</param>
		/// <returns>Itme id of object if found or null.</returns>
		/// <exception cref="UnauthorizedAccessException">Object not found and user is not admin</exception>
		private int? CheckAccessToObject(EnterpriseServerContext db, int objectTypeId, string objectId)
		{
			// Find itemId.
			// Just simple support for now
			int accountId;
			int? itemId = null;
			// Only Account objects resolve to an owner item; any other type, or a non-numeric id,
			// leaves itemId null so only administrators pass.
			if (objectTypeId == (int)ObjectAuditLogObjectType.Account && int.TryParse(objectId, out accountId))
			{
				// FirstOrDefault yields 0 when no account matches, so itemId becomes 0 rather than
				// null and the access check runs against item 0.
				itemId = db.ExchangeAccounts.Where(a => a.AccountID == accountId).Select(a => a.ItemID).FirstOrDefault();
			}

			// if owner found - check access
			// else -only admin allowed
			if (itemId.HasValue)
			{
				_securityContext.CheckAccess(itemId.Value);
			}
			else if (!_securityContext.IsAdministrator)
			{
				throw new UnauthorizedAccessException(ObjectAccessDeniedMessage);
			}
			return itemId;
		}

		/// <summary>
		/// Loads log record with access check
		/// </summary>
		/// <param name="id">Log record id to load</param>
		public ObjectAuditLogDetailed GetObjectAuditLogDetailed(long id)
		{
			using var db = _dbContextFactory.Create();
			ObjectAuditLogEntity logRecord = db.ObjectAuditLog.Find(id);
			// A missing record gets the same denial as a forbidden one, so ids cannot be probed
			// for existence.
			if (logRecord == null)
					throw new UnauthorizedAccessException(ObjectAccessDeniedMessage);
			try
			{
				CheckAccessToObject(db, logRecord.ObjectTypeId, logRecord.ObjectId);
			}
			catch (Exception e) when (e is not DbException)
			{
				// convert any other exception to access exception to hide message
				throw new UnauthorizedAccessException(ObjectAccessDeniedMessage);
			}

			return new ObjectAuditLogDetailed
			{
				Content = _systemController.Value.DecryptBigData(logRecord.Content),
				PrevContent = logRecord.PrevId.HasValue ? _systemController.Value.DecryptBigData(db.ObjectAuditLog.Find(logRecord.PrevId)?.Content) : null,
				ActorId = logRecord.ActorId,
				ActorName = db.Users.Find(logRecord.ActorId)?.Username,
				CreateDateUtc = logRecord.CreateDateUtc,
				Message = logRecord.Message,
				IsScheduler = logRecord.IsScheduler,
				Source = logRecord.Source
			};
		}

		/// <summary>
		/// Returns small version of AOL records sorted by date desc
		/// </summary>
		public PagedData<ObjectAuditLogGridRow> GetObjectAuditLogGridRowsPaged(
			ObjectAuditLogObjectType objectType,
			string objectId,
			int itemId,
			int page,
			int pageSize)
		{
			using var db = _dbContextFactory.Create();

			// The owner resolved from the object wins over the caller's itemId; the passed value
			// is used only when no owner is found.
			itemId = CheckAccessToObject(db, (int)objectType, objectId) ?? itemId;

			var log = db.ObjectAuditLog.Include(row => row.Actor)
				.Where(row => row.ObjectTypeId == (int)objectType && row.ObjectId == objectId && row.ActionTypeId != (int)ObjectAuditLogActionType.None);

			var serviceItem = db.ServiceItems
				.Include(x => x.ItemType)
				.FirstOrDefault(x => x.ItemType.DisplayName == "Organization" && x.ItemID == itemId);

			// Rows are materialised with ToArray inside OpenCryptoKey so content is decrypted
			// while the key is open; PagedData holds the page as an array.
			return db.OpenCryptoKey(() => new PagedData<ObjectAuditLogGridRow>
			{
				TotalRowCount = log.SafeCount(),
				Data = log.OrderByDescending(row => row.Id)
					.Page(page, pageSize)
					.ToArray()
					.Select(row =>
					{
						var isDecryptable = _systemController.Value.IsBigDataDecryptable(row.Content);
						return new ObjectAuditLogGridRow
							{
								Id = row.Id,
								HasChanges = !isDecryptable || (row.PrevId != null && row.ActionTypeId != (int)ObjectAuditLogActionType.Delete),
								ContentType = isDecryptable,
								Message = row.Message,
								ActionTypeId = row.ActionTypeId,
								CreateDateUtc = row.CreateDateUtc,
								ActorId = row.ActorId,
								OrganizationId = serviceItem?.Id,
								OrganizationName = serviceItem?.Name,
								ActorName = row.Actor.Username,
								IsScheduler = row.IsScheduler,
								Source = row.Source
							};
					}).ToArray()
			});
		}

		public ObjectAuditLogGridRow[] GetObjectAuditLogGridRows(
			ObjectAuditLogObjectType objectType, string objectId, int itemId)
			=> GetObjectAuditLogGridRowsPaged(objectType, objectId, itemId, 0, int.MaxValue).Data;

		public void Log(ObjectAuditLogObjectType objectType, string objectId, ObjectAuditLogActionType actionType, string message)
		{
			try
			{
				using var db = _dbContextFactory.Create();
				var backgroundTask = _taskManager.TopTask;
				var result = new ObjectAuditLogEntity
				{
					ActionTypeId = (int)actionType,
					ActorId = _securityContext.User.UserId,
					IsScheduler = backgroundTask?.IsScheduler ?? false,
					Source = backgroundTask?.Source,
					Content = null,
					ObjectId = objectId,
					ObjectTypeId = (int)objectType,
					ContentType = null,
					Message = FitMessage(message),
					CreateDateUtc = _clock.GetCurrentInstant().ToDateTimeUtc()
				};
				db.Add(result);
				db.SaveChanges();
			}
			catch (Exception ex)
			{
				// error occurs in container scope and this service scope, to avoid break controller action we catch this exception.
				using var task = _taskManager.StartTask("OBJECT_AUDIT_LOG", "LOG");
				_taskManager.WriteError(ex);
			}
		}

		public void Log<T>(
			ObjectAuditLogObjectType objectType, string objectId, ObjectAuditLogActionType actionType, string message,
			T content,
			Func<T>? prevContent = null)
		{
			// Blocks the caller until the async log finishes; LogAsync catches its own exceptions,
			// so Wait only rethrows what escapes that handler.
			Task.Run(async () =>
			{
				await LogAsync(objectType, objectId, actionType, message, content, prevContent);
			}).Wait();
		}

		public async Task LogAsync<T>(
			ObjectAuditLogObjectType objectType, string objectId, ObjectAuditLogActionType actionType, string message,
			T content)
			=> await LogAsync(objectType, objectId, actionType, message, content, null);

		public async Task LogAsync<T>(
			ObjectAuditLogObjectType objectType, string objectId, ObjectAuditLogActionType actionType, string message,
			T content,
			Func<T>? prevContent)
		{
			try
			{
				await using var db = _dbContextFactory.Create();
				var backgroundTask = _taskManager.TopTask;
				var result = new ObjectAuditLogEntity
				{
					ActionTypeId = (int)actionType,
					ActorId = _securityContext.User.UserId,
					IsScheduler = backgroundTask?.IsScheduler ?? false,
					Source = backgroundTask?.Source,
					Content = object.Equals(content, default(T)) ? null : _systemController.Value.EncryptBigData(JsonConvert.SerializeObject(content)),
					ObjectId = objectId,
					ObjectTypeId = (int)objectType,
					ContentType = GetSafeContentType<T>(),
					Message = FitMessage(message),
					CreateDateUtc = DateTime.UtcNow
				};

				// define PrevId
				long? prevId = null;
				// Only Change and Delete link to a previous state; other actions start with a null
				// PrevId.
				if (actionType == ObjectAuditLogActionType.Change ||
				    actionType == ObjectAuditLogActionType.Delete)
				{
					// Runs before the new record is added, so the lookup cannot find the record
					// being written.
					prevId = await GetPrevObjectId(objectType, objectId, prevContent, db, result);
				}

				result.PrevId = prevId;

				await db.AddAsync(result);
				await db.SaveChangesAsync();
			}
			catch (Exception ex)
			{
				// error occurs in container scope and this service scope, to avoid break controller action we catch this exception.
				using var task = _taskManager.StartTask("OBJECT_AUDIT_LOG", "LOG");
				_taskManager.WriteError(ex);
			}
		}

		private async Task<long?> GetPrevObjectId<T>(ObjectAuditLogObjectType objectType, string objectId, Func<T>? prevContent, EnterpriseServerContext db,
			ObjectAuditLogEntity result)
		{
			// try find in db last record of this object
			var prevId = await db.ObjectAuditLog
				.AsNoTracking()
				.Where(o => o.ObjectId == result.ObjectId && o.ObjectTypeId == result.ObjectTypeId && o.ContentType == result.ContentType)
				.OrderByDescending(o => o.Id)
				.Select(o => o.Id)
				.FirstOrDefaultAsync();

			// Ids start above 0, so 0 here means FirstOrDefaultAsync found no earlier record.
			if (prevId != 0)
				return prevId;

			// create first record
			// Notice: only one task allowed to add this kind of records! Otherwise we will receive dupes in db.
			// Now all tasks started from task manager ARE synchronous
			long? firstId = null;
			// The earlier state is only computed when no prior record exists, keeping the callback
			// lazy.
			var content = prevContent != null ? prevContent() : default;
			if (!object.Equals(content, default(T)) && prevContent != null)
			{
				var prevEntity = new ObjectAuditLogEntity
				{
					ActionTypeId = (int)ObjectAuditLogActionType.None,
					ActorId = _securityContext.User.UserId,
					Content = _systemController.Value.EncryptBigData(JsonConvert.SerializeObject(content)),
					ObjectId = objectId,
					ObjectTypeId = (int)objectType,
					ContentType = GetSafeContentType<T>(),
					Message = FIRST_RECORD_MESSAGE,
					PrevId = null,
					CreateDateUtc = DateTime.UtcNow
				};
				await db.AddAsync(prevEntity);
				// Saved immediately so the generated Id is available for the new record's PrevId.
				await db.SaveChangesAsync();

				// rewrite prevId to last one for use later
				firstId = prevEntity.Id;
			}

			return firstId;
		}

		private const string FIRST_RECORD_MESSAGE = "First object state";

		/// <summary>
		/// Crops text if it's length is too big
		/// </summary>
		/// <param name="message">Message to crop</param>
		/// <returns>Cropped message</returns>
		private static string FitMessage(string message)
		{
			// Cuts to 199 characters plus an ellipsis, so the result is exactly 200; a
			// 250-character message becomes 199 + "…".
			return (!string.IsNullOrEmpty(message) && message.Length > MaxMessageLength) ? message.Substring(0, MaxMessageLength - 1) + "…" : message;
		}

		/// <summary>
		/// Returns type name cropped to the MaxContentTypeLenght length 
		/// </summary>
		/// <typeparam name="T">Type to log</typeparam>
		/// <returns>Type full name</returns>
		private static string? GetSafeContentType<T>()
		{
			var result = typeof(T).FullName;
			// Type names longer than the 200-character limit are cut with no marker; null
			// FullName, as for generic parameters, passes through.
			return (result != null && result.Length > MaxContentTypeLength) ? result.Substring(0, MaxContentTypeLength) : result;
		}
	}
}
