/*
 * Runs tagged-item reads and writes against the data provider inside task-manager tasks that
 * record parameters and errors. Tag writes are access-checked first, and real additions or
 * removals are reported to the tag log. Write methods open their task up front and throw whatever
 * `WriteError` returns. Read methods open a task only inside the catch, to record parameters and
 * the error before rethrowing the original exception. Ancestor peer tags come from the deferred
 * user controller instead of the data provider.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Entities;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System.Collections.Generic;
using TaggedItem = TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem;

namespace TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;

public class TaggedItemsController : ITaggedItemsController
{
    /// <summary>
    /// This field is reached through `.Value` only in `GetAncestorsPeersTags`.
    /// </summary>
    private readonly Defer<IUserController> _userController;
    private readonly ITaskManager _taskManager;
    private readonly IDataProvider _dataProvider;
    /// <summary>
    /// This factory is not used here directly. It is handed to
    /// `DocumentationAccessHelper.ValidateTagWrite` for the write access checks.
    /// </summary>
    private readonly Defer<IDbContextFactory> _dbContextFactory;
    private readonly SecurityContext _securityContext;
    /// <summary>
    /// The tag log receives `TagAdded` or `TagRemoved` only when the provider reports that a row
    /// actually changed.
    /// </summary>
    private readonly IDocumentationTagLog _tagLog;

    public TaggedItemsController(
        Defer<IUserController> userController,
        ITaskManager taskManager,
        IDataProvider dataProvider,
        Defer<IDbContextFactory> dbContextFactory,
        SecurityContext securityContext,
        IDocumentationTagLog tagLog)
    {
        _userController = userController;
        _taskManager = taskManager;
        _dataProvider = dataProvider;
        _dbContextFactory = dbContextFactory;
        _securityContext = securityContext;
        _tagLog = tagLog;
    }

    public void DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType)
    {
        using (_taskManager.StartTask("TaggedItems",
                   "DELETE_TAGGED_ITEM_BY_LINKED_ITEM_ID"))
        {
            // Parameters are written after `StartTask` so that they attach to this task's record.
            _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
            _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
            try
            {
                // Unlike the other delete, this one makes no access check and writes no tag-log
                // entry.
                _dataProvider.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemType);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void AddTaggedItem(int userId, int tagType, int tagTypeId, int linkedItemType,
        int linkedItemId, DateTime createdDate, string tagTypeName)
    {
        using (_taskManager.StartTask("TaggedItems", "ADD_TAGGED_ITEM"))
        {
            _taskManager.WriteParameter("USER_ID", userId);
            _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
            _taskManager.WriteParameter("TAG_TYPE_ID", tagTypeId);
            _taskManager.WriteParameter("TAG_TYPE", tagType);
            _taskManager.WriteParameter("TAG_TYPE_NAME", tagTypeName);
            try
            {
                // The integer arguments are cast to enums without a range check. Validation runs
                // before the insert, so if the check throws, nothing is written.
                DocumentationAccessHelper.ValidateTagWrite(
                    dbContextFactory: _dbContextFactory,
                    userId: userId,
                    tagType: (TagType)tagType,
                    tagTypeId: tagTypeId,
                    linkedItemType: (LinkedItemType)linkedItemType,
                    linkedItemId: linkedItemId);

                // This path writes no tag-log entry, unlike `AddTaggedItemIfNotExists`.
                _dataProvider.AddTaggedItem(userId, tagType, tagTypeId, linkedItemType,
                    linkedItemId, createdDate, tagTypeName);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void AddTaggedItemIfNotExists(int userId, TagType tagType, int tagTypeId, LinkedItemType linkedItemType,
        int linkedItemId, DateTime createdDate, string tagTypeName)
    {
        // This method uses the same task name as `AddTaggedItem`, so task records alone do not
        // tell the two apart.
        using (_taskManager.StartTask("TaggedItems", "ADD_TAGGED_ITEM"))
        {
            _taskManager.WriteParameter("USER_ID", userId);
            _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
            _taskManager.WriteParameter("TAG_TYPE_ID", tagTypeId);
            _taskManager.WriteParameter("TAG_TYPE", tagType);
            _taskManager.WriteParameter("TAG_TYPE_NAME", tagTypeName);
            try
            {
                DocumentationAccessHelper.ValidateTagWrite(
                    dbContextFactory: _dbContextFactory,
                    userId: userId,
                    tagType: tagType,
                    tagTypeId: tagTypeId,
                    linkedItemType: linkedItemType,
                    linkedItemId: linkedItemId);

                // The provider returns true only when it inserted a row. Repeating the call for an
                // existing tag therefore adds no second log entry.
                if (_dataProvider.AddTaggedItemIfNotExists(userId, tagType, tagTypeId, linkedItemType,
                        linkedItemId, createdDate, tagTypeName))
                {
                    _tagLog.TagAdded(tagType, tagTypeId, tagTypeName, linkedItemType, linkedItemId);
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void DeleteTaggedItems(TagType tagType, int tagTypeId, LinkedItemType linkedItemType, int linkedItemId)
    {
        using (_taskManager.StartTask("TaggedItems", "DELETE_TAGGED_ITEM"))
        {
            _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
            _taskManager.WriteParameter("TAG_TYPE_ID", tagTypeId);
            _taskManager.WriteParameter("TAG_TYPE", tagType);
            try
            {
                // The provider returns the removed tag's name, or null when nothing matched. Null
                // means nothing is logged.
                var tagName = _dataProvider.DeleteTaggedItems(tagType, tagTypeId, linkedItemType, linkedItemId);
                if (tagName != null)
                {
                    _tagLog.TagRemoved(tagType, tagTypeId, tagName, linkedItemType, linkedItemId);
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void LogTagRemoved(TagType tagType, int tagTypeId, string tagName,
        LinkedItemType linkedItemType, int linkedItemId)
    {
        // This only writes to the tag log. It opens no task, makes no access check and deletes
        // nothing.
        _tagLog.TagRemoved(tagType, tagTypeId, tagName, linkedItemType, linkedItemId);
    }

    public List<TaggedItem> GetTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId,
        LinkedItemType linkedItemType)
    {
        try
        {
            // On success no task is created. The enum is passed to the provider as its integer
            // value.
            return ObjectUtils.CreateListFromDataReader<TaggedItem>(
                _dataProvider.GetTaggedItemsByLinkedItemIdAndLinkedItemType(linkedItemId, (int)linkedItemType));
        }
        catch (Exception ex)
        {
            // The task is opened only on failure, so the error record carries the parameters.
            // `throw;` keeps the original stack, and the exception returned by `WriteError` is
            // discarded.
            using (_taskManager.StartTask("TaggedItems",
                       "GET_TAGGED_ITEMS_BY_LINKED_ITEM_ID_AND_LINKED_ITEM_TYPE"))
            {
                _taskManager.WriteParameter("LINKED_ITEM_ID", linkedItemId);
                _taskManager.WriteParameter("LINKED_ITEM_TYPE", linkedItemType);
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    public List<GalleryImageTag> GetGalleryTaggedItems(int userId, long galleryId)
    {
        try
        {
            // The `(int)` cast narrows `galleryId`, so only values within int range reach the
            // provider unchanged.
            return ObjectUtils.CreateListFromDataReader<GalleryImageTag>(
                _dataProvider.GetGalleryTaggedItems(userId, (int)galleryId));
        }
        catch (Exception ex)
        {
            using (_taskManager.StartTask("TaggedItems",
                       "GET_GALLERY_TAGGED_IMAGES"))
            {
                _taskManager.WriteParameter("USER_ID", userId);
                _taskManager.WriteParameter("GALLERY_ID", galleryId);
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    public void UpdateTaggedItemsNameByTagTypeAndTagTypeId(TagType tagType, int tagTypeId,
        LinkedItemType linkedItemType, string tagTypeName)
    {
        try
        {
            _dataProvider.UpdateTaggedItemsNameByTagTypeAndTagTypeId((int)tagType, tagTypeId,
                (int)linkedItemType, tagTypeName);
        }
        catch (Exception ex)
        {
            // The error is recorded but not rethrown, so the caller sees a normal return even when
            // the update fails.
            using (_taskManager.StartTask("TaggedItems",
                       "UPDATE_TAGGED_ITEMS_NAME"))
            {
                _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// The peers of each of the user's ancestors, as peer-access tags: each tag names the peer
    /// (Id, Text) and the ancestor it belongs to (ItemId, OwnerName).
    /// </summary>
    public Task<TagItemModel[]> GetAncestorsPeersTags(int userId)
    {
        // Each peer of each ancestor yields one tag, in ancestor order. For example, ancestors
        // with 3 and 2 peers give 5 tags. A peer shared by two ancestors appears twice, differing
        // only in `ItemId` and `OwnerName`.
        var tags = new List<TagItemModel>();
        foreach (var ancestor in _userController.Value.GetUserAllParentsInternal(userId))
            foreach (var peer in _userController.Value.GetUserPeers(ancestor.UserId))
                tags.Add(new TagItemModel
                {
                    Id = peer.UserId,
                    Text = peer.Username,
                    TagType = TagType.PeerAccess,
                    TagTypeInt = (int)TagType.PeerAccess,
                    OwnerName = ancestor.Username,
                    ItemId = ancestor.UserId
                });

        // All the work runs synchronously, and the returned task is already completed.
        return Task.FromResult(tags.ToArray());
    }
}
