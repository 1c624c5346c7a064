/*
 * Manages per-user access rows that gate viewing of private notes, passwords, certificates,
 * gallery albums, assets, documents and runbooks, together with the request-and-approve flow
 * around them. A pincode request first checks a token issued by the email or SMS confirm methods.
 * It then mails every resolved authorizer, reuses or creates a Pending row, stamps that row's
 * reason and link expiration, and writes a history row. Approvers read the request through
 * GetInfoForConfirmation and decide through ConfirmRequest, which mails the requester, opens the
 * row on approval and records the review. CanViewItem decides viewing from role, privacy, the
 * user's newest row and its time window, and RemoveExpiredAccess purges expired rows; many methods
 * trace their inputs and errors through a task-manager task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Confirmation;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Code.Documentation.Certificate;
using TalleRex.EnterpriseServer.Code.Documentation.Documents;
using TalleRex.EnterpriseServer.Code.Documentation.Notes;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Users;

using TalleRex.EnterpriseServer.Code.AssetManager;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.Documentation.Access
{
    /// <summary>
    /// Implements IAccessItemsController. Every collaborator is injected, and the Defer-wrapped
    /// ones are reached through .Value only at the point where a method needs them.
    /// </summary>
    public class AccessItemsController: IAccessItemsController
    {
        #region [Constants]

        /// <summary>
        /// Log text for a new request: {0} is the requester's user name and {1} the lower-cased
        /// item type, e.g. "U user requested access for password".
        /// </summary>
        private const string REQUEST_ACCESS1 = "{0} user requested access for {1}";
        /// <summary>
        /// The approval and decline texts share positions: {0} is the requester, {1} the reviewer
        /// and {2} the hours value read from the request row before it is updated.
        /// </summary>
        private const string REQUEST_ACCESS_APPROVED = "Request access for {0} user approved by {1} user, Access Expiration: {2}";
        private const string REQUEST_ACCESS_DECLINED = "Request access for {0} user declined by {1} user, Access Expiration: {2}";
        /// <summary>
        /// {0} is the viewer name, {1} the True/False outcome, {2} the reason code and {3} the
        /// lower-cased item type. Arguments must follow the index numbers, not the order in which
        /// the placeholders appear in the text.
        /// </summary>
        private const string TRY_VIEW_NOTE1 = "{0} user try view the {3}. Can view - {1}, reason - {2}";
        /// <summary>
        /// Here {0} is the actor and {1} the item type; unlike the three templates below there is
        /// no slot for user names.
        /// </summary>
        private const string CLEAN_ACCESS_LIST1 = "Access list for {1} clean by {0}";
        /// <summary>
        /// Shared shape for created, deleted and updated: {0} is the actor name, {1} the
        /// comma-joined affected user names and {2} the lower-cased item type.
        /// </summary>
        private const string CREATED_ACCESS_LIST1 = "Access list for {2} created by {0}. Users: {1}";
        private const string DELETED_ACCESS_LIST1 = "Access list for {2} deleted by {0}. Users: {1}";
        private const string UPDATED_ACCESS_LIST1 = "Access list for {2} updated by {0}. Users: {1}";

        /// <summary>
        /// Sentinel stored in the view-hours column meaning the grant has no time limit.
        /// CanViewItem skips its elapsed-time check when it sees this value, and
        /// KeepAccessForPeerWhoClosed writes it.
        /// </summary>
        private const int NeverExpiresHours = -1;

        #endregion

        #region [Private Controllers]
        private readonly Defer<ICertificatesController> _certificatesController;
        private readonly Defer<ICertificatesLogController> _certificatesLogController;

        private readonly IDataProvider _dataProvider;
        private readonly IDocumentationDataProvider _documentationDataProvider;
        private readonly Defer<IDocumentsController> _documentsController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<INotesController> _notesController;
        private readonly Defer<INotesLogController> _notesLogController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IPasswordsController> _passwordsController;
        private readonly Defer<IPasswordsLogController> _passwordsLogController;
        /// <summary>
        /// Supplies the acting user's id and peer flag. Most methods take the actor from here;
        /// CanViewItem takes it from its parameter instead.
        /// </summary>
        private readonly SecurityContext _securityContext;
        private readonly Defer<IServerController> _serverController;
        private readonly Defer<ISystemController> _systemController;
        /// <summary>
        /// Task scope and trace sink. StartTask opens a disposable scope, WriteParameter records
        /// inputs, and WriteError returns an exception that callers throw, so errors are recorded
        /// before they propagate.
        /// </summary>
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IAssetManagerController> _assetManagerController;

        /// <summary>
        /// Clock source used only by the album request path; the other paths read DateTime.UtcNow
        /// directly.
        /// </summary>
        private readonly Defer<IClock> _clock;
        /// <summary>
        /// Creates EF Core contexts. Each method that needs one creates and disposes its own, so no
        /// tracked entity is shared between methods.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        #endregion

        #region [Constructors]

        /// <summary>
        /// Only stores the dependencies; no collaborator is called here.
        /// </summary>
        public AccessItemsController(
            Defer<IUserController> userController,
            Defer<IPackageController> packageController,
            ITaskManager taskManager,
            Defer<IPasswordsController> passwordsController,
            Defer<INotesController> notesController,
            Defer<INotesLogController> notesLogController,
            Defer<IPasswordsLogController> passwordsLogController,
            Defer<IMailHelper> mailHelper,
            IDataProvider dataProvider,
            Defer<IOrganizationController> organizationController,
            Defer<ICertificatesLogController> certificatesLogController,
            Defer<ICertificatesController> certificatesController,
            SecurityContext securityContext,
            Defer<IServerController> serverController,
            Defer<ISystemController> systemController,
            IDocumentationDataProvider documentationDataProvider,
            IDbContextFactory dbContextFactory,
            Defer<IAssetManagerController> assetManagerController,
            Defer<IClock> clock,
            Defer<IDocumentsController> documentsController)
        {
            _documentsController = documentsController;
            _certificatesController = certificatesController;
            _securityContext = securityContext;
            _certificatesLogController = certificatesLogController;
            _organizationController = organizationController;
            _dataProvider = dataProvider;
            _mailHelper = mailHelper;
            _passwordsLogController = passwordsLogController;
            _notesLogController = notesLogController;
            _userController = userController;
            _packageController = packageController;
            _taskManager = taskManager;
            _passwordsController = passwordsController;
            _notesController = notesController;
            _documentationDataProvider = documentationDataProvider;
            _dbContextFactory = dbContextFactory;
            _assetManagerController = assetManagerController;
            _clock = clock;
            _serverController = serverController;
            _systemController = systemController;
        }

        #endregion

        #region [Interface Implementaion]
        /// <summary>
        /// Reads one access row by id and maps the data reader onto AccessItem. What comes back for
        /// an unknown id is decided by FillObjectFromDataReader.
        /// </summary>
        public AccessItem GetAccessItemById(int id)
        {
            using (_taskManager.StartTask("AccessItems", "GET_ACCESS_ITEM_BY_ID"))
            {
                _taskManager.WriteParameter("ACCESS_ITEM_ID", id);

                try
                {
                    var result = ObjectUtils.FillObjectFromDataReader<AccessItem>(_dataProvider.GetAccessItemById(id));

                    return result;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns at most one row per access user: rows are grouped by AccessUserId and only the
        /// newest by CreatedDate is kept. Example: user 7 with rows created at 09:00 (Pending) and
        /// 11:00 (Open) yields only the 11:00 Open row. Several methods below build on this, so
        /// they find a Pending row only when it is that user's newest.
        /// </summary>
        public List<AccessItem> GetAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt)
        {
            try
            {
                return ObjectUtils.CreateListFromDataReader<AccessItem>(
                    _dataProvider.GetAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemTypeInt))
                    .GroupBy(o => o.AccessUserId)
                    .SelectMany(o => o.OrderByDescending(o1 => o1.CreatedDate).Take(1))
                    .ToList();
            }
            catch (Exception ex)
            {
                // The task scope is opened only when the read fails, so a successful read leaves
                // no trace. The bare throw keeps the original stack.
                using (_taskManager.StartTask("AccessItems", "GET_ACCESS_ITEMS_BY_LINKED_ITEM_ID_AND_LINKED_ITEM_TYPE"))
                {
                    _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
                    _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemTypeInt);
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Takes the first row the provider returns for this item and user, or null when there is
        /// none; the order comes from the provider. KeepAccessForPeerWhoClosed relies on the null
        /// case to detect a missing grant.
        /// </summary>
        public AccessItem GetAccessItemsByLinkedItemIdAndLinkedItemTypeAndAccessUserId
            (int linkedItemId, int linkedItemTypeInt, int accessUserId)
        {
            try
            {
                return ObjectUtils.CreateListFromDataReader<AccessItem>(
                        _dataProvider.GetAccessItemsByLinkedItemIdAndLinkedItemTypeAndAccessUserId(linkedItemId, linkedItemTypeInt, accessUserId))
                    .FirstOrDefault();
            }
            catch (Exception ex)
            {
                // As with the list reader, the trace exists only for failures and the bare throw
                // preserves the original exception.
                using (_taskManager.StartTask("AccessItems", "GET_ACCESS_ITEMS_BY_LINKED_ITEM_ID_AND_LINKED_ITEM_TYPE_AND_ACCESS_USER_ID"))
                {

                    _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
                    _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemTypeInt);
                    _taskManager.WriteParameter("ACCESS_USER_ID", accessUserId);
                    _taskManager.WriteError(ex);
                    throw;
                }
            }

        }

        /// <summary>
        /// Deletes a single row by id. No item log entry is written here, unlike the list-level
        /// methods.
        /// </summary>
        public void DeleteAccessItem(int id)
        {
            using (_taskManager.StartTask("AccessItems", "DELETE_ACCESS_ITEM"))
            {
                _taskManager.WriteParameter("ACCESS_ITEM_ID", id);

                try
                {
                    _dataProvider.DeleteAccessItem(id);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Clears every access row of one item. Then, when addToLog is set, it writes the
        /// clean-list entry into the item's log through AddToLogIfNeed.
        /// </summary>
        public void DeleteAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType, bool addToLog = true)
        {
            using (_taskManager.StartTask("AccessItems", "DELETE_ACCESS_ITEMS_BY_LINKED_ITEM_ID_AND_LINKED_ITEM_TYPE"))
            {
                _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
                _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);

                try
                {
                    _dataProvider.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, (int)linkedItemType);
                    // With logging off, the method ends right after the delete, so no user lookup
                    // happens.
                    if (!addToLog) return;

                    var currentUserId = _securityContext.User.UserId;

                    // This lookup runs after the delete, so a missing user still surfaces as an
                    // error even though the rows are already gone.
                    var currentUser = _userController.Value.GetUser(currentUserId) ?? throw new ObjectNotFoundException($"User with id {currentUserId} not found.");

                    AddToLogIfNeed(currentUserId, linkedItemId, string.Format(CLEAN_ACCESS_LIST1, currentUser.UserName, linkedItemType.ToString().ToLower()), true, linkedItemType);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Synchronizes an item's access list with the given array, keyed by AccessUserId. Users
        /// missing from the stored list are inserted and stored users missing from the array are
        /// deleted. Users present in both are rewritten only when their view hours or access-start
        /// time differ. Each non-empty group writes one log entry.
        /// </summary>
        public void UpdateAccessItems(LinkedItemType linkedItemType, int linkedItemId, AccessItem[] items)
        {
            using (_taskManager.StartTask("AccessItems", "ADD_ACCESS_NOTE"))
            {
                // Items are traced through their ToString, so the trace shows whatever AccessItem
                // renders.
                _taskManager.WriteParameter("ACCESS_ITEMS", string.Join(", ", items.Select(tt => tt.ToString())));
                _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
                _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);

                try
                {
                    // The acting user is resolved once up front and reused for all three log
                    // entries.
                    var currentUser = _userController.Value.GetUser(_securityContext.User.UserId);

                    // The stored list already holds one row per user, the newest, so the
                    // comparisons below are made against each user's latest row.
                    var currentValues = GetAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, (int)linkedItemType);

                    //add
                    var added = items.Where(o => !currentValues.Any(o1 => o1.AccessUserId == o.AccessUserId));

                    // remove
                    var removed = currentValues.Where(o => !items.Any(o1 => o1.AccessUserId == o.AccessUserId));

                    // update
                    var updated = items.Where(o => currentValues.Any(o1 => o1.AccessUserId == o.AccessUserId &&
                        (o1.ViewAvaialbleHours != o.ViewAvaialbleHours || o1.SettedAccessAvailable != o.SettedAccessAvailable)));

                    // The three queries above are deferred LINQ: they run on Any(), again in
                    // foreach, and again in the log call. Because currentValues and items are
                    // in-memory collections, re-running them yields the same sets even after the
                    // inserts below.
                    if (added.Any())
                    {
                        foreach (var item in added)
                        {
                            // Each insert carries exactly one serialized user, so a row maps to
                            // one user. Dates, comment, UpdatedBy and IP come from the caller's
                            // item, not from the security context.
                            _dataProvider.AddAccessItem((int)item.AccessStatus, XmlHelper.Serialize(new AccessItemModel[]
                            {
                                new AccessItemModel()
                                {
                                    AccessUserId = item.AccessUserId,
                                    AccessUserName = item.AccessUserName
                                }
                            }),
                            (int)linkedItemType,
                            linkedItemId,
                            item.CreatedDate,
                            item.Comment,
                            item.UpdatedBy,
                            item.UpdatedDate,
                            item.SettedAccessAvailable,
                            item.ViewAvaialbleHours,
                            item.IPAddress,
                            item.ExpirationDate);
                        }

                        // StoredUserNames re-reads the list after the inserts, so the logged names
                        // are the stored ones rather than the names the caller sent.
                        AddToLogIfNeed(
                            _securityContext.User.UserId,
                            linkedItemId,
                            string.Format(
                                CREATED_ACCESS_LIST1,
                                currentUser.UserName,
                                StoredUserNames(linkedItemType, linkedItemId, added),
                                linkedItemType.ToString().ToLower()),
                        true, linkedItemType, DateTime.UtcNow);
                    }

                    if (updated.Any())
                    {
                        foreach (var item in updated)
                        {
                            // An update is a delete by user followed by a fresh insert. The
                            // rewritten grant therefore gets a new row id and takes the caller's
                            // CreatedDate.
                            _dataProvider.DeleteAccessItemByUserId(new AccessItemModel[]
                            {
                                new AccessItemModel()
                                {
                                     AccessUserId= item.AccessUserId,
                                     AccessUserName= item.AccessUserName
                                }
                            }, linkedItemType, linkedItemId);

                            _dataProvider.AddAccessItem((int)item.AccessStatus, XmlHelper.Serialize(new AccessItemModel[]
                            {
                                new AccessItemModel()
                                {
                                    AccessUserId = item.AccessUserId,
                                    AccessUserName = item.AccessUserName
                                }
                            }),
                            (int)linkedItemType,
                            linkedItemId,
                            item.CreatedDate,
                            item.Comment,
                            item.UpdatedBy,
                            item.UpdatedDate,
                            item.SettedAccessAvailable,
                            item.ViewAvaialbleHours,
                            item.IPAddress,
                            item.ExpirationDate);
                        }

                        AddToLogIfNeed(
                            _securityContext.User.UserId,
                            linkedItemId,
                            string.Format(
                                UPDATED_ACCESS_LIST1,
                                currentUser.UserName,
                                StoredUserNames(linkedItemType, linkedItemId, updated),
                                linkedItemType.ToString().ToLower()),
                        true, linkedItemType, DateTime.UtcNow);
                    }

                    // Removed users are deleted by the id of their newest row. Their names come
                    // from the list read before the change, because the rows can no longer be
                    // re-read.
                    if (removed.Any())
                    {
                        foreach (var item in removed)
                        {
                            _dataProvider.DeleteAccessItem(item.Id);
                        }

                        AddToLogIfNeed(_securityContext.User.UserId,
                            linkedItemId,
                            string.Format(
                                DELETED_ACCESS_LIST1,
                                currentUser.UserName,
                                string.Join(", ", removed.Select(tt => tt.AccessUserName)),
                                linkedItemType.ToString().ToLower()),
                        true, linkedItemType, DateTime.UtcNow);
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns the comma-joined stored user names for the given items' user ids by re-reading
        /// the item's access list. Users whose rows are not found are left out, so the string can
        /// name fewer users than were passed in.
        /// </summary>
        private string StoredUserNames(LinkedItemType linkedItemType, int linkedItemId, IEnumerable<AccessItem> items)
        {
            // The HashSet makes each membership test constant-time, and duplicate ids in the input
            // collapse into one.
            var userIds = items.Select(item => item.AccessUserId).ToHashSet();
            return string.Join(", ",
                GetAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, (int)linkedItemType)
                    .Where(stored => userIds.Contains(stored.AccessUserId))
                    .Select(stored => stored.AccessUserName));
        }

        /// <summary>
        /// Gives the acting peer a never-expiring Open row on each listed item where they have no
        /// row yet. CanViewItem will later find that row with no time limit.
        /// </summary>
        public void KeepAccessForPeerWhoClosed(LinkedItemType linkedItemType, IEnumerable<int> linkedItemIds)
        {
            var context = _securityContext.User;
            // Non-peer users return at once, with no lookups and no rows written.
            if (!context.IsPeer)
            {
                return;
            }

            // A missing peer user throws before any item is touched.
            var peer = _userController.Value.GetUser(context.UserId) ?? throw new ObjectNotFoundException($"User with id {context.UserId} not found.");

            foreach (var linkedItemId in linkedItemIds)
            {
                // Existing rows of any status are left alone; only a completely missing row
                // triggers an insert. A second call for the same item therefore adds nothing.
                if (GetAccessItemsByLinkedItemIdAndLinkedItemTypeAndAccessUserId(linkedItemId, (int)linkedItemType, context.UserId) == null)
                {
                    var now = DateTime.UtcNow;
                    // The same instant is used for the created, updated and access-start dates,
                    // with NeverExpiresHours as the view hours. This call passes no IP address and
                    // no expiration date.
                    _dataProvider.AddAccessItem(
                        (int)AccessStatus.Open,
                        XmlHelper.Serialize(new AccessItemModel[] { new AccessItemModel { AccessUserId = context.UserId, AccessUserName = peer.UserName } }),
                        (int)linkedItemType,
                        linkedItemId,
                        now,
                        null,
                        context.UserId,
                        now,
                        now,
                        NeverExpiresHours);
                    // The log write is wrapped in DocumentationLogEntries.TryLog with the task
                    // manager. The peer's name fills both the actor slot and the user-list slot.
                    DocumentationLogEntries.TryLog(_taskManager, () => AddToLogIfNeed(
                        context.UserId, linkedItemId,
                        string.Format(CREATED_ACCESS_LIST1, peer.UserName, peer.UserName, linkedItemType.ToString().ToLower()),
                        true, linkedItemType, now));
                }
            }
        }

        /// <summary>
        /// Inserts one access row for the serialized user list and returns the provider's result,
        /// which callers use as the new row id. UpdatedBy is always the acting user, never a
        /// parameter.
        /// </summary>
        public int AddAccessItem(
            AccessStatus accessStatus,
            AccessItemModel[] accessUsers,
            LinkedItemType linkedItemType,
            int linkedItemId,
            DateTime createdDate,
            string comment,
            DateTime updatedDate,
            DateTime? setAccessAvailable,
            int? viewAvailableHours,
            bool addToLog = true,
            string ipAddress = null,
            DateTime? expirationDate = null)
        {
            var currentUserId = _securityContext.User.UserId;
            using (_taskManager.StartTask("AccessItems", "ADD_ACCESS_NOTE"))
            {
                _taskManager.WriteParameter("ACCESS_STATUS", accessStatus);
                _taskManager.WriteParameter("CREATED_DATE", createdDate);
                // Only user ids are traced; user names are not.
                _taskManager.WriteParameter("ACCESS_USERS", string.Join(", ", accessUsers.ToList().Select(tt => tt.AccessUserId)));
                _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
                _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
                _taskManager.WriteParameter("UPDATED_BY", currentUserId);
                _taskManager.WriteParameter("COMMENT", comment);
                _taskManager.WriteParameter("SET_ACCESS_AVAILABLE", setAccessAvailable);
                _taskManager.WriteParameter("VIEW_AVAILABLE_HOURS", viewAvailableHours);
                _taskManager.WriteParameter("IP_ADDRESS", ipAddress);
                _taskManager.WriteParameter("EXPIRATION_DATE", expirationDate);

                try
                {
                    // All users go into one XML payload, so a single call can carry several users.
                    var val = XmlHelper.Serialize(accessUsers);

                    var result = _dataProvider.AddAccessItem((int)accessStatus, val, (int)linkedItemType, linkedItemId, createdDate, comment, currentUserId, updatedDate, setAccessAvailable, viewAvailableHours, ipAddress, expirationDate);

                    // The actor is resolved after the insert and only for the log text. If the
                    // user is missing, the insert has already happened and the error still
                    // propagates.
                    var currentUser = _userController.Value.GetUser(currentUserId) ?? throw new ObjectNotFoundException($"User with id {currentUserId} not found.");

                    var commentForLog = comment;
                    // An explicit comment is logged verbatim. Only an empty or null one falls back
                    // to the created-list text naming the users, e.g. "Access list for password
                    // created by A. Users: B, C".
                    if (string.IsNullOrEmpty(commentForLog))
                    {
                        var updateUserNames = string.Join(", ", accessUsers.Select(tt => tt.AccessUserName));
                        commentForLog = string.Format(CREATED_ACCESS_LIST1, currentUser.UserName, updateUserNames, linkedItemType.ToString().ToLower());
                    }

                    // The log entry is dated with updatedDate, so it matches the row's own
                    // timestamp.
                    AddToLogIfNeed(currentUserId, linkedItemId, commentForLog, addToLog, linkedItemType, updatedDate);

                    return result;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Upsert variant. The provider returns the users that had no row before, and only those
        /// are logged as created; users already on the list are changed without a log entry.
        /// </summary>
        public void AddOrUpdateAccessItem(
            AccessStatus accessStatus,
            AccessItemModel[] accessUsers,
            LinkedItemType linkedItemType,
            int linkedItemId,
            DateTime createdDate,
            string comment,
            DateTime updatedDate,
            DateTime? setAccessAvailable,
            int? viewAvailableHours,
            bool addToLog = true)
        {
            var currentUserId = _securityContext.User.UserId;
            using (_taskManager.StartTask("AccessItems", "ADD_ACCESS_NOTE"))
            {
                _taskManager.WriteParameter("ACCESS_STATUS", accessStatus);
                _taskManager.WriteParameter("CREATED_DATE", createdDate);
                _taskManager.WriteParameter("ACCESS_USERS", string.Join(", ", accessUsers.ToList().Select(tt => tt.AccessUserId)));
                _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
                _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
                _taskManager.WriteParameter("UPDATED_BY", currentUserId);
                _taskManager.WriteParameter("COMMENT", comment);
                _taskManager.WriteParameter("SET_ACCESS_AVAILABLE", setAccessAvailable);
                _taskManager.WriteParameter("VIEW_AVAILABLE_HOURS", viewAvailableHours);

                try
                {
                    // The provider performs the add-or-update itself and reports which users were
                    // newly added.
                    var notExistUsers = _dataProvider.AddOrUpdateAccessItem(accessStatus, accessUsers, linkedItemType, linkedItemId, createdDate, comment, currentUserId, updatedDate, setAccessAvailable, viewAvailableHours);

                    // When no user is new, there is no log entry and no actor lookup.
                    if (notExistUsers.Length > 0)
                    {
                        var currentUser = _userController.Value.GetUser(currentUserId) ?? throw new ObjectNotFoundException($"User with id {currentUserId} not found.");

                        AddToLogIfNeed(currentUserId, linkedItemId, string.Format(CREATED_ACCESS_LIST1, currentUser.UserName, string.Join(", ", notExistUsers.Select(tt => tt.AccessUserName)), linkedItemType.ToString().ToLower()), addToLog, linkedItemType, updatedDate);
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Removes the listed users' rows. The provider returns the users actually deleted, and
        /// only a non-empty result is logged.
        /// </summary>
        public void DeleteAccessItemByUserId(AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, bool addToLog = true)
        {
            using (_taskManager.StartTask("AccessItems", "DELETE_ACCESS_NOTE"))
            {
                _taskManager.WriteParameter("ACCESS_USERS", string.Join(", ", accessUsers.ToList().Select(tt => tt.AccessUserId)));
                _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
                _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);

                try
                {
                    var deletedUsers = _dataProvider.DeleteAccessItemByUserId(accessUsers, linkedItemType, linkedItemId);

                    // Returning before the actor lookup keeps a delete that removed nothing from
                    // failing on a missing user.
                    if ((deletedUsers.Length == 0) || !addToLog) return;

                    var currentUserId = _securityContext.User.UserId;

                    var currentUser = _userController.Value.GetUser(currentUserId) ?? throw new ObjectNotFoundException($"User with id {currentUserId} not found.");

                    AddToLogIfNeed(currentUserId, linkedItemId, string.Format(CREATED_ACCESS_LIST1, currentUser.UserName, string.Join(", ", deletedUsers.Select(tt => tt.AccessUserName)), linkedItemType.ToString().ToLower()), true, linkedItemType);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Rewrites an existing row by id with every field supplied, while UpdatedBy comes from the
        /// security context. ConfirmRequest uses this to switch a request to Open.
        /// </summary>
        public void UpdateAccessItem(int id, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate, AccessStatus accessStatus, int accessUserId,
            string comment, DateTime updatedDate, DateTime? setAccessAvailable, int? viewAvailableHours)
        {
            var currentUserId = _securityContext.User.UserId;
            using (_taskManager.StartTask("AccessItems", "UPDATE_ACCESS_NOTE"))
            {
                _taskManager.WriteParameter("ACCESS_STATUS", accessStatus);
                _taskManager.WriteParameter("CREATED_DATE", createdDate);
                _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
                _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
                _taskManager.WriteParameter("UPDATED_BY", currentUserId);
                _taskManager.WriteParameter("COMMENT", comment);
                _taskManager.WriteParameter("ID", id);
                _taskManager.WriteParameter("ACCESS_USER_ID", accessUserId);
                _taskManager.WriteParameter("SET_ACCESS_AVAILABLE", setAccessAvailable);
                _taskManager.WriteParameter("VIEW_AVAILABLE_HOURS", viewAvailableHours);

                try
                {
                    _dataProvider.UpdateAccessItem(id, (int)linkedItemType, linkedItemId,
                        createdDate, (int)accessStatus, accessUserId, comment, currentUserId, updatedDate, setAccessAvailable, viewAvailableHours);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Album flavour of the request flow. It needs no pincode token, takes the authorizers from
        /// the album owner, and notifies them before recording the request.
        /// </summary>
        public void AlbumRequestAccess(int albumId, string confirmPageUrl)
        {
            var requestAccessUserId = _securityContext.User.UserId;

            using (_taskManager.StartTask("AccessItems", "ALBUM_REQUEST_ACCESS"))
            {
                _taskManager.WriteParameter("ALBUM_ID", albumId);
                _taskManager.WriteParameter("REQUEST_ACCESS_USER_ID", requestAccessUserId);
                _taskManager.WriteParameter("ACCESS_STATUS", AccessStatus.Pending.ToString());
                _taskManager.WriteParameter("CONFIRM_PAGE_URL", confirmPageUrl);

                try
                {
                    // The album, the requester and the owner must all exist; any missing one
                    // aborts before any mail or row is written.
                    var album = ObjectUtils.FillObjectFromDataReader<GalleryAlbumViewModel>(_documentationDataProvider.GetGalleryAlbumById(albumId))
                        ?? throw new ObjectNotFoundException($"Album with id {albumId} not found.");

                    var requestAccessUser = _userController.Value.GetUser(requestAccessUserId)
                        ?? throw new ObjectNotFoundException($"Request Access User with id {requestAccessUserId} not found.");

                    var ownerUser = _userController.Value.GetUser(album.UserId)
                        ?? throw new ObjectNotFoundException($"Owner User with id {album.UserId} not found.");

                    // Authorizers are resolved from the album owner. A null or empty list throws
                    // AccessItemException, which the handler below rethrows unchanged.
                    var authorizers = GetAuthorizers(album.UserId);

                    if ((authorizers?.Count ?? 0) == 0)
                        throw new AccessItemException("Authorize users not set.");

                    var authorizeUsers = new List<UserInfoInternal>();

                    // Unknown authorizer ids are skipped and noted as a task parameter. The
                    // request continues as long as the list itself was non-empty, even if no id
                    // resolves to a user.
                    foreach (var id in authorizers)
                    {
                        var authorizeUser = _userController.Value.GetUserInternally(id);

                        if (authorizeUser == null)
                        {
                            _taskManager.WriteParameter("AUTHORIZE_USER_NOT_FOUND", $"Authorizer User with id {id} not found.");
                            continue;
                        }

                        authorizeUsers.Add(authorizeUser);
                    }

                    // The requester is the only entry in the payload used when a new row has to be
                    // created.
                    var accessItemModel = new AccessItemModel[] { new() { AccessUserId = requestAccessUserId, AccessUserName = requestAccessUser.UserName } };

                    // A mail failure for one authorizer is recorded and the loop moves on, so it
                    // blocks neither the other mails nor the request row.
                    foreach (var authorizeUser in authorizeUsers)
                    {
                        try
                        {
                            if (!SendAlbumRequestEmailToAuthorizePeer(album, requestAccessUser, ownerUser, authorizeUser, confirmPageUrl, LinkedItemType.Gallery))
                                _taskManager.WriteParameter("AUTHORIZE_USER_NOTIFICATION_NOT_SEND", $"Notification for Authorizer User with id {authorizeUser.Id} not send.");
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteParameter("AUTHORIZE_USER_NOTIFICATION_NOT_SEND", $"Notification for Authorizer User with id {authorizeUser.Id} send with errors: {ex.Message}");
                        }
                    }

                    // Reuses the requester's Pending row only when it is their newest row for the
                    // album. For example, if their newest row is Open, a new Pending row is
                    // inserted.
                    var accessRequestId = GetAccessItemsByLinkedItemIdAndLinkedItemType(albumId, (int)LinkedItemType.Gallery)
                    .Where(ai => ai.AccessUserId == requestAccessUserId && ai.AccessStatus == AccessStatus.Pending).Select(x => x.Id).FirstOrDefault();

                    if (accessRequestId == 0)
                    {
                        // The created and updated dates share one clock reading.
                        var now = _clock.Value.GetCurrentInstant().ToDateTimeUtc();
                        // The new row is inserted with addToLog false, so no item log entry is
                        // written for it.
                        accessRequestId = AddAccessItem(AccessStatus.Pending, accessItemModel, LinkedItemType.Gallery, albumId, now, string.Empty, now, null, null, false);
                    }

                    // Every request, new or reused, gets its review fields cleared, no reason, and
                    // a fresh link expiration computed from the album owner's policy.
                    ResetAccessItemRequestData(accessRequestId, comment: null, album.UserId);
                    // History failures are recorded inside RecordRequestHistory and do not undo
                    // the request.
                    RecordRequestHistory(accessRequestId);
                }
                catch (AccessItemException ex)
                {
                    // Authorization errors are recorded and rethrown with their stack intact;
                    // every other error goes through the WriteError throw below.
                    _taskManager.WriteError(ex);
                    throw;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Reports the state of the requester's newest request row for the item, read without
        /// change tracking.
        /// </summary>
        public DocAccessRequestState GetAccessRequestState(int linkedItemId, int requestAccessUserId, LinkedItemType linkedItemType)
        {
            try
            {
                using var dbContext = _dbContextFactory.Create();
                return EvaluateAccessRequestState(LatestAccessRequest(dbContext, linkedItemId, requestAccessUserId, linkedItemType).AsNoTracking().FirstOrDefault());
            }
            catch (Exception ex)
            {
                // As with the list readers, the task scope exists only when the read fails.
                using (_taskManager.StartTask("AccessItems", "GET_ACCESS_REQUEST_STATE"))
                {
                    _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
                    _taskManager.WriteParameter("REQUEST_ACCESS_USER_ID", requestAccessUserId);
                    _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);

                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Here "newest" means the highest ID, not the latest CreatedDate as in the list reader.
        /// Each caller decides whether to add AsNoTracking.
        /// </summary>
        private static IQueryable<AccessItemsEntity> LatestAccessRequest(EnterpriseServerContext dbContext, int linkedItemId, int requestAccessUserId, LinkedItemType linkedItemType)
        {
            return dbContext.AccessItems
                .Where(x => x.AccessUserId == requestAccessUserId && x.LinkedItemId == linkedItemId && x.LinkedItemType == (int)linkedItemType)
                .OrderByDescending(x => x.ID);
        }

        /// <summary>
        /// The order of the checks matters. A null row gives NotFound. An expiration at or before
        /// now gives Expired, even for a reviewed request. Otherwise a stored review result gives
        /// Reviewed, and none gives Pending. Example: expiration 10:00, reviewed, now 10:05 →
        /// Expired.
        /// </summary>
        private static DocAccessRequestState EvaluateAccessRequestState(AccessItemsEntity accessItem)
        {
            if (accessItem == null)
                return DocAccessRequestState.NotFound;

            if (accessItem.RequestExpirationDateUtc <= DateTime.UtcNow)
                return DocAccessRequestState.Expired;

            return accessItem.RequestReviewedResult.HasValue ? DocAccessRequestState.Reviewed : DocAccessRequestState.Pending;
        }

        /// <summary>
        /// Builds the data an approver sees. Notes, passwords, certificates, albums and assets are
        /// handled by builders that load the item and both users; documents and runbooks are
        /// described from the request row itself.
        /// </summary>
        public async Task<ConfirmModel> GetInfoForConfirmation(int linkedItemId, int requestAccessUserId, LinkedItemType linkedItemType)
        {
            using (_taskManager.StartTask("AccessItems", "GET_INFO_FOR_CONFIRMATION"))
            {
                _taskManager.WriteParameter("ACCESS_ITEM_ID", linkedItemId);
                _taskManager.WriteParameter("REQUEST_ACCESS_USER_ID", requestAccessUserId);
                _taskManager.WriteParameter("CURRENT_USER_ID", _securityContext.User.UserId);
                _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
                _taskManager.WriteParameter("CURRENT_DATE_TIME_IN_UTC", DateTime.UtcNow);

                // This default instance is replaced in the note, password, certificate, album and
                // asset branches and filled in the document branch, while any other type throws.
                var confirmModel = new ConfirmModel();

                try
                {
                    switch (linkedItemType)
                    {
                        case LinkedItemType.Note:
                            confirmModel = GetNoteConfirmModel(linkedItemId, requestAccessUserId);
                            break;
                        case LinkedItemType.Password:
                            confirmModel = GetPasswordConfirmModel(linkedItemId, requestAccessUserId);
                            break;
                        case LinkedItemType.Certificate:
                            confirmModel = GetCertificateConfirmModel(linkedItemId, requestAccessUserId);
                            break;
                        case LinkedItemType.Gallery:
                            confirmModel = GetAlbumConfirmModel(linkedItemId, requestAccessUserId);
                            break;
                        case LinkedItemType.Asset:
                            confirmModel = await GetAssetConfirmModel(linkedItemId, requestAccessUserId);
                            break;
                        case LinkedItemType.Document:
                        case LinkedItemType.Runbook:
                            using (var dbContext = _dbContextFactory.Create())
                            {
                                var accessRequest = LatestAccessRequest(dbContext, linkedItemId, requestAccessUserId, linkedItemType).FirstOrDefault();

                                // A request with no row at all raises an ArgumentException, which
                                // is recorded and rethrown like the other errors.
                                if (accessRequest == null)
                                    throw new ArgumentException($"Access item not found: requestAccessUserId={requestAccessUserId}, linkedItemId={linkedItemId}, linkedItemType={linkedItemType}");

                                confirmModel.IPAddress = accessRequest.IPAddress;
                                confirmModel.Comment = accessRequest.RequestReason;
                                // Expiry is computed against the current UTC time on every call,
                                // so the same request can turn expired between two reads.
                                confirmModel.IsExpired = accessRequest.RequestExpirationDateUtc <= DateTime.UtcNow;
                                confirmModel.ReviewedResult = accessRequest.RequestReviewedResult;
                                // The reviewer's id is turned into a full name with email; an
                                // unreviewed request leaves this null.
                                confirmModel.ReviewedBy = accessRequest.RequestReviewedBy is not null
                                    ? _userController.Value.GetUserInternally(accessRequest.RequestReviewedBy.Value).GetFullNameWithEmail()
                                    : null;
                                // The stored UTC review time is converted to the server's local
                                // time for display.
                                confirmModel.ReviewedAt = accessRequest.RequestReviewedDateUtc.HasValue
                                    ? accessRequest.RequestReviewedDateUtc.Value.ToLocalTime()
                                    : null;
                            }
                            break;
                        default:
                            // Any type outside the handled set throws, and the error is recorded
                            // and rethrown.
                            throw new ArgumentOutOfRangeException(nameof(linkedItemType), linkedItemType, null);
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }

                return confirmModel;
            }
        }

        /// <summary>
        /// Applies an approver's decision to the requester's newest request, which must be Pending.
        /// The requester is mailed first, and only then is the row opened (on approval) and stamped
        /// with the review.
        /// </summary>
        public async Task ConfirmRequest(int linkedItemId, int requestAccessUserId, ConfirmAccessRequestItem confirmAccessRequestItem,
            LinkedItemType linkedItemType, string comment, string viewItemUrl, DateTime updatedDate, DateTime? setAccessAvailable,
            int? viewAvailableHours, bool addToLog = true)
        {
            var currentUserId = _securityContext.User.UserId;

            using (_taskManager.StartTask("AccessItems", "CONFIRM_REQUEST"))
            {
                _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
                _taskManager.WriteParameter("REQUEST_ACCESS_USER_ID", requestAccessUserId);
                _taskManager.WriteParameter("CURRENT_USER_ID", currentUserId);
                _taskManager.WriteParameter("CONFIRM_ACCESS_REQUEST_ITEM", confirmAccessRequestItem);
                _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
                _taskManager.WriteParameter("VIEW_ITEM_URL", viewItemUrl);
                _taskManager.WriteParameter("CURRENT_DATE_TIME_IN_UTC", DateTime.UtcNow);
                _taskManager.WriteParameter("SET_ACCESS_AVAILABLE", setAccessAvailable);
                _taskManager.WriteParameter("VIEW_AVAILABLE_HOURS", viewAvailableHours);

                try
                {
                    // Both the requester and the acting reviewer must exist before the request is
                    // examined.
                    var requestAccessUser = _userController.Value.GetUser(requestAccessUserId)
                        ?? throw new ObjectNotFoundException($"Request Access User with id {requestAccessUserId} not found.");

                    var approvedUser = _userController.Value.GetUser(currentUserId)
                        ?? throw new ObjectNotFoundException($"Approved User with id {currentUserId} not found.");

                    using var dbContext = _dbContextFactory.Create();
                    // Read without tracking; the row is fetched again below when it has to be
                    // written.
                    var accessItem = LatestAccessRequest(dbContext, linkedItemId, requestAccessUserId, linkedItemType).AsNoTracking().FirstOrDefault();

                    // Any state other than Pending throws AccessItemException, which the outer
                    // catch records and rethrows through WriteError.
                    switch (EvaluateAccessRequestState(accessItem))
                    {
                        case DocAccessRequestState.NotFound:
                            throw new AccessItemException($"No access request with pending status for user id = {requestAccessUserId}");
                        case DocAccessRequestState.Expired:
                            throw new AccessItemException($"Request {accessItem.ID} is expired");
                        case DocAccessRequestState.Reviewed:
                            throw new AccessItemException($"Request {accessItem.ID} is reviewed");
                    }

                    // The mail helper either returns true or throws. A failed mail therefore
                    // leaves the request Pending and unreviewed, and the updates below run only
                    // after a successful send.
                    if (await SendApprovedRequestEmailToRequestedUser(requestAccessUser, approvedUser, viewItemUrl, comment, confirmAccessRequestItem, linkedItemType, linkedItemId))
                    {
                        //only update permission status if item was approved
                        if (confirmAccessRequestItem == ConfirmAccessRequestItem.Approve)
                        {
                            // Approval rewrites the row to Open with the caller's hours and start
                            // time, keeping the row's original CreatedDate and user.
                            UpdateAccessItem(accessItem.ID, (LinkedItemType)accessItem.LinkedItemType, accessItem.LinkedItemId, accessItem.CreatedDate,
                                AccessStatus.Open, accessItem.AccessUserId, comment, updatedDate, setAccessAvailable, viewAvailableHours);

                            // The logged hours are those on the row read before the update, not
                            // the newly passed viewAvailableHours.
                            AddToLogIfNeed(requestAccessUser.UserId, linkedItemId, string.Format(REQUEST_ACCESS_APPROVED, requestAccessUser.UserName, approvedUser.UserName, accessItem.ViewAvaialbleHours), addToLog, linkedItemType, updatedDate);
                        }
                        // A decline only writes a log entry; the row's status is left as it was.
                        if (confirmAccessRequestItem == ConfirmAccessRequestItem.Decline)
                        {
                            AddToLogIfNeed(requestAccessUser.UserId, linkedItemId, string.Format(REQUEST_ACCESS_DECLINED, requestAccessUser.UserName, approvedUser.UserName, accessItem.ViewAvaialbleHours), addToLog, linkedItemType, updatedDate);
                        }

                        // The row is fetched again with tracking so the review fields can be
                        // saved; First throws if the row has disappeared since the read.
                        var entity = dbContext.AccessItems.Where(x => x.ID == accessItem.ID).First();
                        // Any decision other than Decline is stored as true.
                        entity.RequestReviewedResult = confirmAccessRequestItem != ConfirmAccessRequestItem.Decline;
                        entity.RequestReviewedDateUtc = DateTime.UtcNow;
                        entity.RequestReviewedBy = _securityContext.User.UserId;
                        // Update marks the whole entity as modified, so every column is written,
                        // not only the review fields.
                        dbContext.AccessItems.Update(entity);
                        await dbContext.SaveChangesAsync();

                        // The decision is already saved at this point, so a history failure is
                        // only recorded and not rethrown.
                        try
                        {
                            var wasApproved = confirmAccessRequestItem != ConfirmAccessRequestItem.Decline;
                            DocumentationAccessRequestHistory.RecordReview(dbContext, entity, wasApproved, currentUserId, comment, viewAvailableHours, entity.RequestReviewedDateUtc.Value);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex, "Access request history: the decision was saved, but its history row was not written.");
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
        /// Decides whether a user may view an item and logs the decision when addToLog is set. The
        /// checks run in order and the first match wins: authorizer of the owner, non-peer
        /// administrator, non-peer reseller, non-private item. After that, the user's newest access
        /// row must exist, be Open and be inside its time window.
        /// </summary>
        public bool CanViewItem(int currentUserId, TagType tagType, int tagTypeId, int linkedItemId, int viewAvailableHours,
            LinkedItemType linkedItemType, bool addToLog)
        {
            using (_taskManager.StartTask("AccessItems", "CAN_VIEW_ITEM"))
            {
                _taskManager.WriteParameter("TAG_TYPE", tagType);
                _taskManager.WriteParameter("CURRENT_USER_ID", currentUserId);
                _taskManager.WriteParameter("TAG_TYPE_ID", tagTypeId);
                _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
                _taskManager.WriteParameter("VIEW_AVAILABLE_HOURS", viewAvailableHours);
                _taskManager.WriteParameter("CURRENT_DATE_TIME_IN_UTC", DateTime.UtcNow);

                try
                {
                    // The viewer must exist; otherwise ObjectNotFoundException goes through
                    // WriteError.
                    var currentUser = _userController.Value.GetUser(currentUserId) ?? throw new ObjectNotFoundException($"Request Access User with id - {currentUserId} not found.");

                    // Only the note, password and certificate branches set these. For any other
                    // type, userId stays 0 and isPrivate stays false, so the flow reaches the
                    // public-item rule unless an earlier rule matches.
                    var isPrivate = false;
                    var userId = 0;

                    if (linkedItemType == LinkedItemType.Note)
                    {
                        var note = _notesController.Value.GetNoteById(linkedItemId);

                        if (note == null)
                        {
                            // A missing item is logged and denied without raising an exception.
                            AddToLogIfNeed(currentUserId, linkedItemId, $"Note (ID = {linkedItemId}) not found", addToLog, linkedItemType);
                            return false;
                        }

                        userId = note.UserId;

                        if ((currentUser.IsPeer) && (currentUser.Role == UserRole.Administrator))
                        {
                            _userController.Value.GetUserSettingsBehalfOfUser(note.UserId, "AuthorizerPolicy");
                        }

                        isPrivate = note.IsPrivate;
                    }
                    else if (linkedItemType == LinkedItemType.Password)
                    {
                        // The password and certificate branches mirror the note branch: a missing
                        // item is logged and denied, otherwise the owner and privacy flag are
                        // taken.
                        var password = _passwordsController.Value.GetPasswordById(linkedItemId);

                        if (password == null)
                        {
                            AddToLogIfNeed(currentUserId, linkedItemId, $"Password (ID = {linkedItemId}) not found", addToLog, linkedItemType);
                            return false;
                        }

                        userId = password.UserId;

                        isPrivate = password.IsPrivate;
                    }
                    else if (linkedItemType == LinkedItemType.Certificate)
                    {
                        var certificate = _certificatesController.Value.GetCertificateById(linkedItemId);

                        if (certificate == null)
                        {
                            AddToLogIfNeed(currentUserId, linkedItemId, $"Certificate (ID = {linkedItemId}) not found", addToLog, linkedItemType);
                            return false;
                        }

                        userId = certificate.UserId;

                        isPrivate = certificate.IsPrivate;
                    }

                    // Authorizers of the item owner are allowed without a log entry.
                    if (GetAuthorizers(userId).Contains(currentUserId))
                    {
                        return true;
                    }

                    _taskManager.WriteParameter("CURRENT_USER_ROLE", currentUser.Role);

                    //admin can view the item
                    if ((currentUser.Role == UserRole.Administrator) && !currentUser.IsPeer)
                    {
                        AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, true, "Admin", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                        return true;
                    }

                    // Peer administrators and peer resellers do not pass the two role rules; they
                    // fall through to the privacy and access-row checks.
                    if (((currentUser.Role == UserRole.Reseller) && !(currentUser.IsPeer)))
                    {
                        AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, true, "Reseller", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                        return true;
                    }

                    _taskManager.WriteParameter("CHECK_NOTE_IS_PRIVATE", DateTime.UtcNow);

                    // A non-private item is open to every user who reaches this point.
                    if (!(isPrivate))
                    {
                        AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, true, "Public item", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                        return true;
                    }

                    // Uses the per-user newest row, so an older Open grant is ignored once a newer
                    // row exists. Example: an Open row at 08:00 and a Pending row at 09:00 → the
                    // Pending row is checked and access is denied.
                    var existDataItem = GetAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, (int)linkedItemType)
                        .FirstOrDefault(ai => ai.AccessUserId == currentUserId);

                    if (existDataItem == null)
                    {
                        _taskManager.WriteParameter("NOT_FOUND_ACCESS_ITEM_FOR_CURRENT_USER", DateTime.UtcNow);
                        AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, false, "NOT_FOUND_ACCESS_ITEM_FOR_CURRENT_USER", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                        return false;
                    }

                    // Pending or any other non-Open status denies access, whatever time would be
                    // left.
                    if (existDataItem.AccessStatus != AccessStatus.Open)
                    {
                        _taskManager.WriteParameter("ACCESS_STATUS_IS_NOT_OPEN", DateTime.UtcNow);
                        AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, false, "ACCESS_STATUS_IS_NOT_OPEN", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                        return false;
                    }

                    // When the row has both a start time and hours, the row decides. −1 means no
                    // limit; otherwise access ends once more hours than allowed have passed since
                    // the start. Example: start 08:00, 4 hours, now 12:30 → 4.5 > 4 → denied; at
                    // 11:59 → allowed.
                    if (existDataItem.SettedAccessAvailable.HasValue && existDataItem.ViewAvaialbleHours.HasValue)
                    {
                        if ((existDataItem.ViewAvaialbleHours.GetValueOrDefault() != NeverExpiresHours) && ((DateTime.UtcNow - existDataItem.SettedAccessAvailable.Value).TotalHours > existDataItem.ViewAvaialbleHours.Value))
                        {
                            _taskManager.WriteParameter("AVAILABLE_HOURS_IS_OVER_FOR_USER", DateTime.UtcNow);
                            AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, false, "AVAILABLE_HOURS_IS_OVER", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                            return false;
                        }
                    }
                    else if ((DateTime.UtcNow - existDataItem.UpdatedDate).TotalHours > viewAvailableHours)
                    {
                        // Reached when the row lacks a start time or hours. The window is then
                        // measured from the row's UpdatedDate with the caller's
                        // viewAvailableHours, e.g. updated at 10:00 with 2 hours, checked at 12:01
                        // → denied.
                        _taskManager.WriteParameter("AVAILABLE_HOURS_IS_OVER", DateTime.UtcNow);
                        AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, false, "AVAILABLE_HOURS_IS_OVER", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                        return false;
                    }

                    // All checks passed, so the grant is reported as available.
                    _taskManager.WriteParameter("ACCESS_ITEM_AVAILABLE_FOR_CURRENT_USER", DateTime.UtcNow);
                    AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, true, "ACCESS_ITEM_AVAILABLE_FOR_CURRENT_USER", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                    return true;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Delegates entirely to DocumentationAccessHelper with the current security context.
        /// </summary>
        public bool HasDocumentationAccess(LinkedItemType linkedItemType, int linkedItemId)
        {
            return DocumentationAccessHelper.HasAccessToExistingItem(_securityContext, linkedItemType, linkedItemId);
        }

        /// <summary>
        /// Returns the documentation authorizer ids configured for the given user id. The view
        /// check, both request flows and the pending counter all depend on this list.
        /// </summary>
        public List<int> GetAuthorizers(int itemUserId)
        {
            return _documentsController.Value.GetDocumentationAuthorizerIds(itemUserId);
        }

        /// <summary>
        /// Deletes the access rows the provider reports as expired for the given delay. Rows are
        /// grouped per item, so each item gets one log entry listing the affected users before its
        /// rows are deleted.
        /// </summary>
        public void RemoveExpiredAccess(int deletionDelayDays)
        {
            using (_taskManager.StartTask("AccessItems", "REMOVE_EXPIRED_ACCESS_ITEMS"))
            {
                try
                {
                    var items = _dataProvider.GetAccessItemsExpiredAccess(deletionDelayDays);

                    // The grouping key is item id plus type, so the same id under two types forms
                    // two groups.
                    var expiredPermGroups = items.GroupBy(o => new { o.LinkedItemId, o.LinkedItemType });

                    foreach (var list in expiredPermGroups)
                    {
                        _taskManager.Write($"Deleting expired access for {list.Key.LinkedItemType}: {list.Key.LinkedItemId}");

                        var names = string.Join(", ", list.Select(o =>
                        {
                            // Each user name is read through a reader opened with actor 1 and
                            // disposed per user. An unknown user falls back to the numeric id in
                            // the log text.
                            using var reader = _dataProvider.GetUserById(1, o.AccessUserId);

                            if (reader.Read())
                            {
                                return reader["Username"].ToString();
                            }

                            return o.AccessUserId.ToString();
                        }));

                        var logComment = "Expired access was removed for following users: " + names;

                        // Only certificate, note and password items get a log entry, attributed to
                        // user 1 and dated now. Rows of other types are still deleted below,
                        // without an entry.
                        if (list.Key.LinkedItemType == LinkedItemType.Certificate)
                        {
                            _certificatesLogController.Value.AddCertificateLog(1, list.Key.LinkedItemId, DateTime.UtcNow, logComment);
                        }

                        if (list.Key.LinkedItemType == LinkedItemType.Note)
                        {
                            _notesLogController.Value.AddNoteLog(1, list.Key.LinkedItemId, DateTime.UtcNow, logComment);
                        }

                        if (list.Key.LinkedItemType == LinkedItemType.Password)
                        {
                            _passwordsLogController.Value.AddPasswordLog(1, list.Key.LinkedItemId, DateTime.UtcNow, logComment);
                        }

                        // Rows are deleted one by one after logging. A failure part-way leaves the
                        // remaining rows in place and ends the whole run through WriteError.
                        foreach (var perm in list)
                        {
                            _taskManager.Write($"Deleting access item with id = {perm.Id}");
                            _dataProvider.DeleteAccessItem(perm.Id);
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
        /// Reads the user's authorizer-policy hours setting with actor 1. Example: "8" → 8, while
        /// "" or "x" → 0 because parsing fails.
        /// </summary>
        public int GetAvailableHours(int userId)
        {
            var settings = _userController.Value.GetUserSettings(1, userId, "AuthorizerPolicy");

            return int.TryParse(settings["DocumentationAuthorizerAvailableHours"], out var value) ? value : 0;
        }
        #endregion

        #region [Private Methods]
        /// <summary>
        /// Routes a log line to the item's own log. Notes and certificates have dedicated logs;
        /// every other type, including password, gallery, asset, document and runbook, goes to the
        /// password log. A null date is stamped with the current UTC time, and addToLog false skips
        /// everything.
        /// </summary>
        private void AddToLogIfNeed(int currentUserId, int linkedItemId, string comment, bool addToLog, LinkedItemType itemType, DateTime? date = default)
        {
            if (!addToLog) return;

            if (itemType == LinkedItemType.Note)
            {
                _notesLogController.Value.AddNoteLog(currentUserId, linkedItemId, date ?? DateTime.UtcNow, comment);
            }
            else if (itemType == LinkedItemType.Certificate)
            {
                _certificatesLogController.Value.AddCertificateLog(currentUserId, linkedItemId, date ?? DateTime.UtcNow, comment);
            }
            else
            {
                _passwordsLogController.Value.AddPasswordLog(currentUserId, linkedItemId, date ?? DateTime.UtcNow, comment);
            }
        }

        /// <summary>
        /// Builds the approver's view of a note request. The first argument is the note id passed
        /// through as linkedItemId. The note, the requester and the owner must all exist; the note
        /// text and tags are exposed with an empty comment.
        /// </summary>
        private ConfirmModel GetNoteConfirmModel(int accessItemId, int requestAccessUserId)
        {

            // Start and finish timestamps are written as parameters of the caller's task, so slow
            // lookups show up in the trace.
            _taskManager.WriteParameter("Start:GET_NOTE_CONFIRM_MODEL", DateTime.UtcNow);

            var result = new ConfirmModel();
            var note = _notesController.Value.GetNoteById(accessItemId);

            if (note == null)
            {
                throw new ObjectNotFoundException($"Note with id - {accessItemId} not found.");
            }

            var requestAccessUser = _userController.Value.GetUser(requestAccessUserId);

            if (requestAccessUser == null)
            {
                throw new ObjectNotFoundException($"Request Access User with id - {requestAccessUserId} not found.");
            }

            var noteOwner = _userController.Value.GetUserInternally(note.UserId);

            if (noteOwner == null)
            {
                throw new ObjectNotFoundException($"Note Owner User with id - {requestAccessUserId} not found.");
            }

            result.ItemId = note.Id;
            result.RequestAccesUserId = requestAccessUser.Id;
            result.AccessRequestUser = requestAccessUser.UserName;
            result.TypeOfViewItem = LinkedItemType.Note.ToString();
            result.Comment = string.Empty;
            result.ItemOwner = noteOwner.UserName;
            result.ItemValue = note.NoteText;
            // Each tag is mapped through GetConfirmModelTag, which adds two trace parameters per
            // tag.
            result.Tags = note.TagItemModels.Select(GetConfirmModelTag).ToList();

            _taskManager.WriteParameter("Finished:GET_NOTE_CONFIRM_MODEL", DateTime.UtcNow);

            return result;
        }

        /// <summary>
        /// Password counterpart of the note builder; the password's description is exposed as the
        /// item value, together with its tags.
        /// </summary>
        private ConfirmModel GetPasswordConfirmModel(int accessItemId, int requestAccessUserId)
        {

            _taskManager.WriteParameter("Start:GET_PASSWORD_CONFIRM_MODEL", DateTime.UtcNow);

            var result = new ConfirmModel();
            var password = _passwordsController.Value.GetPasswordById(accessItemId);

            if (password == null)
            {
                throw new ObjectNotFoundException($"Password with id - {accessItemId} not found.");
            }

            var requestAccessUser = _userController.Value.GetUser(requestAccessUserId);

            if (requestAccessUser == null)
            {
                throw new ObjectNotFoundException($"Request Access User with id - {requestAccessUserId} not found.");
            }

            var passwordOwner = _userController.Value.GetUserInternally(password.UserId);

            if (passwordOwner == null)
            {
                throw new ObjectNotFoundException($"Password Owner User with id - {requestAccessUserId} not found.");
            }

            result.ItemId = password.Id;
            result.RequestAccesUserId = requestAccessUser.Id;
            result.AccessRequestUser = requestAccessUser.UserName;
            result.TypeOfViewItem = LinkedItemType.Password.ToString();
            result.Comment = string.Empty;
            result.ItemOwner = passwordOwner.UserName;
            result.ItemValue = password.Description;
            result.Tags = password.TagItemModels.Select(GetConfirmModelTag).ToList();

            _taskManager.WriteParameter("Finished:GET_PASSWORD_CONFIRM_MODEL", DateTime.UtcNow);

            return result;
        }

        /// <summary>
        /// Certificate counterpart, exposing the certificate's description and tags.
        /// </summary>
        private ConfirmModel GetCertificateConfirmModel(int accessItemId, int requestAccessUserId)
        {
            _taskManager.WriteParameter("Start:GET_CERTIFICATE_CONFIRM_MODEL", DateTime.UtcNow);

            var result = new ConfirmModel();
            var certificate = _certificatesController.Value.GetCertificateById(accessItemId);

            if (certificate == null)
            {
                throw new ObjectNotFoundException($"Certificate with id - {accessItemId} not found.");
            }

            var requestAccessUser = _userController.Value.GetUser(requestAccessUserId);

            if (requestAccessUser == null)
            {
                throw new ObjectNotFoundException($"Request Access User with id - {requestAccessUserId} not found.");
            }

            var certificateOwner = _userController.Value.GetUserInternally(certificate.UserId);

            if (certificateOwner == null)
            {
                throw new ObjectNotFoundException($"Certificate Owner User with id - {requestAccessUserId} not found.");
            }

            result.ItemId = certificate.Id;
            result.RequestAccesUserId = requestAccessUser.Id;
            result.AccessRequestUser = requestAccessUser.UserName;
            result.TypeOfViewItem = LinkedItemType.Certificate.ToString();
            result.Comment = string.Empty;
            result.ItemOwner = certificateOwner.UserName;
            result.ItemValue = certificate.Description;
            result.Tags = certificate.TagItemModels.Select(GetConfirmModelTag).ToList();

            _taskManager.WriteParameter("Finished:GET_CERTIFICATE_CONFIRM_MODEL", DateTime.UtcNow);

            return result;
        }

        /// <summary>
        /// Album counterpart. The type label is the literal "Photo", the value is the album name,
        /// the tag list is empty, and the album id is cast to int.
        /// </summary>
        private ConfirmModel GetAlbumConfirmModel(int accessItemId, int requestAccessUserId)
        {

            _taskManager.WriteParameter("Start:GET_ALBUM_CONFIRM_MODEL", DateTime.UtcNow);

            var result = new ConfirmModel();
            var album = ObjectUtils.FillObjectFromDataReader<GalleryAlbumViewModel>(_documentationDataProvider.GetGalleryAlbumById(accessItemId))
                ?? throw new ObjectNotFoundException($"Album with id {accessItemId} not found.");

            var requestAccessUser = _userController.Value.GetUser(requestAccessUserId) ?? throw new ObjectNotFoundException($"Request Access User with id - {requestAccessUserId} not found.");

            var albumOwner = _userController.Value.GetUserInternally(album.UserId) ?? throw new ObjectNotFoundException($"Note Owner User with id - {requestAccessUserId} not found.");

            result.ItemId = (int)album.Id;
            result.RequestAccesUserId = requestAccessUser.Id;
            result.AccessRequestUser = requestAccessUser.UserName;
            result.TypeOfViewItem = "Photo";
            result.Comment = string.Empty;
            result.ItemOwner = albumOwner.UserName;
            result.ItemValue = album.Name;
            result.Tags = [];

            _taskManager.WriteParameter("Finished:GET_NOTE_CONFIRM_MODEL", DateTime.UtcNow);

            return result;
        }
        /// <summary>
        /// Asset counterpart, loaded asynchronously. The value is the asset name, and Tags is not
        /// assigned here.
        /// </summary>
        private async Task<ConfirmModel> GetAssetConfirmModel(int accessItemId, int requestAccessUserId)
        {

            _taskManager.WriteParameter("Start:GET_ASSET_CONFIRM_MODEL", DateTime.UtcNow);

            var result = new ConfirmModel();
            var asset = await _assetManagerController.Value.GetAsset(accessItemId);

            if (asset == null)
            {
                throw new ObjectNotFoundException($"Asset with id - {accessItemId} not found.");
            }

            var requestAccessUser = _userController.Value.GetUser(requestAccessUserId);

            if (requestAccessUser == null)
            {
                throw new ObjectNotFoundException($"Request Access User with id - {requestAccessUserId} not found.");
            }

            var assetOwner = _userController.Value.GetUserInternally(asset.UserId);

            if (assetOwner == null)
            {
                throw new ObjectNotFoundException($"Password Owner User with id - {requestAccessUserId} not found.");
            }

            result.ItemId = asset.Id;
            result.RequestAccesUserId = requestAccessUser.Id;
            result.AccessRequestUser = requestAccessUser.UserName;
            result.TypeOfViewItem = LinkedItemType.Asset.ToString();
            result.Comment = string.Empty;
            result.ItemOwner = assetOwner.UserName;
            result.ItemValue = asset.Name;

            _taskManager.WriteParameter("Finished:GET_ASSET_CONFIRM_MODEL", DateTime.UtcNow);

            return result;
        }

        /// <summary>
        /// Maps one tag through ConfirmModelTagMapper, bracketed by start and finish trace
        /// parameters.
        /// </summary>
        private ConfirmModelTag GetConfirmModelTag(TaggedItem itemModel)
        {
            _taskManager.WriteParameter("Start:GET_CONFIRM_MODEL_TAG", DateTime.UtcNow);

            var result = ConfirmModelTagMapper.Map(itemModel);

            _taskManager.WriteParameter("Finished:GET_CONFIRM_MODEL_TAG", DateTime.UtcNow);
            return result;
        }

        /// <summary>
        /// Mails one authorizer about a request for a note, password, certificate or asset,
        /// including the requester's location data. It returns true when the send result is zero
        /// and throws otherwise.
        /// </summary>
        private async Task<bool> SendRequestEmailToAuthorizePeer(
            int id,
            UserInfoInternal requestAccessUser,
            UserInfoInternal ownerUser,
            UserInfoInternal authorizedUser,
            string confirmPageUrl,
            LinkedItemType linkedItemType,
            IPGeolocationData location,
            string reasonForAccess
            )
        {
            using var task = _taskManager.StartTask("AccessItems", "SEND_REQUEST_EMAIL_TO_AUTHORIZER_PEER");
            try
            {
                // The template is read with actor 1, and the recipient's HtmlMail flag picks the
                // HTML or the text body.
                var template = _userController.Value.GetMailTemplate(1, "RequestForItemViewLetter");

                var from = template.From;
                var cc = template.CC;
                var subject = template.Subject;
                var isHtml = authorizedUser.HtmlMail;
                var body = isHtml ? template.HtmlBody : template.TextBody;
                var priority = template.Priority;

                List<TaggedItem> tags;
                string itemValue;

                // Item loaders are called with the owner's id as actor id. Any type not listed
                // here, including notes, is loaded as a note.
                switch (linkedItemType)
                {
                    case LinkedItemType.Certificate:
                        var certificate = _certificatesController.Value.GetCertificateByIdAndActorId(id, ownerUser.UserId);
                        tags = certificate.TagItemModels;
                        itemValue = certificate.Description;
                        break;
                    case LinkedItemType.Password:
                        var password = _passwordsController.Value.GetPasswordByIdAndActorId(id, ownerUser.UserId);
                        tags = password.TagItemModels;
                        itemValue = password.Description;
                        break;
                    case LinkedItemType.Asset:
                        var asset = await _assetManagerController.Value.GetAsset(id);
                        tags = [];
                        itemValue = asset.Name;
                        break;
                    default:
                        //note
                        var note = _notesController.Value.GetNoteByIdAndActorId(id, ownerUser.UserId);
                        tags = note.TagItemModels;
                        itemValue = note.NoteText;
                        break;
                }

                var model = RequestForItemViewLetterExtension.GetModel(
                    authorizedUser,
                    ownerUser,
                    requestAccessUser,
                    tags,
                    confirmPageUrl,
                    linkedItemType,
                    itemValue,
                    _userController,
                    location,
                    reasonForAccess
                    );

                // The model becomes a placeholder table that fills both the subject and the body.
                var table = model.GetTemplateHashtable<RequestForItemViewLetter>(_userController.Value, _organizationController.Value);

                subject = _packageController.Value.EvaluateTemplate(subject, table);
                body = _packageController.Value.EvaluateTemplate(body, table);

                // The location's map image, when present, is passed as an attachment; a null
                // location passes null for both image arguments.
                var result = _mailHelper.Value.SendMessageWithMapImageAttachment(from, model.User.Email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(1),
                    priority, isHtml, location?.MapImageAttachment, location?.MapImage, null, null);

                // A non-zero result code becomes an exception, which the catch records and
                // rethrows through WriteError.
                return result == 0
                    ? true
                    : throw new Exception($"Send message finished with error, error code - {result}");
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Album version of the authorizer mail. It uses the same template and send path, with no
        /// location attachment, and shows the album name as the item value.
        /// </summary>
        private bool SendAlbumRequestEmailToAuthorizePeer(
            GalleryAlbumViewModel album,
            UserInfoInternal requestAccessUser,
            UserInfoInternal ownerUser,
            UserInfoInternal authorezerUser,
            string confirmPageUrl,
            LinkedItemType linkedItemType)
        {
            using (_taskManager.StartTask("AccessItems", "SEND_REQUEST_EMAIL_TO_AUTHORIZER_PEER"))
            {
                try
                {
                    var template = _userController.Value.GetMailTemplate(1, "RequestForItemViewLetter");

                    var from = template.From;
                    var cc = template.CC;
                    var subject = template.Subject;
                    var isHtml = authorezerUser.HtmlMail;
                    var body = isHtml ? template.HtmlBody : template.TextBody;
                    var priority = template.Priority;

                    var model = RequestForItemViewLetterExtension.GetAlbumModel(
                        authorezerUser,
                        ownerUser,
                        requestAccessUser,
                        album,
                        confirmPageUrl,
                        linkedItemType,
                        album.Name,
                        _userController);

                    var table = model.GetTemplateHashtable<RequestForItemViewLetter>(_userController.Value, _organizationController.Value);

                    subject = _packageController.Value.EvaluateTemplate(subject, table);
                    body = _packageController.Value.EvaluateTemplate(body, table);

                    // A plain send without attachments; as above, a non-zero code is turned into
                    // an exception.
                    var result = _mailHelper.Value.SendMessage(from, model.User.Email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(1),
                        priority, isHtml);

                    return result == 0
                        ? true
                        : throw new Exception($"Send message finished with error, error code - {result}");
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Mails the requester the decision, with a display value chosen per item type. Documents
        /// and runbooks show only the type name, and any unlisted type is treated as a note. The
        /// flag passed to the model is true only for Approve.
        /// </summary>
        private async Task<bool> SendApprovedRequestEmailToRequestedUser(
            UserInfoInternal requestAccessUser,
            UserInfoInternal approvedUser,
            string viewItemUrl,
            string comment,
            ConfirmAccessRequestItem confirmAccessRequestItem,
            LinkedItemType linkedItemType,
            int id)
        {
            using var task = _taskManager.StartTask("AccessItems", "SEND_APPROVED_REQUEST_EMAIL_TO_REQUESTED_USER");
            try
            {
                // This template differs from the request mail, and the requester's HtmlMail flag
                // picks its body.
                var template = _userController.Value.GetMailTemplate(1, "ApprovedRequestForItemViewLetter");

                var from = template.From;
                var cc = template.CC;
                var subject = template.Subject;
                var isHtml = requestAccessUser.HtmlMail;
                var body = isHtml ? template.HtmlBody : template.TextBody;
                var priority = template.Priority;
                string itemValue;

                switch (linkedItemType)
                {
                    case LinkedItemType.Certificate:
                        itemValue = _certificatesController.Value.GetCertificateById(id).Description;
                        break;
                    case LinkedItemType.Password:
                        itemValue = _passwordsController.Value.GetPasswordById(id).Description;
                        break;
                    case LinkedItemType.Asset:
                        itemValue = (await _assetManagerController.Value.GetAsset(id)).Name;
                        break;
                    case LinkedItemType.Gallery:
                        // An unknown album yields a null value instead of an exception.
                        itemValue = ObjectUtils.FillObjectFromDataReader<GalleryAlbumViewModel>(_documentationDataProvider.GetGalleryAlbumById(id))?.Name;
                        break;
                    case LinkedItemType.Document:
                    case LinkedItemType.Runbook:
                        itemValue = linkedItemType.ToString();
                        break;
                    default: //note
                        itemValue = _notesController.Value.GetNoteById(id).NoteText;
                        break;
                }

                var model = ApprovedRequestForItemViewLetterExtension.GetModel(
                    requestAccessUser,
                    approvedUser,
                    viewItemUrl,
                    comment,
                    confirmAccessRequestItem == ConfirmAccessRequestItem.Approve,
                    itemValue,
                    _userController);

                var table = model.GetTemplateHashtable<ApprovedRequestForItemViewLetter>(_userController.Value, _organizationController.Value);

                subject = _packageController.Value.EvaluateTemplate(subject, table);
                body = _packageController.Value.EvaluateTemplate(body, table);

                var result = _mailHelper.Value.SendMessage(from, model.User.Email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(1),
                    priority, isHtml);

                return result == 0
                    ? true
                    : throw new Exception($"Send message finished with error, error code - {result}");
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Pincode-confirmed request for a note, password, certificate or asset. Return codes:
        /// −5000 when the token is unknown, −5001 when the pincode differs, −5002 when anything
        /// else fails, and 0 on success. The token and pincode come from the confirm-email or
        /// confirm-SMS methods.
        /// </summary>
        public async Task<int> RequestAccess(DocRequestAccessForItemData requestData)
        {
            var currentUserId = _securityContext.User.UserId;

            using (_taskManager.StartTask("AccessItems", "REQUEST_ACCESS"))
            {
                _taskManager.WriteParameter("ID", requestData.ItemId);
                _taskManager.WriteParameter("REQUEST_ACCESS_USER_ID", requestData.RequestAccessUserId);
                _taskManager.WriteParameter("SELECTED_USER_ID", requestData.SelectedUserId);
                _taskManager.WriteParameter("CURRENT_USER_ID", currentUserId);
                _taskManager.WriteParameter("ACCESS_STATUS", requestData.AccessStatus);
                _taskManager.WriteParameter("CONFIRM_PAGE_URL", requestData.ConfirmPageUrl);
                _taskManager.WriteParameter("COMMENT", requestData.Comment);

                try
                {
                    // The token row is looked up by the GUID issued earlier; a missing row ends
                    // the request before anything is written.
                    var accessToken = _dataProvider.GetGeneralAccessTokenByGuid(requestData.ConfirmationRequestToken);

                    if (accessToken == null)
                    {
                        _taskManager.Write($"Access token '{requestData.ConfirmationRequestToken}' doesn't exists. It's expired.");
                        // Negative codes are returned rather than thrown, so the caller decides
                        // how to report them.
                        return -5000;
                    }

                    // The pincode comparison ignores case under the invariant culture.
                    if (!string.Equals(accessToken.TokenData, requestData.ConfirmationRequestPincode, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _taskManager.Write($"Pincode is not correct for access token '{requestData.ConfirmationRequestToken}'.");
                        return -5001;
                    }

                    using var dbContext = _dbContextFactory.Create();
                    var ownerUserId = 0;
                    // Owner lookup per type. Every unlisted type is resolved as a note.
                    switch (requestData.LinkedItemType)
                    {
                        case LinkedItemType.Password:
                            ownerUserId = _dataProvider.GetUserIdByPasswordId(requestData.ItemId);
                            break;
                        case LinkedItemType.Certificate:
                            ownerUserId = _dataProvider.GetUserIdByCertificateId(requestData.ItemId);
                            break;
                        case LinkedItemType.Asset:
                            // First rather than FirstOrDefault: an unknown asset id throws, which
                            // ends as −5002.
                            ownerUserId = dbContext.AssetManagerAssets.First(x => x.Id == requestData.ItemId).UserId;
                            break;
                        default:
                            ownerUserId = _dataProvider.GetUserIdByNoteId(requestData.ItemId);
                            break;
                    }

                    var requestAccessUser = _userController.Value.GetUser(requestData.RequestAccessUserId) ?? throw new ObjectNotFoundException($"Request Access User with id {requestData.RequestAccessUserId} not found.");
                    var ownerUser = _userController.Value.GetUser(ownerUserId) ?? throw new ObjectNotFoundException($"Owner User with id {ownerUserId} not found.");
                    // Authorizers are taken from SelectedUserId, which can differ from the owner
                    // found above; the same id later sets the link expiration.
                    var authorizers = GetAuthorizers(requestData.SelectedUserId);

                    // A null or empty authorizer list throws AccessItemException, which is mapped
                    // to −5002 below.
                    if ((authorizers?.Count ?? 0) == 0)
                        throw new AccessItemException("Authorize users not set.");

                    var authorizeUsers = new List<UserInfoInternal>();

                    foreach (var id in authorizers)
                    {
                        var authorizeUser = _userController.Value.GetUserInternally(id);

                        if (authorizeUser == null)
                        {
                            _taskManager.WriteParameter("AUTHORIZE_USER_NOT_FOUND", $"Authorizer User with id {id} not found.");
                            continue;
                        }

                        authorizeUsers.Add(authorizeUser);
                    }

                    var accessItemModel = new AccessItemModel[] { new() { AccessUserId = requestData.RequestAccessUserId, AccessUserName = requestAccessUser.UserName } };

                    // Only password requests trigger a geolocation lookup for the mail; other
                    // types carry just the IP address.
                    var location = requestData.LinkedItemType != LinkedItemType.Password ? new IPGeolocationData { Ip = requestData.UserIPAddress } : _serverController.Value.GetIPGelocationDataForMailTemplate(requestData.UserIPAddress);
                    foreach (var authorizeUser in authorizeUsers)
                    {
                        // Mails are sent one at a time and awaited. Unlike the album flow, a send
                        // error leaves the loop and ends in −5002 before any request row is
                        // written.
                        if (!await SendRequestEmailToAuthorizePeer(requestData.ItemId, requestAccessUser, ownerUser, authorizeUser, requestData.ConfirmPageUrl, requestData.LinkedItemType, location, requestData.Comment))
                            _taskManager.WriteParameter("AUTHORIZE_USER_NOTIFICATION_NOT_SEND", $"Notification for Authorizer User with id {authorizeUser.Id} not send.");
                    }
                    // Same newest-row rule as the album flow: a Pending row is reused only when it
                    // is the requester's newest.
                    var accessRequestId = GetAccessItemsByLinkedItemIdAndLinkedItemType(requestData.ItemId, (int)requestData.LinkedItemType)
                    .Where(ai => ai.AccessUserId == requestData.RequestAccessUserId && ai.AccessStatus == AccessStatus.Pending).Select(x => x.Id).FirstOrDefault();

                    if (accessRequestId == 0)
                    {
                        // A new request is logged through AddAccessItem and stores the client IP;
                        // a reused row only has its IP updated.
                        accessRequestId = AddAccessItem(AccessStatus.Pending, accessItemModel, requestData.LinkedItemType, requestData.ItemId, DateTime.UtcNow, null, requestData.UpdatedDate ?? DateTime.UtcNow, null, null, true, requestData.UserIPAddress);
                    }
                    else
                    {
                        _dataProvider.UpdateAccessItemExtraData(accessRequestId, requestData.UserIPAddress);
                    }

                    // Clears any earlier review, stores the reason, and sets a fresh link
                    // expiration based on the selected user's policy.
                    ResetAccessItemRequestData(accessRequestId, requestData.Comment, requestData.SelectedUserId);
                    RecordRequestHistory(accessRequestId);

                    // A second log entry records the request itself, dated with the caller's
                    // UpdatedDate, or the current UTC time when that is null.
                    AddToLogIfNeed(requestAccessUser.UserId, requestData.ItemId, string.Format(REQUEST_ACCESS1, requestAccessUser.UserName, requestData.LinkedItemType.ToString().ToLower()), true, requestData.LinkedItemType, requestData.UpdatedDate);
                }
                catch (AccessItemException ex)
                {
                    // Authorization errors and all other failures both map to −5002 after being
                    // recorded.
                    _taskManager.WriteError(ex);
                    return -5002;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    return -5002;
                }

                // Reached only after every step above has succeeded.
                return 0;
            }
        }

        /// <summary>
        /// Writes the request's history row in its own context. A failure is recorded with a note
        /// and swallowed, since the request row is already saved.
        /// </summary>
        private void RecordRequestHistory(int accessItemId)
        {
            try
            {
                using var dbContext = _dbContextFactory.Create();
                DocumentationAccessRequestHistory.RecordRequest(dbContext, accessItemId, DateTime.UtcNow);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Access request history: the request was saved, but its history row was not written.");
            }
        }

        /// <inheritdoc />
        public int GetPendingAccessRequestsCount()
        {
            // Counts the unexpired pending requests the current user can review. Pending history
            // rows are grouped by owner in the database, and then an owner's count is kept only if
            // the user is one of that owner's authorizers. Example: owner 5 has 3 and owner 9 has
            // 2; a user who authorizes only owner 5 gets 3.
            var currentUserId = _securityContext.User.UserId;

            try
            {
                using var dbContext = _dbContextFactory.Create();
                // Rows without an owner are dropped before grouping, and the ! on OwnerUserId
                // relies on that filter.
                var ownerCounts = DocumentationAccessRequestHistory.Pending(dbContext, DateTime.UtcNow)
                    .Where(h => h.OwnerUserId != null)
                    .GroupBy(h => h.OwnerUserId!.Value)
                    .Select(g => new { OwnerUserId = g.Key, Count = g.Count() })
                    .ToList();

                // GetAuthorizers is called once per owner group, in memory; a null list counts as
                // having no authorizers.
                return ownerCounts
                    .Where(o => (GetAuthorizers(o.OwnerUserId) ?? new()).Contains(currentUserId))
                    .Sum(o => o.Count);
            }
            catch (Exception ex)
            {
                // The task scope is created only when the count fails, and it records the user it
                // was computed for.
                using (_taskManager.StartTask("AccessItems", "GET_PENDING_ACCESS_REQUESTS_COUNT"))
                {
                    _taskManager.WriteParameter("CURRENT_USER_ID", currentUserId);
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Prepares a request row for review: it clears the result, date and reviewer, stores the
        /// reason, and sets the link expiration from the data owner's policy converted to UTC.
        /// First throws if the id does not exist.
        /// </summary>
        private void ResetAccessItemRequestData(int accessItemId, string comment, int dataOwnerUserId)
        {
            using var dbContext = _dbContextFactory.Create();
            var entity = dbContext.AccessItems.First(x => x.ID == accessItemId);
            entity.RequestReviewedResult = null;
            entity.RequestReviewedDateUtc = null;
            entity.RequestReason = comment;
            entity.RequestReviewedBy = null;
            entity.RequestExpirationDateUtc = GetDocRequestConfirmationLinkExpiration(dataOwnerUserId).ToUniversalTime();
            dbContext.AccessItems.Update(entity);
            dbContext.SaveChanges();
        }

        /// <inheritdoc />
        public int SendRequestItemAccessCreationConfirmEmail(Guid accessTokenGuid)
        {
            // Issues a pincode for a protected-item request and mails it to the acting user.
            // Codes: −4603 when the user is missing, −4604 when there is no email, −4606 when no
            // token was created, −4609 on any exception, and otherwise the mail helper's result.
            var currentUserId = _securityContext.User.UserId;
            using (_taskManager.StartTask("ACCESS_ITEMS", "SEND_REQUEST_ITEM_ACCESS_CREATION_CONFIRM_EMAIL"))
            {
                _taskManager.WriteParameter("USER_ID", currentUserId);
                var mailResult = 0;

                try
                {
                    var user = _userController.Value.GetUser(currentUserId);
                    if (user == null)
                    {
                        _taskManager.WriteError($"Cannot find user.");
                        return -4603;
                    }

                    if (string.IsNullOrWhiteSpace(user.Email))
                    {
                        _taskManager.WriteError($"Email address doesn't exist.");
                        return -4604;
                    }

                    // A fresh pincode is generated on every call.
                    string pincode = _organizationController.Value.GeneratePincode();

                    // The token stores the pincode under the caller's GUID, and RequestAccess
                    // later checks the two together. The token is created before sending, so it
                    // exists even if the mail fails.
                    var generalAccessToken = _systemController.Value.GenerateGeneralAccessToken(GeneralAccessTokenTypeEnum.ProtectedItemAccessRequestConfirm, accessTokenGuid, pincode);
                    if (generalAccessToken == null)
                        return -4606;

                    // create mail part
                    var model = DocRequestItemAccessPinLetterExtentions.GetModel(user, pincode);
                    var table = model.GetTemplateHashtable<DocRequestItemAccessPinLetter>(_userController.Value, _organizationController.Value);
                    // The template is resolved by name inside the mail helper, with the same
                    // placeholder table the SMS variant uses.
                    mailResult = _mailHelper.Value.SendMessageBasedOnTemplate(user, "DocRequestItemAccessPinLetter", user.Email, table);
                }
                catch (Exception exception)
                {
                    _taskManager.WriteError(exception);
                    return -4609;
                }
                return mailResult;
            }
        }

        /// <inheritdoc />
        public int SendRequestItemAccessCreationConfirmSms(Guid accessTokenGuid)
        {
            // SMS variant. It returns −4605 when the secondary phone is empty, −4610 on any
            // exception (including a Failed or Undelivered SMS status), and 0 otherwise.
            var currentUserId = _securityContext.User.UserId;
            using (_taskManager.StartTask("ACCESS_ITEMS", "SEND_REQUEST_ITEM_ACCESS_CREATION_CONFIRM_SMS"))
            {
                _taskManager.WriteParameter("USER_ID", currentUserId);
                var smsResult = 0;

                try
                {
                    var user = _userController.Value.GetUser(currentUserId);
                    if (user == null)
                    {
                        _taskManager.WriteError("Cannot find user.");
                        return -4603;
                    }

                    if (string.IsNullOrWhiteSpace(user.SecondaryPhone))
                    {
                        _taskManager.WriteError("Mobile phone(secondary) doesn't exist.");
                        return -4605;
                    }

                    string pincode = _organizationController.Value.GeneratePincode();

                    var generalAccessToken = _systemController.Value.GenerateGeneralAccessToken(GeneralAccessTokenTypeEnum.ProtectedItemAccessRequestConfirm, accessTokenGuid, pincode);
                    if (generalAccessToken == null)
                        return -4606;

                    // create sms part
                    var model = DocRequestItemAccessPinLetterExtentions.GetModel(user, pincode);
                    var table = model.GetTemplateHashtable<DocRequestItemAccessPinLetter>(_userController.Value, _organizationController.Value);
                    // The SMS text comes from the template's SmsBody, read with the user's own id
                    // instead of actor 1, and is filled from the same table as the email.
                    var template = _userController.Value.GetMailTemplate(user.UserId, "DocRequestItemAccessPinLetter");
                    var textBody = _packageController.Value.EvaluateTemplate(template.SmsBody, table);

                    var tempSms = _organizationController.Value.SendSms(user.SecondaryPhone, textBody, user.Country);

                    // The Twilio statuses Failed and Undelivered are turned into exceptions,
                    // carrying the provider's error message when there is one, so they end as
                    // −4610.
                    if (tempSms.Status == Twilio.Rest.Api.V2010.Account.MessageResource.StatusEnum.Failed ||
                        tempSms.Status == Twilio.Rest.Api.V2010.Account.MessageResource.StatusEnum.Undelivered)
                    {
                        if (!string.IsNullOrEmpty(tempSms.ErrorMessage))
                        {
                            throw new Exception(tempSms.ErrorMessage);
                        }

                        throw new Exception($"Unknown exception from Twilio.Rest.Api.V2010.Account.MessageResource.Create." +
                                            $" Status - {tempSms.Status}." +
                                            $" ErrorCode - {tempSms.ErrorCode}.");
                    }

                    // Any other status counts as success and is traced together with the message
                    // sid.
                    _taskManager.Write($"Twilio status : {tempSms.Status}.");
                    _taskManager.Write("Twilio sid : " + tempSms.Sid + ".");
                }
                catch (Exception exception)
                {
                    _taskManager.WriteError(exception);
                    return -4610;
                }
                return smsResult;
            }
        }

        /// <summary>
        /// Hours until a request link expires, taken from the data owner's authorizer policy. A
        /// non-empty integer setting wins, otherwise the default constant applies. Example: "24" →
        /// now + 24 h; "" or "abc" → the default.
        /// </summary>
        private DateTime GetDocRequestConfirmationLinkExpiration(int dataOwnerUserId)
        {
            int requestHours;
            try
            {
                // Settings are read with actor 1 for the data owner's authorizer policy; a null
                // result also falls back to the default.
                var settings = _userController.Value.GetUserSettings(1, dataOwnerUserId,
                    UserSettings.AUTHORIZER_POLICY);

                requestHours = settings != null && !string.IsNullOrEmpty(
                    settings[UserSettings.DOCUMENTATION_REQUEST_CONFIRMATION_LINK_EXPIRATION_IN_HOURS]) &&
                    int.TryParse(settings[UserSettings.DOCUMENTATION_REQUEST_CONFIRMATION_LINK_EXPIRATION_IN_HOURS],
                        out var hours)
                    ? hours
                    : UserSettings.AuthorizerPolicy_DocumentationRequestConfirmationLinkExpirationInHours_DefaultValue;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on 'GetDocRequestConfirmationLinkExpiration'");
                // The 12-hour fallback applies only when reading the settings throws, not when the
                // value is merely missing.
                requestHours = 12;
            }

            // Local server time is returned; ResetAccessItemRequestData converts it to UTC before
            // storing it.
            return DateTime.Now.AddHours(requestHours);
        }
        #endregion
    }
}
