/*
 * Keeps the access list that decides who may see a private note, password, certificate or gallery
 * album, and runs the request, approve or decline cycle around it. RequestAccess and
 * AlbumRequestAccess resolve the item owner and the authorizer ids from the "AuthorizerPolicy"
 * settings, email each authorizer and add a Pending row. ConfirmRequest then emails the requester
 * and either opens that row with an expiry window or deletes it. CanViewItem reads the same rows
 * to answer whether a user may open an item. Every public method here except GetAuthorizers runs
 * inside a task-manager task: StartTask, then WriteParameter calls, then work in a try block whose
 * errors go through WriteError, and CompleteTask in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Access;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Confirmation;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Gallery.Models;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Tags;
using TalleRex.CoreEnterpriseServer.Code.Documentation.Certificate;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Documentation.Notes;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer.Code.Documentation.Access
{
    /// <summary>
    /// The public methods take and return ids and models and hand all storage to the data
    /// providers. History entries go to the note, certificate or password log controllers through
    /// AddToLogIfNeed. Mail templates and user lookups come from the user controller, templates are
    /// evaluated by the package controller, and mail is sent by the mail helper.
    /// </summary>
    public class AccessItemsController: IAccessItemsController
    {
        /// <summary>
        /// {0} is the requester's user name and {1} is the lower-cased item type. For example, a
        /// note request is logged as "&lt;user&gt; user requested access for note".
        /// </summary>
        private const string REQUEST_ACCESS1 = "{0} user requested access for {1}";
        /// <summary>
        /// {0} is the requester, {1} is the approver and {2} is the ViewAvaialbleHours value of the
        /// access row that ConfirmRequest found.
        /// </summary>
        private const string REQUEST_ACCESS_APPROVED = "Request access for {0} user approved by {1} user, Access Expiration: {2}";
        private const string REQUEST_ACCESS_DECLINED = "Request access for {0} user declined by {1} user, Access Expiration: {2}";
        /// <summary>
        /// The placeholders are used out of order: {0} is the user name, {3} is the lower-cased
        /// item type, {1} is the true/false result and {2} is the reason code. Arguments must be
        /// passed in the order user, result, reason, type.
        /// </summary>
        private const string TRY_VIEW_NOTE1 = "{0} user try view the {3}. Can view - {1}, reason - {2}";
        /// <summary>
        /// {1} comes first in the text and is the lower-cased item type; {0} is the acting user's
        /// name. The arguments are still passed as user, type.
        /// </summary>
        private const string CLEAN_ACCESS_LIST1 = "Access list for {1} clean by {0}";
        /// <summary>
        /// {0} is the acting user's name, {1} is the comma-joined list of access user names and {2}
        /// is the lower-cased item type.
        /// </summary>
        private const string CREATED_ACCESS_LIST1 = "Access list for {2} create by {0}. Users: {1}";

        /// <summary>
        /// Created in the constructor rather than passed in. It is used only for the gallery album
        /// lookups in AlbumRequestAccess, CanViewItem and GetAlbumConfirmModel.
        /// </summary>
        private readonly IDocumentationDataProvider _documentationDataProvider;
        /// <summary>
        /// Every dependency is wrapped in Lazy, so each service is only resolved the first time its
        /// .Value is read. A call path that never touches, for example, certificates never builds
        /// the certificate controller.
        /// </summary>
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IUserController> _userController;

        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IPasswordsController> _passwordsController;
        private readonly Lazy<INotesController> _notesController;
        private readonly Lazy<INotesLogController> _notesLogController;
        private readonly Lazy<IPasswordsLogController> _passwordsLogController;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<ICertificatesLogController> _certificatesLogController;
        private readonly Lazy<ICertificatesController> _certificatesController;

        /// <summary>
        /// Stores the lazy dependencies without reading any .Value, so constructing the controller
        /// does no work in the services themselves.
        /// </summary>
        public AccessItemsController(Lazy<IUserController> userController, Lazy<IPackageController> packageController, Lazy<ITaskManager> taskManager, Lazy<IPasswordsController> passwordsController, Lazy<INotesController> notesController, Lazy<INotesLogController> notesLogController, Lazy<IPasswordsLogController> passwordsLogController, Lazy<IMailHelper> mailHelper, Lazy<IDataProvider> dataProvider, Lazy<IOrganizationController> organizationController, Lazy<ICertificatesLogController> certificatesLogController, Lazy<ICertificatesController> certificatesController)
        {
            _certificatesController = certificatesController;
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
            _documentationDataProvider = new DocumentationDataProvider();
        }

        public AccessItem GetAccessItemById(int id)
        {
            // Each StartTask is paired with the CompleteTask in the finally block, so the task
            // closes whether the read succeeds or throws.
            _taskManager.Value.StartTask("AccessItems", "GET_ACCESS_ITEM_BY_ID");
            _taskManager.Value.WriteParameter("ACCESS_ITEM_ID", id);
            try
            {
                // The provider returns a data reader and ObjectUtils maps it onto a single
                // AccessItem.
                return ObjectUtils.FillObjectFromDataReader<AccessItem>(_dataProvider.Value.GetAccessItemById(id));
            }
            catch (Exception exception)
            {
                // WriteError records the exception against the open task and returns an exception,
                // which is thrown from here. The caller receives whatever WriteError hands back.
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns at most one row per access user. The dedup done here is what every other method
        /// in this class relies on when it searches the list for a user's Pending or Open row.
        /// </summary>
        public List<AccessItem> GetAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt)
        {
            _taskManager.Value.StartTask("AccessItems", "GET_ACCESS_ITEMS_BY_LINKED_ITEM_ID_AND_LINKED_ITEM_TYPE");
            _taskManager.Value.WriteParameter("LINKED_ITEM_ID", linkedItemId);
            _taskManager.Value.WriteParameter("LINKED_ITEM_TYPE", linkedItemTypeInt);
            try
            {
                // Rows are grouped by AccessUserId and only the row with the latest CreatedDate in
                // each group survives. For example, if user 5 has a Pending row created at T1 and
                // an Open row created at T2 > T1, only the Open row is returned. The older Pending
                // row stays in the database but is invisible to callers.
                return ObjectUtils.CreateListFromDataReader<AccessItem>(_dataProvider.Value.GetAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemTypeInt)).GroupBy(o => o.AccessUserId).SelectMany(o => o.OrderByDescending(o1 => o1.CreatedDate).Take(1)).ToList();
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Unlike the previous method this applies no per-user dedup. Every stored row for the type
        /// is returned, including several rows for the same user.
        /// </summary>
        public List<AccessItem> GetAccessItemsByLinkedItemType(LinkedItemType linkedItemType)
        {
            _taskManager.Value.StartTask("AccessItems", "GET_ACCESS_ITEMS_BY_LINKED_ITEM_TYPE");
            _taskManager.Value.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
            try
            {
                // The enum is cast to its int value, which is the form the data provider takes.
                return ObjectUtils.CreateListFromDataReader<AccessItem>(_dataProvider.Value.GetAccessItemsByLinkedItemType((int)linkedItemType));
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Removes one row by its own id. It writes no item log entry; callers such as the decline
        /// path in ConfirmRequest write their own.
        /// </summary>
        public void DeleteAccessItem(int id)
        {
            _taskManager.Value.StartTask("AccessItems", "DELETE_ACCESS_ITEM");
            _taskManager.Value.WriteParameter("ACCESS_ITEM_ID", id);
            try
            {
                _dataProvider.Value.DeleteAccessItem(id);
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Clears the whole access list of one item. userId is only used to name the acting user in
        /// the log entry, not to filter what is deleted.
        /// </summary>
        public void DeleteAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType, int userId, bool addToLog = true)
        {
            _taskManager.Value.StartTask("AccessItems", "DELETE_ACCESS_ITEMS_BY_LINKED_ITEM_ID_AND_LINKED_ITEM_TYPE");
            _taskManager.Value.WriteParameter("LINKED_ITEM_ID", linkedItemId);
            _taskManager.Value.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
            try
            {
                // The delete runs before the user lookup. If userId does not resolve, the rows are
                // already gone when the ObjectNotFoundException is raised and rethrown via
                // WriteError.
                _dataProvider.Value.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, (int)linkedItemType);

                var accessList = _userController.Value.GetUser(userId);
                if (accessList == null)
                {
                    throw new ObjectNotFoundException(string.Format("User with id {0} not found.", userId));
                }
                // The message reads like "Access list for note clean by <user>". AddToLogIfNeed is
                // called without a date, so the entry is stamped with local DateTime.Now.
                AddToLogIfNeed(userId, linkedItemId, string.Format(CLEAN_ACCESS_LIST1, accessList.UserName, linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Stores one access row set for the given users in a single provider call and then writes
        /// one history entry naming all of them. createdDate and updatedDate are passed through as
        /// given; RequestAccess passes DateTime.UtcNow for createdDate.
        /// </summary>
        public void AddAccessItem(
            AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, 
            DateTime createdDate, string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours, bool addToLog = true)
        {
            _taskManager.Value.StartTask("AccessItems", "ADD_ACCESS_NOTE");
            _taskManager.Value.WriteParameter("ACCESS_STATUS", accessStatus);
            _taskManager.Value.WriteParameter("CREATED_DATE", createdDate);
            // Only the ids are recorded on the task. For example, users 3 and 7 are written as "3,
            // 7".
            _taskManager.Value.WriteParameter("ACCESS_USERS", string.Join(", ", accessUsers.ToList().Select(tt => tt.AccessUserId)));
            _taskManager.Value.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
            _taskManager.Value.WriteParameter("LINKED_ITEM_ID", linkedItemId);
            _taskManager.Value.WriteParameter("UPDATED_BY", updatedBy);
            _taskManager.Value.WriteParameter("COMMENT", comment);
            _taskManager.Value.WriteParameter("SETTED_ACCESS_AVAILABLE", settedAccessAvailable);
            _taskManager.Value.WriteParameter("VIEW_AVAILABLE_HOURS", viewAvaialbleHours);
            try
            {
                // The users are serialized to XML so the whole array reaches the data provider as
                // one string argument.
                var accessUsersXml = XmlHelper.Serialize(accessUsers);

                _dataProvider.Value.AddAccessItem((int)accessStatus, accessUsersXml, (int)linkedItemType, linkedItemId, createdDate, comment, updatedBy, updatedDate, settedAccessAvailable, viewAvaialbleHours);

                var accessList = _userController.Value.GetUser(updatedBy);
                if (accessList == null)
                {
                    throw new ObjectNotFoundException(string.Format("User with id {0} not found.", updatedBy));
                }
                // The log text lists the access user names joined by ", " and is stamped with
                // updatedDate rather than the current clock.
                AddToLogIfNeed(updatedBy, linkedItemId, string.Format(CREATED_ACCESS_LIST1, accessList.UserName, string.Join(", ", accessUsers.ToList().Select(tt => tt.AccessUserName)), linkedItemType.ToString().ToLower()), addToLog, linkedItemType, updatedDate);
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Same task name, parameters and logging as AddAccessItem, but the provider call takes the
        /// typed enums and the model array directly. It also passes a trailing true, and whether a
        /// row already exists is decided inside the data provider.
        /// </summary>
        public void AddAccessItemIfNotExists(
                    AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId,
            DateTime createdDate, string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours, bool addToLog = true)
        {
            _taskManager.Value.StartTask("AccessItems", "ADD_ACCESS_NOTE");
            _taskManager.Value.WriteParameter("ACCESS_STATUS", accessStatus);
            _taskManager.Value.WriteParameter("CREATED_DATE", createdDate);
            _taskManager.Value.WriteParameter("ACCESS_USERS", string.Join(", ", accessUsers.ToList().Select(tt => tt.AccessUserId)));
            _taskManager.Value.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
            _taskManager.Value.WriteParameter("LINKED_ITEM_ID", linkedItemId);
            _taskManager.Value.WriteParameter("UPDATED_BY", updatedBy);
            _taskManager.Value.WriteParameter("COMMENT", comment);
            _taskManager.Value.WriteParameter("SETTED_ACCESS_AVAILABLE", settedAccessAvailable);
            _taskManager.Value.WriteParameter("VIEW_AVAILABLE_HOURS", viewAvaialbleHours);
            try
            {

                // No XML serialization happens here; the array is handed over unchanged.
                _dataProvider.Value.AddAccessItemIfNotExists(accessStatus, accessUsers, linkedItemType, linkedItemId, createdDate, comment, updatedBy, updatedDate, settedAccessAvailable, viewAvaialbleHours, true);

                var accessList = _userController.Value.GetUser(updatedBy);
                if (accessList == null)
                {
                    throw new ObjectNotFoundException(string.Format("User with id {0} not found.", updatedBy));
                }
                AddToLogIfNeed(updatedBy, linkedItemId, string.Format(CREATED_ACCESS_LIST1, accessList.UserName, string.Join(", ", accessUsers.ToList().Select(tt => tt.AccessUserName)), linkedItemType.ToString().ToLower()), addToLog, linkedItemType, updatedDate);
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Removes the access of the listed users from one item. updatedBy is only used to find the
        /// acting user's name for the log entry.
        /// </summary>
        public void DeleteAccessItemByUserId(int updatedBy, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, bool addToLog = true)
        {
            _taskManager.Value.StartTask("AccessItems", "DELETE_ACCESS_NOTE");
            _taskManager.Value.WriteParameter("ACCESS_USERS", string.Join(", ", accessUsers.ToList().Select(tt => tt.AccessUserId)));
            _taskManager.Value.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
            _taskManager.Value.WriteParameter("LINKED_ITEM_ID", linkedItemId);
            try
            {
                // The delete runs before the acting user is looked up. An unknown updatedBy
                // therefore still leaves the users' access removed, and then throws.
                _dataProvider.Value.DeleteAccessItemByUserId(accessUsers, linkedItemType, linkedItemId);
                
                var accessList = _userController.Value.GetUser(updatedBy);
                if (accessList == null)
                {
                    throw new ObjectNotFoundException(string.Format("User with id {0} not found.", updatedBy));
                }
                // Stamped with local DateTime.Now, while the add methods use the caller's
                // updatedDate.
                AddToLogIfNeed(updatedBy, linkedItemId, string.Format(CREATED_ACCESS_LIST1, accessList.UserName, string.Join(", ", accessUsers.ToList().Select(tt => tt.AccessUserName)), linkedItemType.ToString().ToLower()), addToLog, linkedItemType, DateTime.Now);
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Overwrites every column of the row given by id and writes no history entry. Callers must
        /// pass the row's existing createdDate to keep its position in the newest-per-user
        /// ordering; ConfirmRequest does so from the row it read.
        /// </summary>
        public void UpdateAccessItem(int id, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate,
            AccessStatus accessStatus, int accessUserId, string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours)
        {
            _taskManager.Value.StartTask("AccessItems", "UPDATE_ACCESS_NOTE");
            _taskManager.Value.WriteParameter("ACCESS_STATUS", accessStatus);
            _taskManager.Value.WriteParameter("CREATED_DATE", createdDate);
            _taskManager.Value.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
            _taskManager.Value.WriteParameter("LINKED_ITEM_ID", linkedItemId);
            _taskManager.Value.WriteParameter("UPDATED_BY", updatedBy);
            _taskManager.Value.WriteParameter("COMMENT", comment);
            _taskManager.Value.WriteParameter("ID", id);
            _taskManager.Value.WriteParameter("ACCESS_USER_ID", accessUserId);
            _taskManager.Value.WriteParameter("SETTED_ACCESS_AVAILABLE", settedAccessAvailable);
            _taskManager.Value.WriteParameter("VIEW_AVAILABLE_HOURS", viewAvaialbleHours);
            try
            {
                _dataProvider.Value.UpdateAccessItem(id, (int)linkedItemType, linkedItemId, createdDate, (int)accessStatus, accessUserId, comment, updatedBy, updatedDate, settedAccessAvailable, viewAvaialbleHours);
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Files an access request for a note, password or certificate. It resolves the item owner
        /// and the authorizer list, emails every authorizer, adds a Pending row unless the user's
        /// latest row is already Pending, and logs the request. id is the id of the item itself,
        /// not of an access row.
        /// </summary>
        public void RequestAccess(int id, LinkedItemType linkedItemType, int requestAccessUserId, int selectedUserId,
            int currentUserId, AccessStatus accessStatus, string confirmPageUrl, DateTime updatedDate)
        {
            _taskManager.Value.StartTask("AccessItems", "REQUEST_ACCESS");
            _taskManager.Value.WriteParameter("ID", id);
            _taskManager.Value.WriteParameter("REQUEST_ACCESS_USER_ID", requestAccessUserId);
            _taskManager.Value.WriteParameter("SELECTED_USER_ID", selectedUserId);
            _taskManager.Value.WriteParameter("CURRENT_USER_ID", currentUserId);
            _taskManager.Value.WriteParameter("ACCESS_STATUS", accessStatus);
            _taskManager.Value.WriteParameter("CONFIRM_PAGE_URL", confirmPageUrl);
            try
            {
                int itemUserId;
                // The owner id comes from the item record of the matching type. Any other type,
                // including Album, falls to the default branch and is looked up as a note. Album
                // requests go through AlbumRequestAccess instead.
                switch (linkedItemType)
                {
                    case LinkedItemType.Note:
                        itemUserId = _notesController.Value.GetNoteById(id).UserId;
                        break;
                    case LinkedItemType.Password:
                        itemUserId = _passwordsController.Value.GetPasswordById(id).UserId;
                        break;
                    case LinkedItemType.Certificate:
                        itemUserId = _certificatesController.Value.GetCertificateById(id).UserId;
                        break;
                    default:
                        itemUserId = _notesController.Value.GetNoteById(id).UserId;
                        break;
                }

                // Both the requester and the item owner must exist; either missing one raises
                // ObjectNotFoundException before any mail is sent or any row is written.
                var requestAccessUser = _userController.Value.GetUser(requestAccessUserId);
                if (requestAccessUser == null)
                {
                    throw new ObjectNotFoundException(string.Format("Request Access User with id {0} not found.", requestAccessUserId));
                }
                var itemUser = _userController.Value.GetUser(itemUserId);
                if (itemUser == null)
                {
                    throw new ObjectNotFoundException(string.Format("Owner User with id {0} not found.", itemUserId));
                }

                // Authorizers are read from the "AuthorizerPolicy" settings of selectedUserId. The
                // settings fetched with user id 1 serve as the fallback. The first argument 1 is
                // passed unchanged in every settings lookup in this class.
                var usrSettings = _userController.Value.GetUserSettings(1, selectedUserId, "AuthorizerPolicy");
                var authSettings = _userController.Value.GetUserSettings(1, 1, "AuthorizerPolicy");

                // The selected user's DocumentationAuthorizerPeer is used when it is non-empty;
                // otherwise the fallback value is used. For example, user value "" and fallback
                // "4,9" give "4,9". A null settings object yields null through ?. and also falls
                // through to the fallback.
                var authorizePeer = !string.IsNullOrEmpty(usrSettings?["DocumentationAuthorizerPeer"])
                    ? usrSettings?["DocumentationAuthorizerPeer"]
                    : authSettings?["DocumentationAuthorizerPeer"];

                // When neither source has a value the request cannot go anywhere. The
                // AccessItemException is caught by the dedicated catch below and rethrown with
                // "throw;".
                if (string.IsNullOrEmpty(authorizePeer))
                {
                    throw new AccessItemException("Authorize users not set.");
                }

                // Empty pieces are dropped before conversion, so "4,,9," yields 4 and 9.
                // Convert.ToInt32 runs lazily as the foreach below iterates, and a non-numeric
                // piece throws FormatException there.
                var authorizePeers = authorizePeer.Split(',').Where(o => !string.IsNullOrEmpty(o)).Select(i => Convert.ToInt32(i));
                var allAuthorizePeers = new List<UserInfoInternal>();
                foreach (var authorizeId in authorizePeers)
                {
                    // An authorizer id that does not resolve is recorded as a task parameter and
                    // skipped, so an unknown id does not fail the request. If all ids are unknown,
                    // no mail is sent but the Pending row is still added.
                    var userInfo = _userController.Value.GetUserInternally(authorizeId);
                    if (userInfo == null)
                    {
                        _taskManager.Value.WriteParameter("AUTHORIZE_USER_NOT_FOUND", string.Format("Authorizer User with id {0} not found.", authorizeId));
                        continue;
                    }
                    allAuthorizePeers.Add(userInfo);
                }

                // The requester is the only access user, wrapped in a one-element array because
                // AddAccessItem takes a list of users.
                var accessUsers = new[] { new AccessItemModel() { AccessUserId = requestAccessUserId, AccessUserName = requestAccessUser.UserName } };
                foreach (var authorizePeerItem in allAuthorizePeers)
                {
                    // SendRequestEmailToAuthorizePeer either returns true or throws. An exception
                    // stops this loop, so later authorizers get no mail and the Pending row below
                    // is never added. The album version catches per authorizer instead.
                    if (!SendRequestEmailToAuthorizePeer(id, requestAccessUser, itemUser, authorizePeerItem, confirmPageUrl, linkedItemType))
                    {
                        _taskManager.Value.WriteParameter("AUTHORIZE_USER_NOTIFICATION_NOT_SEND", string.Format("Norification for Authorizer User with id {0} not send.", authorizePeerItem.Id));
                    }
                }

                // Because the list holds only each user's newest row, this asks whether the
                // requester's latest row is Pending. If the latest row is Open, a fresh Pending
                // row is added and becomes the newest. Repeated requests while one is still
                // pending do not add duplicates.
                if (GetAccessItemsByLinkedItemIdAndLinkedItemType(id, (int)linkedItemType).Where(ai => ai.AccessUserId == requestAccessUserId && ai.AccessStatus == AccessStatus.Pending).Count() == 0)
                {
                    // The new row has createdDate DateTime.UtcNow, is attributed to currentUserId,
                    // and has no expiry values. addToLog is left at its default true, so this call
                    // also writes the access-list-created entry.
                    AddAccessItem(AccessStatus.Pending, accessUsers, linkedItemType, id, DateTime.UtcNow, string.Empty, currentUserId, updatedDate, null, null);
                }
                // The request itself is always logged under the requester, even when no new row
                // was needed because one was already Pending.
                AddToLogIfNeed(requestAccessUser.UserId, id, string.Format(REQUEST_ACCESS1, requestAccessUser.UserName, linkedItemType.ToString().ToLower()), true, linkedItemType, updatedDate);
            }
            catch (AccessItemException accessItemException)
            {
                _taskManager.Value.WriteError(accessItemException);
                throw;
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// The album counterpart of RequestAccess. The album is loaded from the gallery data and
        /// gives the owner id. Mail failures are recorded per authorizer instead of aborting, and
        /// no history entry is written.
        /// </summary>
        public void AlbumRequestAccess(int albumId, int requestAccessUserId, int selectedUserId,int currentUserId, AccessStatus accessStatus, string confirmPageUrl, DateTime updatedDate)
        {
            // Fixed to Album so the mail model, the access rows and the existing-row lookup all
            // use the album type.
            const LinkedItemType linkedItemType = LinkedItemType.Album;
            _taskManager.Value.StartTask("AccessItems", "ALBUM_REQUEST_ACCESS");
            _taskManager.Value.WriteParameter("ALBUM_ID", albumId);
            _taskManager.Value.WriteParameter("REQUEST_ACCESS_USER_ID", requestAccessUserId);
            _taskManager.Value.WriteParameter("SELECTED_USER_ID", selectedUserId);
            _taskManager.Value.WriteParameter("CURRENT_USER_ID", currentUserId);
            _taskManager.Value.WriteParameter("ACCESS_STATUS", accessStatus);
            _taskManager.Value.WriteParameter("CONFIRM_PAGE_URL", confirmPageUrl);
            try
            {
                // The album is loaded directly through the documentation data provider, not
                // through a controller. A null result is reported as ObjectNotFoundException.
                var album = ObjectUtils.FillObjectFromDataReader<GalleryAlbumViewModel>(_documentationDataProvider.GetGalleryAlbumById(albumId));
                if (album == null)
                {
                    throw new ObjectNotFoundException(string.Format("Album with id {0} not found.", albumId));
                }

                var requestAccessUser = _userController.Value.GetUser(requestAccessUserId);
                if (requestAccessUser == null)
                {
                    throw new ObjectNotFoundException(string.Format("Request Access User with id {0} not found.", requestAccessUserId));
                }
                var itemUser = _userController.Value.GetUser(album.UserId);
                if (itemUser == null)
                {
                    throw new ObjectNotFoundException(string.Format("Owner User with id {0} not found.", album.UserId));
                }

                // Same authorizer resolution as RequestAccess: the selected user's
                // DocumentationAuthorizerPeer when non-empty, otherwise the value from the user id
                // 1 settings.
                var usrSettings = _userController.Value.GetUserSettings(1, selectedUserId, "AuthorizerPolicy");
                var authSettings = _userController.Value.GetUserSettings(1, 1, "AuthorizerPolicy");

                var authorizePeer = !string.IsNullOrEmpty(usrSettings?["DocumentationAuthorizerPeer"])
                    ? usrSettings?["DocumentationAuthorizerPeer"]
                    : authSettings?["DocumentationAuthorizerPeer"];

                if (string.IsNullOrEmpty(authorizePeer))
                {
                    throw new AccessItemException("Authorize users not setted.");
                }

                // Same parsing as RequestAccess: empty pieces are skipped and non-numeric ones
                // throw FormatException during the loop.
                var authorizePeers = authorizePeer.Split(',').Where(o => !string.IsNullOrEmpty(o)).Select(i => Convert.ToInt32(i));
                var allAuthorizePeers = new List<UserInfoInternal>();
                foreach (var authorizeId in authorizePeers)
                {
                    var userInfo = _userController.Value.GetUserInternally(authorizeId);
                    if (userInfo == null)
                    {
                        _taskManager.Value.WriteParameter("AUTHORIZE_USER_NOT_FOUND", string.Format("Authorizer User with id {0} not found.", authorizeId));
                        continue;
                    }
                    allAuthorizePeers.Add(userInfo);
                }

                var accessUsers = new[] { new AccessItemModel() { AccessUserId = requestAccessUserId, AccessUserName = requestAccessUser.UserName } };
                foreach (var authorizePeerItem in allAuthorizePeers)
                {
                    // Each authorizer's mail is wrapped in its own try. A failing template or send
                    // is recorded with its message, and the remaining authorizers are still
                    // notified, and the Pending row is still written.
                    try
                    {
                        if (!SendAlbumRequestEmailToAuthorizePeer(album, requestAccessUser, itemUser, authorizePeerItem, confirmPageUrl, linkedItemType))
                        {
                            _taskManager.Value.WriteParameter("AUTHORIZE_USER_NOTIFICATION_NOT_SEND", string.Format("Norification for Authorizer User with id {0} not send.", authorizePeerItem.Id));
                        }
                    }
                    catch (Exception exception)
                    {
                        _taskManager.Value.WriteParameter("AUTHORIZE_USER_NOTIFICATION_NOT_SEND", string.Format("Norification for Authorizer User with id {0} send with errors: {1}", authorizePeerItem.Id, exception.Message));
                    }
                }

                // Only the newest row per user is returned, so the check below sees just the
                // requester's latest album row.
                var allAccessNotes = GetAccessItemsByLinkedItemIdAndLinkedItemType(albumId, (int)linkedItemType);
                if (allAccessNotes.Where(ai => ai.AccessUserId == requestAccessUserId && ai.AccessStatus == AccessStatus.Pending).Count() == 0)
                {
                    // addToLog is false, so AddToLogIfNeed is never reached. For Album it would
                    // otherwise fall into its last branch and write to the password log.
                    AddAccessItem(AccessStatus.Pending, accessUsers, linkedItemType, albumId, DateTime.UtcNow, string.Empty, currentUserId, updatedDate, null, null, false);
                }
            }
            catch (AccessItemException accessItemException)
            {
                _taskManager.Value.WriteError(accessItemException);
                throw;
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Builds the data an authorizer sees on the confirmation page. accessItemId is passed to
        /// the item lookups as the id of the note, password, certificate or album itself.
        /// requestAccessUserId and currentUserId are recorded; only requestAccessUserId feeds the
        /// model.
        /// </summary>
        public ConfirmModel GetInfoForConfirmation(int accessItemId, int requestAccessUserId, int currentUserId, LinkedItemType linkedItemType)
        {
            _taskManager.Value.StartTask("AccessItems", "GET_INFO_FOR_CONFIRMATION");
            _taskManager.Value.WriteParameter("ACCESS_ITEM_ID", accessItemId);
            _taskManager.Value.WriteParameter("REQUEST_ACCESS_USER_ID", requestAccessUserId);
            _taskManager.Value.WriteParameter("CURRENT_USER_ID", currentUserId);
            _taskManager.Value.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
            _taskManager.Value.WriteParameter("CURRENT_DATE_TIME_IN_UTC", DateTime.UtcNow);

            // Pre-set so that None and Photo, which have no builder, return an empty ConfirmModel
            // instead of null.
            var confirmModel = new ConfirmModel();

            try
            {
                switch (linkedItemType)
                {
                    case LinkedItemType.Note:
                        confirmModel = GetNoteConfirmModel(accessItemId, requestAccessUserId);
                        break;
                    case LinkedItemType.Password:
                        confirmModel = GetPasswordConfirmModel(accessItemId, requestAccessUserId);
                        break;
                    case LinkedItemType.Certificate:
                        confirmModel = GetCertificateConfirmModel(accessItemId, requestAccessUserId);
                        break;
                    case LinkedItemType.Album:
                        confirmModel = GetAlbumConfirmModel(accessItemId, requestAccessUserId);
                        break;
                    case LinkedItemType.None:
                    case LinkedItemType.Photo:
                        break;
                    default:
                        // Only values outside the listed members reach this branch. The exception
                        // is then passed through WriteError by the catch below.
                        throw new ArgumentOutOfRangeException(nameof(linkedItemType), linkedItemType, null);
                }
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
            return confirmModel;
        }

        /// <summary>
        /// Settles a pending request. The requester's latest row for the item must be Pending. The
        /// requester is emailed first, and only after the mail succeeds is the row opened for
        /// Approve or deleted for Decline. Each outcome is logged to the item's history when
        /// addToLog is true.
        /// </summary>
        public void ConfirmRequest(int accessItemId, int currentUserId, int requestAccessUserId, ConfirmAccessRequestItem confirmAccessRequestItem, LinkedItemType linkedItemType, string comment, string viewItemUrl, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours, bool addToLog = true)
        {
            _taskManager.Value.StartTask("AccessItems", "CONFIRM_REQUEST");
            _taskManager.Value.WriteParameter("ACCESS_ITEM_ID", accessItemId);
            _taskManager.Value.WriteParameter("REQUEST_ACCESS_USER_ID", requestAccessUserId);
            _taskManager.Value.WriteParameter("CURRENT_USER_ID", currentUserId);
            _taskManager.Value.WriteParameter("CINFIRM_ACCESS_REQUEST_ITEM", confirmAccessRequestItem);
            _taskManager.Value.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
            _taskManager.Value.WriteParameter("VIEW_ITEM_URL", viewItemUrl);
            _taskManager.Value.WriteParameter("CURRENT_DATE_TIME_IN_UTC", DateTime.UtcNow);
            _taskManager.Value.WriteParameter("SETTED_ACCESS_AVAILABLE", settedAccessAvailable);
            _taskManager.Value.WriteParameter("VIEW_AVAILABLE_HOURS", viewAvaialbleHours);
            try
            {
                // The requester and the deciding user (currentUserId) must both exist before
                // anything is sent or changed.
                var requestAccessUser = _userController.Value.GetUser(requestAccessUserId);
                if (requestAccessUser == null)
                {
                    throw new ObjectNotFoundException(string.Format("Request Access User with id {0} not found.", requestAccessUserId));
                }

                var approvedUser = _userController.Value.GetUser(currentUserId);
                if (approvedUser == null)
                {
                    throw new ObjectNotFoundException(string.Format("Approved User with id {0} not found.", requestAccessUserId));
                }

                // Uses the newest row per user. If the requester's newest row is already Open, no
                // Pending row is found and the AccessItemException below is raised, even if an
                // older Pending row exists.
                var accessItems = GetAccessItemsByLinkedItemIdAndLinkedItemType(accessItemId, (int)linkedItemType);
                var currentAccessItem = accessItems.FirstOrDefault(ai => ai.AccessUserId == requestAccessUserId && ai.AccessStatus == AccessStatus.Pending);
                if (currentAccessItem == null)
                {
                    throw new AccessItemException(string.Format("No access request with pending status for user id = {0}", requestAccessUserId));
                }

                // SendApprovedRequestEmailToRequestedUser returns true or throws, so a failed mail
                // leaves the row untouched and the request stays Pending. The mail goes out for
                // both Approve and Decline; only the boolean passed to the mail model differs.
                if (SendApprovedRequestEmailToRequestedUser(requestAccessUser, approvedUser, viewItemUrl, comment, confirmAccessRequestItem))
                {
                    if (confirmAccessRequestItem == ConfirmAccessRequestItem.Approve)
                    {
                        // Status becomes Open and the row keeps its id, type, item, user and
                        // CreatedDate. updatedDate, settedAccessAvailable and viewAvaialbleHours
                        // define the viewing window that CanViewItem checks later.
                        UpdateAccessItem(currentAccessItem.Id, currentAccessItem.LinkedItemType, currentAccessItem.LinkedItemId, currentAccessItem.CreatedDate, AccessStatus.Open, currentAccessItem.AccessUserId, comment, currentUserId, updatedDate, settedAccessAvailable, viewAvaialbleHours);
                        
                        AddToLogIfNeed(requestAccessUser.UserId, accessItemId,string.Format(REQUEST_ACCESS_APPROVED, requestAccessUser.UserName, approvedUser.UserName, currentAccessItem.ViewAvaialbleHours), addToLog, linkedItemType, updatedDate);
                    }

                    if (confirmAccessRequestItem == ConfirmAccessRequestItem.Decline)
                    {
                        // A declined request is removed rather than marked. The user has no row
                        // left and can file a new request. Any ConfirmAccessRequestItem value
                        // other than Approve or Decline sends the mail but changes nothing.
                        DeleteAccessItem(currentAccessItem.Id);
                        AddToLogIfNeed(requestAccessUser.UserId, accessItemId, string.Format(REQUEST_ACCESS_DECLINED, requestAccessUser.UserName, approvedUser.UserName, currentAccessItem.ViewAvaialbleHours), addToLog, linkedItemType, updatedDate);
                    }
                }
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Decides whether currentUserId may open an item, checking in this order: the user exists;
        /// the item exists (otherwise false); a non-peer admin is allowed; a non-private item is
        /// allowed; otherwise the user's newest access row must exist, be Open and still be inside
        /// its time window. tagType and tagTypeId are only written as task parameters. Each outcome
        /// can be written to the item's history with the reason code.
        /// </summary>
        public bool CanViewItem(int currentUserId, TagType tagType, int tagTypeId, int linkedItemId, int viewAvailableHours, LinkedItemType linkedItemType, bool addToLog)
        {
            _taskManager.Value.StartTask("AccessItems", "CAN_VIEW_ITEM");
            _taskManager.Value.WriteParameter("TAG_TYPE", tagType);
            _taskManager.Value.WriteParameter("CURRENT_USER_ID", currentUserId);
            _taskManager.Value.WriteParameter("TAG_TYPE_ID", tagTypeId);
            _taskManager.Value.WriteParameter("LINKED_ITEM_ID", linkedItemId);
            _taskManager.Value.WriteParameter("VIEW_AVAILABLE_HOURS", viewAvailableHours);
            _taskManager.Value.WriteParameter("CURRENT_DATE_TIME_IN_UTC", DateTime.UtcNow);
            try
            {
                var currentUser = _userController.Value.GetUser(currentUserId);
                if (currentUser == null)
                {
                    throw new ObjectNotFoundException(string.Format("Request Access User with id - {0} not found.", currentUserId));
                }

                // Stays false for types without a case below, such as None or Photo. Those items
                // skip the lookup and pass the public-item check.
                var privateMode = false;
                // Never set to true in this method, so the admin shortcut depends only on IsPeer.
                var setNonPublicForAllUsersAvailableToAdmin = false;

                switch (linkedItemType)
                {
                    case LinkedItemType.Note:
                        var note = _notesController.Value.GetNoteById(linkedItemId);
                        if (note == null)
                        {
                            // Only {0} appears in the format string, so the extra arguments are
                            // ignored and the entry reads "Note (ID = 12) not found" for id 12.
                            AddToLogIfNeed(currentUserId, linkedItemId, string.Format("Note (ID = {0}) not found", linkedItemId.ToString(), currentUser.UserName, false, "NOTE_NOTE_FOUND"), addToLog, linkedItemType);
                            return false;
                        }
                        if (currentUser.IsPeer && currentUser.Role == UserRole.Admin)
                        {
                            var noteUserSettings = _userController.Value.GetUserSettingsBehalfOfUser(note.UserId, "AuthorizerPolicy");
                        }
                        // Only IsPrivate is carried out of the switch; it decides whether the
                        // access-row checks below run.
                        privateMode = note.IsPrivate;
                        var createdById = note.CreatedBy;
                        break;
                    case LinkedItemType.Password:
                        var password = _passwordsController.Value.GetPasswordById(linkedItemId);
                        if (password == null)
                        {
                            AddToLogIfNeed(currentUserId, linkedItemId, string.Format("Password (ID = {0}) not found", linkedItemId.ToString(), currentUser.UserName, false, "PASSWORD_NOT_FOUND"), addToLog, linkedItemType);
                            return false;
                        }
                        privateMode = password.IsPrivate;
                        var createdByIdPass = password.CreatedBy;
                        break;
                    case LinkedItemType.Certificate:
                        var certificate = _certificatesController.Value.GetCertificateById(linkedItemId);
                        if (certificate == null)
                        {
                            AddToLogIfNeed(currentUserId, linkedItemId, string.Format("Certificate (ID = {0}) not found", linkedItemId.ToString(), currentUser.UserName, false, "CERTIFICATE_NOT_FOUND"), addToLog, linkedItemType);
                            return false;
                        }
                        privateMode = certificate.IsPrivate;
                        var createdByIdCert = certificate.CreatedBy;
                        break;
                    case LinkedItemType.Album:
                        var album = ObjectUtils.FillObjectFromDataReader<GalleryAlbumViewModel>(_documentationDataProvider.GetGalleryAlbumById(linkedItemId));
                        if (album == null)
                        {
                            AddToLogIfNeed(currentUserId, linkedItemId, string.Format("Album (ID = {0}) not found", linkedItemId.ToString()), addToLog, linkedItemType);
                            return false;
                        }
                        privateMode = album.IsPrivate;
                        break;
                }

                _taskManager.Value.WriteParameter("CURRENT_USER_ROLE", currentUser.Role);
                // Admins who are not peers see every item. Peer admins fall through and are
                // treated like any other user.
                if (currentUser.Role == UserRole.Admin)
                {
                    if (setNonPublicForAllUsersAvailableToAdmin || !currentUser.IsPeer)
                    {
                        AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, true, "Admin", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                        return true;
                    }
                }

                _taskManager.Value.WriteParameter("CHECK_NOTE_IS_PRIVATE", DateTime.UtcNow);
                // Public items are visible to any existing user without an access row.
                if (privateMode == false)
                {
                    AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, true, "Public item", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                    return true;
                }

                // Taken from the newest-row-per-user list, so only the user's latest row for this
                // item counts. An older Open row hidden behind a newer Pending one does not grant
                // access.
                var currentAccessItem = GetAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, (int)linkedItemType).FirstOrDefault(ai => ai.AccessUserId == currentUserId);
                if (currentAccessItem == null)
                {
                    _taskManager.Value.WriteParameter("NOT_FOUND_ACCESS_ITEM_FOR_CURRENT_USER", DateTime.UtcNow);
                    AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, false, "NOT_FOUND_ACCESS_ITEM_FOR_CURRENT_USER", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                    return false;
                }

                // Pending, or any status other than Open, denies access.
                if (currentAccessItem.AccessStatus != AccessStatus.Open)
                {
                    _taskManager.Value.WriteParameter("ACCESS_STATUS_IS_NOT_OPEN", DateTime.UtcNow);
                    AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, false, "ACCESS_STATUS_IS_NOT_OPEN", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                    return false;
                }

                // When the row carries both an explicit start and a length, the window is
                // SettedAccessAvailable plus ViewAvaialbleHours, measured against DateTime.UtcNow.
                // For example, a start at 10:00 UTC with 24 hours is denied at 11:00 UTC the next
                // day, because 25 > 24. Exactly 24 hours still passes, since the test is strictly
                // greater.
                if (currentAccessItem.SettedAccessAvailable.HasValue && currentAccessItem.ViewAvaialbleHours.HasValue)
                {
                    if ((DateTime.UtcNow - currentAccessItem.SettedAccessAvailable.Value).TotalHours > currentAccessItem.ViewAvaialbleHours.Value)
                    {
                        _taskManager.Value.WriteParameter("AVAILABLE_HOURS_IS_OVER_FOR_USER", DateTime.UtcNow);
                        AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, false, "AVAILABLE_HOURS_IS_OVER", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                        return false;
                    }
                }
                else if ((DateTime.UtcNow - currentAccessItem.UpdatedDate).TotalHours > viewAvailableHours)
                {
                    // When either explicit value is missing, the window runs from the row's
                    // UpdatedDate for the caller's viewAvailableHours. For example, UpdatedDate 48
                    // hours ago with viewAvailableHours 72 passes, but with 24 it is denied here.
                    _taskManager.Value.WriteParameter("AVAILABLE_HOURS_IS_OVER", DateTime.UtcNow);
                    AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, false, "AVAILABLE_HOURS_IS_OVER", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);
                    return false;
                }

                // Reached only for a private item with an Open, unexpired row for this user.
                _taskManager.Value.WriteParameter("ACCESS_ITEM_AVAILABLE_FOR_CURRENT_USER", DateTime.UtcNow);

                AddToLogIfNeed(currentUserId, linkedItemId, string.Format(TRY_VIEW_NOTE1, currentUser.UserName, true, "ACCESS_ITEM_AVAILABLE_FOR_CURRENT_USER", linkedItemType.ToString().ToLower()), addToLog, linkedItemType);

                return true;
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns the authorizer ids for an item owner without opening a task. The owner's
        /// DocumentationAuthorizerPeer is used when non-empty; otherwise the user id 1 setting is
        /// used, or "" when that is null.
        /// </summary>
        public List<int> GetAuthorizers(int itemUserId)
        {
            var usrSettings = _userController.Value.GetUserSettings(1, itemUserId, "AuthorizerPolicy");
            var authSettings = _userController.Value.GetUserSettings(1, 1, "AuthorizerPolicy");

            // ?? binds tighter than ?:, so "" replaces only a null fallback. Both empty sources
            // give an empty list, never a null string. A non-numeric piece throws FormatException
            // without passing through WriteError.
            var authorizePeer = !string.IsNullOrEmpty(usrSettings?["DocumentationAuthorizerPeer"])
                ? usrSettings?["DocumentationAuthorizerPeer"]
                : authSettings?["DocumentationAuthorizerPeer"] ?? "";

            return authorizePeer.Split(',').Where(o => !string.IsNullOrEmpty(o)).Select(i => Convert.ToInt32(i)).ToList();
        }

        /// <summary>
        /// Writes one history entry when addToLog is true. Note goes to the note log, Certificate
        /// to the certificate log, and every other type, including Password, Album, None and Photo,
        /// to the password log. A missing date is replaced by local DateTime.Now, while most other
        /// timestamps in this class use UTC.
        /// </summary>
        private void AddToLogIfNeed(int currentUserId, int linkedItemId, string comment, bool addToLog, LinkedItemType itemType, DateTime? date = null)
        {
            if (addToLog)
            {
                if (itemType == LinkedItemType.Note)
                {
                    _notesLogController.Value.AddNoteLog(currentUserId, linkedItemId, date ?? DateTime.Now, comment);
                }
                else if (itemType == LinkedItemType.Certificate)
                {
                    _certificatesLogController.Value.AddCertificateLog(currentUserId, linkedItemId, date ?? DateTime.Now, comment);
                }
                else
                {
                    _passwordsLogController.Value.AddPasswordLog(currentUserId, linkedItemId, date ?? DateTime.Now, comment);
                }
            }
        }

        /// <summary>
        /// The note, the requester and the note owner must all exist, or ObjectNotFoundException is
        /// thrown. The model then carries the note's text as the value and its tags.
        /// </summary>
        private ConfirmModel GetNoteConfirmModel(int accessItemId, int requestAccessUserId)
        {
            _taskManager.Value.WriteParameter("Start:GET_NOTE_CONFIRM_MODEL", DateTime.UtcNow);
            var confirmModel = new ConfirmModel();

            var note = _notesController.Value.GetNoteById(accessItemId);
            if (note == null)
            {
                throw new ObjectNotFoundException(string.Format("Note with id - {0} not found.", accessItemId));
            }

            var requestAccessUser = _userController.Value.GetUser(requestAccessUserId);
            if (requestAccessUser == null)
            {
                throw new ObjectNotFoundException(string.Format("Request Access User with id - {0} not found.", requestAccessUserId));
            }

            // The owner is resolved with GetUserInternally, and note.UserId is treated as the
            // owner, as in RequestAccess.
            var noteOwner = _userController.Value.GetUserInternally(note.UserId);
            if (noteOwner == null)
            {
                throw new ObjectNotFoundException(string.Format("Note Owner User with id - {0} not found.", requestAccessUserId));
            }

            confirmModel.ItemId = note.Id;
            confirmModel.RequestAccesUserId = requestAccessUser.Id;
            confirmModel.AccessRequestUser = requestAccessUser.UserName;
            confirmModel.TypeOfViewItem = LinkedItemType.Note.ToString();
            confirmModel.Comment = string.Empty;
            confirmModel.ItemOwner = noteOwner.UserName;
            confirmModel.ItemValue = note.NoteText;
            // Each tag is converted by GetConfirmModelTag. A Personal tag becomes an empty
            // ConfirmModelTag, and an unknown tag type throws and aborts the whole model.
            confirmModel.Tags = note.TagItemModels.Select(GetConfirmModelTag).ToList();

            _taskManager.Value.WriteParameter("Finished:GET_NOTE_CONFIRM_MODEL", DateTime.UtcNow);
            return confirmModel;
        }

        /// <summary>
        /// Same shape as the note builder. The shown value is the password's Description.
        /// </summary>
        private ConfirmModel GetPasswordConfirmModel(int accessItemId, int requestAccessUserId)
        {
            _taskManager.Value.WriteParameter("Start:GET_PASSWORD_CONFIRM_MODEL", DateTime.UtcNow);
            var confirmModel = new ConfirmModel();

            var password = _passwordsController.Value.GetPasswordById(accessItemId);
            if (password == null)
            {
                throw new ObjectNotFoundException(string.Format("Password with id - {0} not found.", accessItemId));
            }

            var requestAccessUser = _userController.Value.GetUser(requestAccessUserId);
            if (requestAccessUser == null)
            {
                throw new ObjectNotFoundException(string.Format("Request Access User with id - {0} not found.", requestAccessUserId));
            }

            var passwordOwner = _userController.Value.GetUserInternally(password.UserId);
            if (passwordOwner == null)
            {
                throw new ObjectNotFoundException(string.Format("Password Owner User with id - {0} not found.", requestAccessUserId));
            }

            confirmModel.ItemId = password.Id;
            confirmModel.RequestAccesUserId = requestAccessUser.Id;
            confirmModel.AccessRequestUser = requestAccessUser.UserName;
            confirmModel.TypeOfViewItem = LinkedItemType.Password.ToString();
            confirmModel.Comment = string.Empty;
            confirmModel.ItemOwner = passwordOwner.UserName;
            // The description is placed in ItemValue.
            confirmModel.ItemValue = password.Description;
            confirmModel.Tags = password.TagItemModels.Select(GetConfirmModelTag).ToList();

            _taskManager.Value.WriteParameter("Finished:GET_PASSWORD_CONFIRM_MODEL", DateTime.UtcNow);
            return confirmModel;
        }

        /// <summary>
        /// Same shape as the note builder. The shown value is the certificate's Description.
        /// </summary>
        private ConfirmModel GetCertificateConfirmModel(int accessItemId, int requestAccessUserId)
        {
            _taskManager.Value.WriteParameter("Start:GET_CERTIFICATE_CONFIRM_MODEL", DateTime.UtcNow);
            var confirmModel = new ConfirmModel();

            var certificate = _certificatesController.Value.GetCertificateById(accessItemId);
            if (certificate == null)
            {
                throw new ObjectNotFoundException(string.Format("Certificate with id - {0} not found.", accessItemId));
            }

            var requestAccessUser = _userController.Value.GetUser(requestAccessUserId);
            if (requestAccessUser == null)
            {
                throw new ObjectNotFoundException(string.Format("Request Access User with id - {0} not found.", requestAccessUserId));
            }

            var certificateOwner = _userController.Value.GetUserInternally(certificate.UserId);
            if (certificateOwner == null)
            {
                throw new ObjectNotFoundException(string.Format("Certificate Owner User with id - {0} not found.", requestAccessUserId));
            }

            confirmModel.ItemId = certificate.Id;
            confirmModel.RequestAccesUserId = requestAccessUser.Id;
            confirmModel.AccessRequestUser = requestAccessUser.UserName;
            confirmModel.TypeOfViewItem = LinkedItemType.Certificate.ToString();
            confirmModel.Comment = string.Empty;
            confirmModel.ItemOwner = certificateOwner.UserName;
            confirmModel.ItemValue = certificate.Description;
            confirmModel.Tags = certificate.TagItemModels.Select(GetConfirmModelTag).ToList();

            _taskManager.Value.WriteParameter("Finished:GET_CERTIFICATE_CONFIRM_MODEL", DateTime.UtcNow);
            return confirmModel;
        }

        /// <summary>
        /// Builds the album model from the gallery data. TypeOfViewItem is set to "Photo", the
        /// value is the album name, and the tag list is always empty.
        /// </summary>
        private ConfirmModel GetAlbumConfirmModel(int accessItemId, int requestAccessUserId)
        {
            _taskManager.Value.WriteParameter("Start:GET_ALBUM_CONFIRM_MODEL", DateTime.UtcNow);
            var confirmModel = new ConfirmModel();

            // The album is read through the documentation data provider, as in AlbumRequestAccess.
            var album = ObjectUtils.FillObjectFromDataReader<GalleryAlbumViewModel>(_documentationDataProvider.GetGalleryAlbumById(accessItemId));
            if (album == null)
            {
                throw new ObjectNotFoundException(string.Format("Album with id {0} not found.", accessItemId));
            }

            var requestAccessUser = _userController.Value.GetUser(requestAccessUserId);
            if (requestAccessUser == null)
            {
                throw new ObjectNotFoundException(string.Format("Request Access User with id - {0} not found.", requestAccessUserId));
            }

            var albumOwner = _userController.Value.GetUserInternally(album.UserId);
            if (albumOwner == null)
            {
                throw new ObjectNotFoundException(string.Format("Note Owner User with id - {0} not found.", requestAccessUserId));
            }

            // album.Id is cast to int to fit the model's ItemId.
            confirmModel.ItemId = (int)album.Id;
            confirmModel.RequestAccesUserId = requestAccessUser.Id;
            confirmModel.AccessRequestUser = requestAccessUser.UserName;
            confirmModel.TypeOfViewItem = "Photo";
            confirmModel.Comment = string.Empty;
            confirmModel.ItemOwner = albumOwner.UserName;
            confirmModel.ItemValue = album.Name;
            confirmModel.Tags = new List<ConfirmModelTag>();
            _taskManager.Value.WriteParameter("Finished:GET_NOTE_CONFIRM_MODEL", DateTime.UtcNow);
            return confirmModel;
        }

        /// <summary>
        /// Maps one tag to a label and value. Super, Organization and Section carry the tag's
        /// TagTypeName; None carries an empty string. Personal returns the default-constructed
        /// ConfirmModelTag with nothing set, and any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private ConfirmModelTag GetConfirmModelTag(TaggedItem itemModel)
        {
            _taskManager.Value.WriteParameter("Start:GET_CONFIRM_MODEL_TAG", DateTime.UtcNow);
            var confirmModelTag = new ConfirmModelTag();

            switch (itemModel.TagType)
            {
                case TagType.None:
                    confirmModelTag = new ConfirmModelTag() { Label = TagType.None, Value = string.Empty };
                    break;
                case TagType.Super:
                    confirmModelTag = new ConfirmModelTag() { Label = TagType.Super, Value = itemModel.TagTypeName };
                    break;
                case TagType.Organization:
                    confirmModelTag = new ConfirmModelTag() { Label = TagType.Organization, Value = itemModel.TagTypeName };
                    break;
                case TagType.Section:
                    confirmModelTag = new ConfirmModelTag() { Label = TagType.Section, Value = itemModel.TagTypeName };
                    break;
                case TagType.Personal:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(itemModel.TagType), itemModel.TagType, null);
            }

            _taskManager.Value.WriteParameter("Finished:GET_CONFIRM_MODEL_TAG", DateTime.UtcNow);
            return confirmModelTag;
        }

        /// <summary>
        /// Sends the "RequestForItemViewLetter" mail to one authorizer inside its own task. It
        /// returns true when SendMessage reports 0 and throws otherwise, so the false result its
        /// callers check for does not come from this path.
        /// </summary>
        private bool SendRequestEmailToAuthorizePeer(int id, UserInfoInternal requestAccessUser, UserInfoInternal ownerUser, UserInfoInternal authorezerUser, string confirmPageUrl, LinkedItemType linkedItemType)
        {
            _taskManager.Value.StartTask("AccessItems", "SEND_REQUEST_EMAIL_TO_AUTHORIZER_PEER");
            try
            {
                // The template is read with the fixed first argument 1. It supplies the from and
                // CC addresses, the subject and body templates and the priority.
                var mailTemplateItem = _userController.Value.GetMailTemplate(1, "RequestForItemViewLetter");

                var fromAddress = mailTemplateItem.From;
                var ccAddress = mailTemplateItem.CC;
                var subjectTemplate = mailTemplateItem.Subject;
	            // The authorizer's HtmlMail flag picks the HTML or text body and is passed to
	            // SendMessage, so the body format and the mail format always agree.
	            var isHtml = authorezerUser.HtmlMail;
                var bodyTemplate = isHtml ? mailTemplateItem.HtmlBody : mailTemplateItem.TextBody;
                var sendPriority = mailTemplateItem.Priority;

                // The tags are fetched again from the item of the matching type. Any type other
                // than Password or Certificate is read as a note, matching the default in
                // RequestAccess.
                var tags = linkedItemType == LinkedItemType.Password
                    ? _passwordsController.Value.GetPasswordById(id).TagItemModels
                    : linkedItemType == LinkedItemType.Certificate
                        ? _certificatesController.Value.GetCertificateById(id).TagItemModels
                        : _notesController.Value.GetNoteById(id).TagItemModels;
                var statementModel = Code.MailTemplate.Extensions.RequestForItemViewLetterExtension.GetModel(authorezerUser, ownerUser, requestAccessUser, tags, confirmPageUrl, linkedItemType, _userController);
				// The model is turned into a hashtable of values, and the package controller fills
				// the subject and body templates from it.
				var templateHashtable = statementModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                var subject = _packageController.Value.EvaluateTemplate(subjectTemplate, templateHashtable);
                var body = _packageController.Value.EvaluateTemplate(bodyTemplate, templateHashtable);

                // The recipient address is the Email of the model's User, not a field of the
                // template.
                int result = _mailHelper.Value.SendMessage(
                    fromAddress, statementModel.User.Email, ccAddress, subject, body,
                    _userController.Value.GetUserGlobalMailCSSSettings(1), sendPriority, isHtml);

                // Only 0 counts as success. Any other code becomes an exception with the code in
                // its message, recorded by WriteError in the catch below.
                if (result != 0)
                {
                    throw new Exception(string.Format("Send message finished with error, error code - {0}", result));
                }

                return true;
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Same flow as SendRequestEmailToAuthorizePeer, but the mail model is built from the album
        /// instead of item tags. Callers in AlbumRequestAccess catch its exceptions per authorizer.
        /// </summary>
        private bool SendAlbumRequestEmailToAuthorizePeer(GalleryAlbumViewModel album, UserInfoInternal requestAccessUser, UserInfoInternal ownerUser, UserInfoInternal authorezerUser, string confirmPageUrl, LinkedItemType linkedItemType)
        {
            _taskManager.Value.StartTask("AccessItems", "SEND_REQUEST_EMAIL_TO_AUTHORIZER_PEER");
            try
            {
                var mailTemplateItem = _userController.Value.GetMailTemplate(1, "RequestForItemViewLetter");

                var fromAddress = mailTemplateItem.From;
                var ccAddress = mailTemplateItem.CC;
                var subjectTemplate = mailTemplateItem.Subject;
	            var isHtml = authorezerUser.HtmlMail;
                var bodyTemplate = isHtml ? mailTemplateItem.HtmlBody : mailTemplateItem.TextBody;
                var sendPriority = mailTemplateItem.Priority;

                // GetAlbumModel receives the loaded album directly, so no item lookup by type
                // happens here.
                var statementModel = Code.MailTemplate.Extensions.RequestForItemViewLetterExtension.GetAlbumModel(authorezerUser, ownerUser, requestAccessUser, album, confirmPageUrl, linkedItemType, _userController);
				var templateHashtable = statementModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                var subject = _packageController.Value.EvaluateTemplate(subjectTemplate, templateHashtable);
                var body = _packageController.Value.EvaluateTemplate(bodyTemplate, templateHashtable);

                int result = _mailHelper.Value.SendMessage(
                    fromAddress, statementModel.User.Email, ccAddress, subject, body,
                    _userController.Value.GetUserGlobalMailCSSSettings(1), sendPriority, isHtml);

                // A non-zero result is turned into an exception, as in the item version.
                if (result != 0)
                {
                    throw new Exception(string.Format("Send message finished with error, error code - {0}", result));
                }

                return true;
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Sends the "ApprovedRequestForItemViewLetter" mail to the requester for both outcomes.
        /// The approve flag passed to the model is true only for Approve, and the result is true or
        /// an exception, like the other senders.
        /// </summary>
        private bool SendApprovedRequestEmailToRequestedUser(UserInfoInternal requestAccessUser, UserInfoInternal approvedUser, string viewItemUrl, string comment, ConfirmAccessRequestItem confirmAccessRequestItem)
        {
            _taskManager.Value.StartTask("AccessItems", "SEND_APPROVED_REQUEST_EMAIL_TO_REQUESTED_USER");
            try
            {
                var mailTemplateItem = _userController.Value.GetMailTemplate(1, "ApprovedRequestForItemViewLetter");

                var fromAddress = mailTemplateItem.From;
                var ccAddress = mailTemplateItem.CC;
                var subjectTemplate = mailTemplateItem.Subject;
	            // The requester's HtmlMail flag chooses the body and the mail format.
	            var isHtml = requestAccessUser.HtmlMail;
                var bodyTemplate = isHtml ? mailTemplateItem.HtmlBody : mailTemplateItem.TextBody;
                var sendPriority = mailTemplateItem.Priority;

                // viewItemUrl and the decider's comment go into the model. The boolean tells the
                // template whether the request was approved or declined.
                var statementModel = Code.MailTemplate.Extensions.ApprovedRequestForItemViewLetterExtension.GetModel(requestAccessUser, approvedUser, viewItemUrl, comment, confirmAccessRequestItem == ConfirmAccessRequestItem.Approve, _userController);
				var templateHashtable = statementModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                var subject = _packageController.Value.EvaluateTemplate(subjectTemplate, templateHashtable);
                var body = _packageController.Value.EvaluateTemplate(bodyTemplate, templateHashtable);

                int result = _mailHelper.Value.SendMessage(
                    fromAddress, statementModel.User.Email, ccAddress, subject, body,
                    _userController.Value.GetUserGlobalMailCSSSettings(1), sendPriority, isHtml);

                // Any non-zero code throws, and ConfirmRequest then leaves the access row
                // unchanged.
                if (result != 0)
                {
                    throw new Exception(string.Format("Send message finished with error, error code - {0}", result));
                }
                return true;
            }
            catch (Exception exception)
            {
                throw _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }
    }
}
