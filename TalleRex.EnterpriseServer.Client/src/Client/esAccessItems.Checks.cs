using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The forms in which the portal's documentation screens (passwords, notes, certificates) call the access
    /// checks: the user they name first is the signed-in user, whom the enterprise server takes from the
    /// request's credentials, so it is not sent.
    /// </summary>
    public partial class esAccessItems : ServiceProxy
    {
        public bool CanViewItem(int loggedUserId, TagType tagType, int tagTypeId, int linkedItemId, int viewAvailableHours, LinkedItemType linkedItemType, bool addToLog)
        {
            return CanViewItem(tagType, tagTypeId, linkedItemId, viewAvailableHours, linkedItemType, addToLog);
        }

        public AccessItem[] GetAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType)
        {
            return GetAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId, (int)linkedItemType);
        }

        public int RequestAccess(int itemId, LinkedItemType linkedItemType, int requestAccessUserId, int selectedUserId, int loggedUserId,
            AccessStatus accessStatus, string confirmPageUrl, DateTime updatedDate)
        {
            return RequestAccess(new DocRequestAccessForItemData
            {
                ItemId = itemId,
                LinkedItemType = linkedItemType,
                RequestAccessUserId = requestAccessUserId,
                SelectedUserId = selectedUserId,
                AccessStatus = accessStatus,
                ConfirmPageUrl = confirmPageUrl,
                UpdatedDate = updatedDate
            });
        }
    }
}
