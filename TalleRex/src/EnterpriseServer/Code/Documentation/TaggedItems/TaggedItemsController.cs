/*
 * Reads, adds and deletes links between tags and linked items through the data provider, and
 * builds lists of selectable tags (users, peers, locations, devices, notes) from the user,
 * organization, windows agent and notes controllers. Each public method other than the constructor
 * follows one pattern: it starts a task on the task manager under the "TaggedItems" module, writes
 * its arguments as task parameters, does its work in a try block, passes any exception to
 * WriteError and throws whatever that returns, and completes the task in finally. The private tag
 * builders write "Start:" and "Finish:" timestamp parameters into whatever task is open when they
 * run, which here is the task opened by GetTagsDataByLinkedTypeAndTagType. Every dependency is
 * held as a Lazy and read through .Value, so constructing the controller does not itself create
 * any of them.
 */
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Documentation.TaggedItems
{
    public class TaggedItemsController : ITaggedItemsController
    {
        /// <summary>
        /// Module name passed to every StartTask call in this class, paired with one of the task
        /// names below.
        /// </summary>
        private const string TaggedItems_Module_Name = "TaggedItems";

        /// <summary>
        /// Task names for StartTask. AddTaggedItem and AddTaggedItemIfNotExists both use
        /// ADD_TAGGED_ITEM, so their task records carry the same name and can only be told apart by
        /// the parameter types written.
        /// </summary>
        private const string GET_TAGGED_ITEM_Task = "GET_TAGGED_ITEM";
        private const string GET_TAGGED_ITEM_MODEL_Task = "GET_TAGGED_ITEM_MODEL";
        private const string DELETE_TAGGED_ITEM_BY_LINKED_ITEM_ID_Task = "DELETE_TAGGED_ITEM_BY_LINKED_ITEM_ID";
        private const string ADD_TAGGED_ITEM_Task = "ADD_TAGGED_ITEM";
        private const string DELETE_TAGGED_ITEM_Task = "DELETE_TAGGED_ITEM";
        private const string GET_TAGS_DATA_BY_LINKED_ITEM_TYPE_AND_TAG_TYPE_Task = "GET_TAGS_DATA_BY_LINKED_ITEM_TYPE_AND_TAG_TYPE";
        private const string GET_TAGGED_ITEMS_BY_LINKED_ITEM_ID_AND_LINKED_ITEM_TYPE_Task = "GET_TAGGED_ITEMS_BY_LINKED_ITEM_ID_AND_LINKED_ITEM_TYPE";
        private const string GET_GALLERY_TAGGED_IMAGES_Task = "GET_GALLERY_TAGGED_IMAGES";

        /// <summary>
        /// Keys for WriteParameter. The same key is shared by several methods, so a key such as
        /// LINKED_ITEM_ID appears in the records of many different tasks.
        /// </summary>
        private const string LINKED_ITEM_ID_Param = "LINKED_ITEM_ID";
        private const string LINKED_ITEM_TYPE_Param = "LINKED_ITEM_TYPE";
        private const string TAG_TYPE_Param = "TAG_TYPE";
        private const string TAG_TYPE_ID_Param = "TAG_TYPE_ID";
        private const string TAG_TYPE_NAME_Param = "TAG_TYPE_NAME";
        private const string USER_ID_Param = "USER_ID";
        private const string IS_SERVER_ADMIN_Param = "IS_SERVER_ADMIN";
        private const string LOAD_FOR_ORGANIZATION_Param = "LOAD_FOR_ORGANIZATION";
        private const string ITEM_ID_Param = "ITEM_ID";
        private const string GALLERY_ID_Param = "GALLERY_ID";

        /// <summary>
        /// Every use goes through .Value, so each controller is only obtained when a code path
        /// needs it. For example, the windows agent controller is only reached when device tags are
        /// built.
        /// </summary>
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IWindowsAgentController> _windowsAgentController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<Notes.INotesController> _notesController;
        private readonly Lazy<IDataProvider> _dataProvider;

        /// <summary>
        /// Stores the Lazy wrappers without checking them. A null wrapper is only noticed when a
        /// method first reads its .Value, as a NullReferenceException inside that method's try
        /// block.
        /// </summary>
        public TaggedItemsController(
            Lazy<IUserController> userController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IWindowsAgentController> windowsAgentController,
            Lazy<ITaskManager> taskManager,
            Lazy<Notes.INotesController> notesController,
            Lazy<IDataProvider> dataProvider)
        {
            _userController = userController;
            _organizationController = organizationController;
            _windowsAgentController = windowsAgentController;
            _taskManager = taskManager;
            _notesController = notesController;
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// Maps the data reader for the three keys onto a TaggedItem with FillObjectFromDataReader.
        /// GetTaggedItemModel treats a null result as "not found".
        /// </summary>
        public TaggedItem GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId(int linkedItemId, int tagType, int tagTypeId)
        {
            _taskManager.Value.StartTask(TaggedItems_Module_Name, GET_TAGGED_ITEM_Task);
            _taskManager.Value.WriteParameter(LINKED_ITEM_ID_Param, linkedItemId);
            _taskManager.Value.WriteParameter(TAG_TYPE_Param, tagType);
            _taskManager.Value.WriteParameter(TAG_TYPE_ID_Param, tagTypeId);

            try
            {
                return ObjectUtils.FillObjectFromDataReader<TaggedItem>(
                    _dataProvider.Value.GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId(linkedItemId, tagType, tagTypeId)
                );
            }
            catch (Exception ex)
            {
                // WriteError receives the original exception, and its return value is what gets
                // thrown. Callers therefore see that returned object, which need not be ex itself.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Runs after both the return and the rethrow, so the task opened by StartTask is
                // completed on every path.
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Combines a stored tagged item with a value taken from the item it links to. Only Note
        /// links contribute a value.
        /// </summary>
        public TaggedItemModel GetTaggedItemModel(int linkedItemId, int tagType, int tagTypeId)
        {
            _taskManager.Value.StartTask(TaggedItems_Module_Name, GET_TAGGED_ITEM_MODEL_Task);
            _taskManager.Value.WriteParameter(LINKED_ITEM_ID_Param, linkedItemId);
            _taskManager.Value.WriteParameter(TAG_TYPE_Param, tagType);
            _taskManager.Value.WriteParameter(TAG_TYPE_ID_Param, tagTypeId);

            try
            {
                // The public lookup opens and completes its own GET_TAGGED_ITEM task while this
                // GET_TAGGED_ITEM_MODEL task is still open. A missing item becomes
                // ObjectNotFoundException, which the catch below passes through WriteError like
                // any other failure.
                var taggedItem = GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId(linkedItemId, tagType, tagTypeId) ??
                                 throw new ObjectNotFoundException("TaggedItem not found");

                // The linked item type comes from the stored record, while the id is the caller's
                // argument. A Note loads the note text. Attachment or PeakValueItem give an empty
                // model. Email or any other value throws InvalidEnumArgumentException.
                var taggedItemModel = FillTaggedItemModelValue(taggedItem.LinkedItemType, linkedItemId);

                // Assigns a new TaggedItem with the seven fields copied from the record, rather
                // than the instance returned by the lookup. Any field not listed here is left at
                // its default.
                taggedItemModel.TaggedItem = new TaggedItem
                {
                    TagType = taggedItem.TagType,
                    Id = taggedItem.Id,
                    UserId = taggedItem.UserId,
                    CreatedDate = taggedItem.CreatedDate,
                    TagTypeId = taggedItem.TagTypeId,
                    LinkedItemType = taggedItem.LinkedItemType,
                    LinkedItemId = taggedItem.LinkedItemId
                };
                return taggedItemModel;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Removes tagged items by linked item id and type. The type arrives as a plain int and is
        /// handed to the provider unchanged, unlike DeleteTaggedItems, which takes the enum.
        /// </summary>
        public void DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType)
        {
            _taskManager.Value.StartTask(TaggedItems_Module_Name, DELETE_TAGGED_ITEM_BY_LINKED_ITEM_ID_Task);
            _taskManager.Value.WriteParameter(LINKED_ITEM_ID_Param, linkedItemId);
            _taskManager.Value.WriteParameter(LINKED_ITEM_TYPE_Param, linkedItemType);

            try
            {
                _dataProvider.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemType);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Inserts through the data provider with no existence check in this method; compare
        /// AddTaggedItemIfNotExists. linkedItemType and createdDate reach the provider but are not
        /// written as task parameters.
        /// </summary>
        public void AddTaggedItem(int userId, int tagType, int tagTypeId, int linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName)
        {
            _taskManager.Value.StartTask(TaggedItems_Module_Name, ADD_TAGGED_ITEM_Task);
            _taskManager.Value.WriteParameter(USER_ID_Param, userId);
            _taskManager.Value.WriteParameter(LINKED_ITEM_ID_Param, linkedItemId);
            _taskManager.Value.WriteParameter(TAG_TYPE_ID_Param, tagTypeId);
            _taskManager.Value.WriteParameter(TAG_TYPE_Param, tagType);
            _taskManager.Value.WriteParameter(TAG_TYPE_NAME_Param, tagTypeName);

            try
            {
                _dataProvider.Value.AddTaggedItem(userId, tagType, tagTypeId, linkedItemType, linkedItemId, createdDate, tagTypeName);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Logs the same parameters under the same task name as AddTaggedItem, but takes the tag
        /// type and linked item type as enums. Whether an existing row is skipped is decided inside
        /// the provider call.
        /// </summary>
        public void AddTaggedItemIfNotExists(int userId, CoreEnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId,
                                             LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName)
        {
            _taskManager.Value.StartTask(TaggedItems_Module_Name, ADD_TAGGED_ITEM_Task);
            _taskManager.Value.WriteParameter(USER_ID_Param, userId);
            _taskManager.Value.WriteParameter(LINKED_ITEM_ID_Param, linkedItemId);
            _taskManager.Value.WriteParameter(TAG_TYPE_ID_Param, tagTypeId);
            // The TagType enum value itself is written here, whereas AddTaggedItem writes an int
            // for the same key.
            _taskManager.Value.WriteParameter(TAG_TYPE_Param, tagType);
            _taskManager.Value.WriteParameter(TAG_TYPE_NAME_Param, tagTypeName);

            try
            {
                _dataProvider.Value.AddTaggedItemIfNotExists(userId, tagType, tagTypeId,
                                                             linkedItemType, linkedItemId, createdDate, tagTypeName);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Deletes links matching the tag type, tag type id, linked item type and linked item id.
        /// The linked item type is passed to the provider but not written as a parameter.
        /// </summary>
        public void DeleteTaggedItems(CoreEnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId,
                                      LinkedItemType linkedItemType, int linkedItemId)
        {
            _taskManager.Value.StartTask(TaggedItems_Module_Name, DELETE_TAGGED_ITEM_Task);
            _taskManager.Value.WriteParameter(LINKED_ITEM_ID_Param, linkedItemId);
            _taskManager.Value.WriteParameter(TAG_TYPE_ID_Param, tagTypeId);
            _taskManager.Value.WriteParameter(TAG_TYPE_Param, tagType);

            try
            {
                _dataProvider.Value.DeleteTaggedItems(tagType, tagTypeId, linkedItemType, linkedItemId);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns the tags that can be offered for a linked item type and tag type. Only Note
        /// produces data. Email, Attachment, PeakValueItem and any other value return an empty
        /// array without calling any other controller.
        /// </summary>
        public CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel[] GetTagsDataByLinkedTypeAndTagType(LinkedItemType linkedItemType,
                                                                                                             CoreEnterpriseServer.Base.Documentation.Tags.TagType tagType,
                                                                                                             bool isServerAdmin,
                                                                                                             int userId, bool loadForOrganization,
                                                                                                             int itemId)
        {
            _taskManager.Value.StartTask(TaggedItems_Module_Name, GET_TAGS_DATA_BY_LINKED_ITEM_TYPE_AND_TAG_TYPE_Task);
            _taskManager.Value.WriteParameter(LINKED_ITEM_TYPE_Param, linkedItemType);
            _taskManager.Value.WriteParameter(TAG_TYPE_Param, tagType);
            _taskManager.Value.WriteParameter(IS_SERVER_ADMIN_Param, isServerAdmin);
            _taskManager.Value.WriteParameter(USER_ID_Param, userId);
            _taskManager.Value.WriteParameter(LOAD_FOR_ORGANIZATION_Param, loadForOrganization);
            _taskManager.Value.WriteParameter(ITEM_ID_Param, itemId);

            try
            {

                // Example: linkedItemType Note with tagType Devices goes to GetNotesTagsData and
                // then to GetDevicesTags. linkedItemType Email returns an empty array whatever
                // tagType is.
                switch (linkedItemType)
                {
                    case LinkedItemType.Email:
                        return new CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel[0];
                    case LinkedItemType.Note:
                        // An unsupported tagType throws inside GetNotesTagsData and lands in the
                        // catch below, so it is reported through WriteError and the task is still
                        // completed.
                        return GetNotesTagsData(tagType, isServerAdmin, userId, loadForOrganization, itemId);
                    case LinkedItemType.Attachment:
                        return new CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel[0];
                    case LinkedItemType.PeakValueItem:
                        return new CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel[0];
                    default:
                        return new CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel[0];
                }

            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// The enum is cast to its int value for the provider, while the task parameter records the
        /// enum itself. CreateListFromDataReader turns every row of the reader into a TaggedItem.
        /// </summary>
        public List<TaggedItem> GetTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType)
        {
            _taskManager.Value.StartTask(TaggedItems_Module_Name, GET_TAGGED_ITEMS_BY_LINKED_ITEM_ID_AND_LINKED_ITEM_TYPE_Task);
            _taskManager.Value.WriteParameter(LINKED_ITEM_ID_Param, linkedItemId);
            _taskManager.Value.WriteParameter(LINKED_ITEM_TYPE_Param, linkedItemType);
            try
            {
                return ObjectUtils.CreateListFromDataReader<TaggedItem>(
                    _dataProvider.Value.GetTaggedItemsByLinkedItemIdAndLinkedItemType(linkedItemId, (int)linkedItemType)
                );
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Lists gallery image tags for a user and gallery. The task parameter records the full
        /// long galleryId.
        /// </summary>
        public List<CoreEnterpriseServer.Base.Documentation.Gallery.Entities.GalleryImageTag> GetGalleryTaggedItems(int userId, long galleryId)
        {
            _taskManager.Value.StartTask(TaggedItems_Module_Name, GET_GALLERY_TAGGED_IMAGES_Task);
            _taskManager.Value.WriteParameter(USER_ID_Param, userId);
            _taskManager.Value.WriteParameter(GALLERY_ID_Param, galleryId);
            try
            {
                // The provider takes an int, so galleryId is narrowed with an explicit cast. In
                // the default unchecked context, a value above int.MaxValue wraps to a different
                // number instead of failing.
                return ObjectUtils.CreateListFromDataReader<CoreEnterpriseServer.Base.Documentation.Gallery.Entities.GalleryImageTag>(
                    _dataProvider.Value.GetGalleryTaggedItems(userId, (int)galleryId)
                );
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Dispatches on tagType to the builder for that kind of tag. The call is bracketed by
        /// Start/Finish timestamps written into the caller's open task. Each case replaces result
        /// entirely. The initial empty list is never returned as is, because the default case
        /// throws.
        /// </summary>
        private CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel[] GetNotesTagsData(
            CoreEnterpriseServer.Base.Documentation.Tags.TagType tagType,
            bool isServerAdmin, int userId, bool loadForOrganization, int itemId)
        {
            // If a builder or the default case throws, the Finish parameter is never written. A
            // task record with this Start but no Finish therefore ended in an exception between
            // the two.
            _taskManager.Value.WriteParameter("Start:GET_NOTES_TAGS_DATA", DateTime.UtcNow);

            var result = new List<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel>();

            switch (tagType)
            {
                case CoreEnterpriseServer.Base.Documentation.Tags.TagType.Users:
                    result = GetUsersTags(isServerAdmin, userId, loadForOrganization, itemId).ToList();
                    break;
                case CoreEnterpriseServer.Base.Documentation.Tags.TagType.Locations:
                    result = GetLocationsTags(isServerAdmin, userId, loadForOrganization, itemId).ToList();
                    break;
                case CoreEnterpriseServer.Base.Documentation.Tags.TagType.Devices:
                    result = GetDevicesTags(isServerAdmin, userId, loadForOrganization, itemId).ToList();
                    break;
                case CoreEnterpriseServer.Base.Documentation.Tags.TagType.Notes:
                    result = GetNotesTags(isServerAdmin, userId, loadForOrganization, itemId).ToList();
                    break;
                // User and Peer share one builder, which uses only userId. The items it returns
                // always carry TagType.Peer, even for a User request.
                case CoreEnterpriseServer.Base.Documentation.Tags.TagType.User:
                case CoreEnterpriseServer.Base.Documentation.Tags.TagType.Peer:
                    result = GetUsersPeersTags(userId).ToList();
                    break;

                default:
                    // This exception reaches the catch in GetTagsDataByLinkedTypeAndTagType and is
                    // passed through WriteError there.
                    throw new Exception("Inavailable TagType");
            }

            _taskManager.Value.WriteParameter("Finish:GET_NOTES_TAGS_DATA", DateTime.UtcNow);
            return result.ToArray();
        }

        /// <summary>
        /// Turns the notes returned for userId into tags with the note text as Text, ItemId 0 and
        /// no owner name. isServerAdmin, loadForOrganization and itemId are accepted but not used.
        /// </summary>
        private IEnumerable<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel> GetNotesTags(bool isServerAdmin, int userId,
            bool loadForOrganization, int itemId)
        {
            _taskManager.Value.WriteParameter("Start:GET_LOCATIONS_TAGS", DateTime.UtcNow);

            var result = new List<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel>();

            // The result and its Items are dereferenced directly, so a null from GetNotesPaged
            // would throw here and surface through the public method's WriteError.
            var notes = _notesController.Value.GetNotesPaged(userId, null, null, "Note", 0, int.MaxValue, -1, -1);

            result.AddRange(notes.Items.Select(l => new CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel
            {
                Id = l.Id,
                Text = l.NoteText,
                TagType = CoreEnterpriseServer.Base.Documentation.Tags.TagType.Notes,
                OwnerName = null,
                ItemId = 0
            }));

            _taskManager.Value.WriteParameter("Finish:GET_LOCATIONS_TAGS", DateTime.UtcNow);
            return result;
        }

        /// <summary>
        /// Builds peer tags for userId, labelled by peer role. Which users are included depends on
        /// the caller's role.
        /// </summary>
        private IEnumerable<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel> GetUsersPeersTags(int userId)
        {
            _taskManager.Value.WriteParameter("Start:GET_USERS_PEERS_TAGS", DateTime.UtcNow);

            var peers = new List<UserInfo>();
            // If GetUserInternally returns null, the Role check below throws
            // NullReferenceException, which surfaces through the public method's WriteError.
            var user = _userController.Value.GetUserInternally(userId);

            // An administrator gets only GetUserPeers(userId). Anyone else gets their own record,
            // every user from GetUsers(userId, true, true) with IsPeer set, and the peers from
            // GetUserPeers(1), combined with Union.
            if (user.Role == UserRole.Administrator)
            {
                peers = _userController.Value.GetUserPeers(userId).ToList();
            }
            else
            {
                // Union keeps first-occurrence order and drops items that compare equal under
                // UserInfo's equality. If UserInfo does not override Equals, the same person
                // returned by two calls as separate objects stays in the list twice.
                peers = new[] { user }
                        .Union(_userController.Value
                            .GetUsers(userId, true, true).Where(up => up.IsPeer))
                        .Union(_userController.Value.GetUserPeers(1)).ToList();
            }

            // GroupBy keeps groups in the order each PeerRoleId first appears, and keeps items in
            // list order within a group. The output order therefore follows the peers list.
            var groupedPeers = peers.GroupBy(p => p.PeerRoleId);

            // Roles are fetched once and reused for every group.
            var peerRoles = _userController.Value.GetPeerRoles(userId);

            var result = new List<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel>();
            var administrator = "Administrator";

            foreach (var groupedPeer in groupedPeers)
            {
                string ownerName = string.Empty;

                // Key 0 always gets the fixed label "Administrator" without consulting peerRoles.
                // Any other key gets the matching role's name, or an empty string when no role has
                // that id. Example: keys 0, 5 and 9, where only role 5 exists with name "Support",
                // give labels "Administrator", "Support" and "".
                if (groupedPeer.Key == 0)
                {
                    ownerName = administrator;
                }
                else
                {
                    ownerName = peerRoles.Exists(p => p.Id.Equals(groupedPeer.Key))
                        ? peerRoles.FirstOrDefault(p => p.Id.Equals(groupedPeer.Key))?.Name
                        : string.Empty;
                }
                foreach (var p in groupedPeer)
                {
                    // Text example: FirstName "A", LastName "B" and Email "c" give "A B (c)".
                    // string.Format renders null as empty, so a null Email gives "A B ()".
                    // GroupValue and OwnerName both carry the role label, and ItemId is left at
                    // its default.
                    var peer = new CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel
                    {
                        Id = p.Id,
                        Text = string.Format("{0} {1} ({2})", p.FirstName, p.LastName, p.Email),
                        TagType = CoreEnterpriseServer.Base.Documentation.Tags.TagType.Peer,

                        GroupValue = ownerName,
                        OwnerName = ownerName
                    };

                    result.Add(peer);
                }
            }

            _taskManager.Value.WriteParameter("Finish:GET_USERS_PEERS_TAGS", DateTime.UtcNow);
            return result;
        }

        /// <summary>
        /// Has three exclusive paths, checked in this order: loadForOrganization (devices of
        /// organization itemId), then isServerAdmin (devices from a single GetDevicesPaged call),
        /// then the devices of every organization returned for userId. isServerAdmin is ignored
        /// whenever loadForOrganization is true.
        /// </summary>
        private IEnumerable<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel> GetDevicesTags(bool isServerAdmin, int userId,
            bool loadForOrganization, int itemId)
        {
            _taskManager.Value.WriteParameter("Start:GET_DEVICES_TAGS", DateTime.UtcNow);

            var result = new List<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel>();

            if (loadForOrganization)
            {
                // The organization only supplies the owner name. If it is null, OwnerName becomes
                // null, but the devices for itemId are still listed.
                var organization = _organizationController.Value.GetOrganization(itemId, false);

                result.AddRange(GetDevicesFromOrganization(itemId, organization?.Name));
                _taskManager.Value.WriteParameter("Finish:GET_DEVICES_TAGS", DateTime.UtcNow);
                return result;
            }

            if (isServerAdmin)
            {
                // Passes 0 in the argument slot that GetDevicesFromOrganization fills with an
                // organization id. Grouping by ItemID means GetOrganization runs once per distinct
                // ItemID rather than once per device. For example, 10 devices spread over 3
                // ItemIDs cause 3 lookups.
                var resultDevices = _windowsAgentController.Value.GetDevicesPaged(
                    0, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, false, -1, null).Items.ToList();

                var groupedResultDevices = resultDevices.GroupBy(d => d.ItemID);

                foreach (var instanceDevicesItems in groupedResultDevices)
                {
                    var organizationById = _organizationController.Value.GetOrganization(instanceDevicesItems.Key, false);
                    foreach (var device in instanceDevicesItems)
                    {
                        result.Add(new CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel
                        {
                            Id = device.ID,
                            Text = device.Name,
                            TagType = CoreEnterpriseServer.Base.Documentation.Tags.TagType.Devices,
                            OwnerName = organizationById?.Name,
                            ItemId = device.ItemID
                        });
                    }
                }
                _taskManager.Value.WriteParameter("Finish:GET_DEVICES_TAGS", DateTime.UtcNow);
                return result;
            }

            // Makes one GetDevicesPaged call per organization returned for userId. No
            // organizations yields an empty result with the Finish parameter still written.
            var userOrganizations = _organizationController.Value.GetAllOrganizationsByUserId(userId);

            foreach (var organization in userOrganizations)
            {
                result.AddRange(GetDevicesFromOrganization(organization.Id, organization.Name));
            }

            _taskManager.Value.WriteParameter("Finish:GET_DEVICES_TAGS", DateTime.UtcNow);
            return result;
        }

        /// <summary>
        /// Runs one GetDevicesPaged query for orgId and maps each device to a Devices tag.
        /// OwnerName is the name supplied by the caller, which may be null. Unlike the other
        /// builders, it writes no timestamps of its own.
        /// </summary>
        private IEnumerable<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel> GetDevicesFromOrganization(int orgId,
            string organizationName)
        {
            var result = new List<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel>();
            var resultDevices =
                _windowsAgentController.Value.GetDevicesPaged(orgId, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, false, -1, null)
                    .Items.ToList();

            foreach (var device in resultDevices)
            {
                result.Add(new CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel
                {
                    Id = device.ID,
                    Text = device.Name,
                    TagType = CoreEnterpriseServer.Base.Documentation.Tags.TagType.Devices,
                    OwnerName = organizationName,
                    ItemId = device.ItemID
                });
            }
            return result;
        }

        /// <summary>
        /// Uses the same path order as GetDevicesTags. A single organization is read with
        /// GetOrganizationLocations. Multiple organizations go through GetLocations, which calls
        /// GetOrganizationLocationsFromDbOnly. OwnerName on both paths comes from the location's
        /// own ItemName.
        /// </summary>
        private IEnumerable<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel> GetLocationsTags(bool isServerAdmin, int userId,
            bool loadForOrganization, int itemId)
        {
            _taskManager.Value.WriteParameter("Start:GET_LOCATIONS_TAGS", DateTime.UtcNow);

            var result = new List<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel>();

            if (loadForOrganization)
            {
                var locations = _organizationController.Value.GetOrganizationLocations(itemId);
                result.AddRange(locations.Select(l => new CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel
                {
                    Id = l.Id,
                    Text = l.LocationName,
                    TagType = CoreEnterpriseServer.Base.Documentation.Tags.TagType.Locations,
                    OwnerName = l.ItemName,
                    ItemId = l.ItemId
                }));
                _taskManager.Value.WriteParameter("Finish:GET_LOCATIONS_TAGS", DateTime.UtcNow);
                return result;
            }

            if (isServerAdmin)
            {
                var resultOrganizations = _organizationController.Value.GetAllOrganizations();
                result.AddRange(GetLocations(resultOrganizations));
            }
            else
            {
                var resultOrganizations = _organizationController.Value.GetAllOrganizationsByUserId(userId);
                result.AddRange(GetLocations(resultOrganizations));
            }
            _taskManager.Value.WriteParameter("Finish:GET_LOCATIONS_TAGS", DateTime.UtcNow);
            return result;
        }

        /// <summary>
        /// Makes one GetOrganizationLocationsFromDbOnly call per organization and appends the
        /// results in array order. A null array throws at the foreach.
        /// </summary>
        private IEnumerable<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel> GetLocations(Core.Common.HostedSolution.Organization[] organizations)
        {
            var result = new List<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel>();

            foreach (var organization in organizations)
            {
                var locations = _organizationController.Value.GetOrganizationLocationsFromDbOnly(organization.Id);

                result.AddRange(locations.Select(l => new CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel
                {
                    Id = l.Id,
                    Text = l.LocationName,
                    TagType = CoreEnterpriseServer.Base.Documentation.Tags.TagType.Locations,
                    OwnerName = l.ItemName,
                    ItemId = l.ItemId
                }));
            }

            return result;
        }

        /// <summary>
        /// Uses the same path order as GetDevicesTags. Unlike the other builders, it sets
        /// TagTypeInt alongside TagType on every user tag.
        /// </summary>
        private IEnumerable<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel> GetUsersTags(bool isServerAdmin, int userId, bool loadForOrganization, int itemId)
        {
            _taskManager.Value.WriteParameter("Start:GET_USERS_TAGS", DateTime.UtcNow);

            var result = new List<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel>();

            if (loadForOrganization)
            {
                // The organization is fetched only for its name. The ?. below lets a missing
                // organization leave OwnerName null while its users are still listed.
                var organization = _organizationController.Value.GetOrganization(itemId, false);
                var organizationUsers = _organizationController.Value.GetOrganizationUsers(itemId);

                result.AddRange(organizationUsers.Select(organizationUser => new CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel
                {
                    Id = organizationUser.AccountId,
                    TagType = CoreEnterpriseServer.Base.Documentation.Tags.TagType.Users,
                    Text = organizationUser.DisplayName,
                    TagTypeInt = (int)CoreEnterpriseServer.Base.Documentation.Tags.TagType.Users,

                    OwnerName = organization?.Name,
                    ItemId = organizationUser.ItemId
                }));

                _taskManager.Value.WriteParameter("Finish:GET_USERS_TAGS", DateTime.UtcNow);
                return result;
            }

            if (isServerAdmin)
            {
                var resultOrganizations = _organizationController.Value.GetAllOrganizations();
                result.AddRange(GetOrganizationsUsers(resultOrganizations));
            }
            else
            {
                var resultOrganizations = _organizationController.Value.GetAllOrganizationsByUserId(userId);
                result.AddRange(GetOrganizationsUsers(resultOrganizations));
            }

            _taskManager.Value.WriteParameter("Finish:GET_USERS_TAGS", DateTime.UtcNow);
            return result;
        }

        /// <summary>
        /// Makes one GetOrganizationUsers call per organization, with OwnerName taken from that
        /// organization. Name is read without a null check, so a null element in the array throws.
        /// </summary>
        private IEnumerable<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel> GetOrganizationsUsers(Core.Common.HostedSolution.Organization[] organizations)
        {
            var result = new List<CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel>();

            foreach (var organization in organizations)
            {
                var organizationUsers = _organizationController.Value.GetOrganizationUsers(organization.Id);

                result.AddRange(organizationUsers.Select(organizationUser => new CoreEnterpriseServer.Base.Documentation.Tags.TagItemModel
                {
                    Id = organizationUser.AccountId,
                    TagType = CoreEnterpriseServer.Base.Documentation.Tags.TagType.Users,
                    Text = organizationUser.DisplayName,
                    TagTypeInt = (int)CoreEnterpriseServer.Base.Documentation.Tags.TagType.Users,

                    OwnerName = organization.Name,
                    ItemId = organizationUser.ItemId
                }));
            }

            return result;
        }

        /// <summary>
        /// Chooses how the value part of a model is filled from the linked item type.
        /// GetTaggedItemModel then sets TaggedItem on whatever this returns.
        /// </summary>
        private TaggedItemModel FillTaggedItemModelValue(LinkedItemType linkedItemType, int linkedItemId)
        {
            // This empty model is what Attachment and PeakValueItem return. For Note it is
            // replaced by the model built from the note.
            TaggedItemModel result = new TaggedItemModel();
            switch (linkedItemType)
            {
                case LinkedItemType.Email:
                    // Email is rejected even though it is a listed value. The default case catches
                    // values outside the listed cases. The two messages differ, so the thrown
                    // exception shows which case was hit.
                    throw new InvalidEnumArgumentException("LinkedItemType not setted");
                case LinkedItemType.Note:
                    result = GetNoteValueTaggedItemModel(linkedItemId);
                    break;
                case LinkedItemType.Attachment:
                    break;
                case LinkedItemType.PeakValueItem:
                    break;
                default:
                    throw new InvalidEnumArgumentException("LinkedItemType not found");
            }

            return result;
        }

        /// <summary>
        /// Looks up the note by id and returns a model whose only field set here is Value, holding
        /// the note text. A missing note throws ObjectNotFoundException; for example, noteId 42
        /// gives "Note with id = 42 not found".
        /// </summary>
        private TaggedItemModel GetNoteValueTaggedItemModel(int noteId)
        {
            var note = _notesController.Value.GetNoteById(noteId) ??
                    throw new ObjectNotFoundException(string.Format("Note with id = {0} not found", noteId));
            return new TaggedItemModel
            {
                Value = note.NoteText
            };
        }
    }
}
