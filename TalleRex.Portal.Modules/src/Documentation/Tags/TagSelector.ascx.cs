/*
 * Wraps an inner tag selector field, copying its configuration properties onto it on every load
 * and, unless PrevenLoad is set, filling it with note tags fetched from the server. The host sets
 * properties such as TagType, IsOrg and ItemId before this control's Load runs. InitTags then
 * combines the user's tags with an optional administrator peer entry and with the tags of the
 * user's customers. The selection is read back through GetSelectedTagItemModels, which asks the
 * inner field each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.Portal.Code.Models.Documentation;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using TalleRex.EnterpriseServer.Base.Documentation.DynamicContent;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.UrlTracking.TrackedItems;
using TalleRex.EnterpriseServer.Base.Entities;
using TalleRex.EnterpriseServer.Base.Helpers;

namespace TalleRex.Portal.Documentation.Tags
{
	public partial class TagSelector : TalleRexControlBase
	{
        /// <summary>
        /// Computed on each access from the inner field, so it reflects the current selection
        /// rather than a cached list.
        /// </summary>
        public List<TagItemModel> GetSelectedTagItemModels
        {
            get
            {
                return tagSelectorField.GetSelectedTagItemModels();
            }
        }

        public List<TagItemModel> TagItemModels { get; set; }
        public List<string> SelectedTagItemModels { get; set; }
        public string SelectorPlaceHolder { get; set; }
        
        public TagType TagType { get; set; }
        public ViewTagType ViewTagType { get; set; }

        public bool IsOrg { get; set; }
        public int ItemId { get; set; }
        public bool IsSingleSelectionMode { get; set; }

        public bool IsLoadForAdmin { get; set; }
        public bool PrevenLoad { get; set; }

        public bool ViewCustomerPeerInAdminLevel { get; set; }
        private bool ServerAdmin
        {
            get
            {
                return PanelSecurity.SelectedUser.Role == UserRole.Administrator;
            }
        }

        public bool AddGlobalAdmin { get; set; }

		protected void Page_Load(object sender, EventArgs e)
		{
            try
            {
                // Created once and then carried in view state across postbacks.
                if (ViewState["GroupMembersDictionary"] == null)
                {
                    ViewState["GroupMembersDictionary"] = new Dictionary<string, List<string>>();
                }

                // Registered once per page under one key, so several selectors on a page share one
                // script. The script walks four elements up from the clicked box and sets every
                // other enabled checkbox below that element to the box's state.
                if (!Page.ClientScript.IsClientScriptBlockRegistered("SelectAllCheckboxes"))
                {
                    string script = @"    function SelectAllCheckboxes(box)
                {
		            var state = box.checked;
                    var elm = box.parentElement.parentElement.parentElement.parentElement.getElementsByTagName(""INPUT"");
                    for(i = 0; i < elm.length; i++)
                        if(elm[i].type == ""checkbox"" && elm[i].id != box.id && elm[i].checked != state && !elm[i].disabled)
		                    elm[i].checked = state;
                }";

                    Page.ClientScript.RegisterClientScriptBlock(typeof(TagSelector), "SelectAllCheckboxes", script, true);
                }

                tagSelectorField.TagItemModels = TagItemModels;
                tagSelectorField.SelectedTagItemModels = SelectedTagItemModels;
                tagSelectorField.TagType = TagType;
                tagSelectorField.ViewTagType = ViewTagType;
                tagSelectorField.EnableDdl(true);
                tagSelectorField.SelectorPlaceHolder = SelectorPlaceHolder;
                tagSelectorField.SelectionMode = IsSingleSelectionMode ? ListSelectionMode.Single : ListSelectionMode.Multiple;

                // Skipped when the host set PrevenLoad; the inner field then keeps the
                // TagItemModels copied above.
                if(!PrevenLoad)
                    InitTags();
            }
            catch (Exception ex)
            {
                // Errors from the configuration above or from the server calls in InitTags are
                // shown in the message box instead of propagating.
                messageBox.ShowErrorMessage("An error occurred while getting the tag. Try again later.", ex);
            }
		}

        public void InitTags()
        {
            // A UserID in the request takes precedence; a value of 0 means it is absent, and the
            // selected user is used instead.
            var userId = (PanelRequest.UserID == 0) ? PanelSecurity.SelectedUserId : PanelRequest.UserID;

            tagSelectorField.TagItemModels = ES.Services.TaggedItems.GetTagsDataByLinkedTypeAndTagType(LinkedItemType.Note, TagType, ServerAdmin, userId, IsOrg, ItemId).ToList();

            // For peer tags with AddGlobalAdmin set, user 1 is appended as an extra choice,
            // labelled with name and email and grouped as Administrator.
            if (TagType == TagType.Peers && AddGlobalAdmin)
            {
                var adminDefaults = ES.Services.Users.GetUserById(1);
                tagSelectorField.TagItemModels.Add(new TagItemModel
                {
                    Id = adminDefaults.Id,
                    Text = adminDefaults.FirstName + " " + adminDefaults.LastName + " (" + adminDefaults.Email + ")",
                    TagType = TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType.Peers,
                    GroupValue = "Administrator",
                    OwnerName = "Administrator"
                });
            }

            // Tags of each customer returned for userId are merged by Id: a tag is added only if
            // no entry with that Id is already present, and because the list grows as tags are
            // added, duplicates between customers are skipped too. Example: with existing ids 3
            // and 7 and customer tags 7 and 9, only 9 is added.
            if (ViewCustomerPeerInAdminLevel)
            {
                var customers = ES.Services.Users.GetUsersWithPeers(userId, false, false);
                var peersTags = new List<TagItemModel>();

                foreach (var customer in customers)
                    peersTags.AddRange(ES.Services.TaggedItems.GetTagsDataByLinkedTypeAndTagType(LinkedItemType.Note, TagType, ServerAdmin, customer.Id, IsOrg, ItemId).ToList());

                foreach (var element in peersTags)
                    if (tagSelectorField.TagItemModels.FirstOrDefault(x => x.Id == element.Id) == null)
                        tagSelectorField.TagItemModels.Add(element);
            }
        }

        /// <summary>
        /// Stores the list of selected values on the inner field, then has it apply them.
        /// </summary>
        public void SetSelectedTagItemModels(List<string> list)
        {
            tagSelectorField.SelectedTagItemModels = list;
            tagSelectorField.SetSelectedTagItemModels();
        }

        public void EnableDdl(bool enable)
        {
            tagSelectorField.EnableDdl(enable);
        }
	}
}
