using System;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// A request for access to a documentation item (password, certificate, asset, note) of another user.
    /// </summary>
    public class DocRequestAccessForItemData
    {
        public int ItemId { get; set; }

        public LinkedItemType LinkedItemType { get; set; }

        public int RequestAccessUserId { get; set; }

        /// <summary>
        /// The owner of the item, checked against the item's own user.
        /// </summary>
        public int SelectedUserId { get; set; }

        public AccessStatus AccessStatus { get; set; }

        public string ConfirmPageUrl { get; set; }

        public string Comment { get; set; }

        public string ConfirmationRequestToken { get; set; }

        public string ConfirmationRequestPincode { get; set; }

        public string UserIPAddress { get; set; }

        public DateTime? UpdatedDate { get; set; }
    }
}
