/*
 * Lets an authorizer approve or decline another user's request to view a documentation item. The
 * request is identified entirely by query-string values. On the first load, Page_Load checks
 * permission through HaveAccess and stops if IsAlreadyApproved finds a grant that is still
 * running. It then fills the labels from the server's confirmation model and stores the item id
 * and requester id in hidden fields. Those hidden fields, not the query string, feed Send when
 * Approve or Decline posts back, and Send passes the chosen hour option and a link to the item to
 * ConfirmRequest. Load failures hide the form, while button failures only show a message.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Confirmation;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal.Code.Documentation;

namespace TalleRex.Portal.Documentation.Confirmation
{
    public partial class ConfirmationPage : TalleRexDocumentationModule
    {
        /// <summary>
        /// Convert.ToInt32 turns a missing parameter into 0 and throws FormatException on
        /// non-numeric text. When that happens during Page_Load, its catch block reports it.
        /// </summary>
        private int AccessItemId
        {
            get { return Convert.ToInt32(Request.QueryString["accessItemId"]); }
        }

        private int RequestAccessUserId
        {
            get { return Convert.ToInt32(Request.QueryString["requestAccessUserId"]); }
        }

        

        /// <summary>
        /// An absent or unrecognized linkedItemType leaves TryParse at the enum's zero value rather
        /// than failing, so the page carries on with that default type.
        /// </summary>
        private LinkedItemType LinkedItemType
        {
            get
            {
                LinkedItemType viewTagType;
                Enum.TryParse(Request.QueryString["linkedItemType"], out viewTagType);
                return viewTagType;
            }
        }

        /// <summary>
        /// Names the user whose AuthorizerPolicy settings HaveAccess checks alongside those of the
        /// logged user's owner. It is 0 when the parameter is missing.
        /// </summary>
        private int SelectedUserId
        {
            get
            {
                return
                    Convert.ToInt32(Request.QueryString["selectedUserId"]);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // All checks and binding run only on the first request. Postbacks from the buttons
                // rely on view state and on the hidden fields set below.
                if (!IsPostBack)
                {
                    if (!HaveAccess())
                    {
                        HideControls();
                        messageBox.ShowErrorMessage("You do not have permission to access this page. (Probably not setted authorizer peer)");
                        return;
                    }
                    if (IsAlreadyApproved())
                    {
                       HideControls();
                        messageBox.ShowErrorMessage("This request already approved.");
                        return;
                    }
                    // LinkedItemType is passed to the service and also printed by name in the
                    // title, for example "Confirm access from <requester> for Note".
                    var model = ES.Services.AccessItems.GetInfoForConfirmation(AccessItemId, RequestAccessUserId,
                                                                                LinkedItemType);
                    titlePage.Text = string.Format("Confirm access from {0} for {1}",
                                                   model.AccessRequestUser,
                                                   LinkedItemType);

                    titleDisplayName.Text = string.Empty;
                    titleSeparator.Text = string.Empty;

                    lblAccessRequestUserName.Text = model.AccessRequestUser;
                    lblLinkedItemTypeText.Text = model.TypeOfViewItem;
                    lblItemOwnerName.Text = model.ItemOwner;


                    lblItemValue.Text = model.ItemValue;
                    // These values are kept in hidden fields so Send can read them on the postback
                    // without asking the server again.
                    itemId.Value = model.ItemId.ToString();
                    requestUserId.Value = model.RequestAccesUserId.ToString();

                    // Tags whose Label is NotSet are skipped, and every other tag is appended as
                    // markup from GetHtmlLabelTag, so lblTags grows across iterations. For
                    // example, tags NotSet, Location and Device yield two labels.
                    foreach (var confirmModelTag in model.Tags)
                    {
                        if (confirmModelTag.Label !=
                            TagType.NotSet)
                            lblTags.Text += GetHtmlLabelTag(confirmModelTag.Label,
                                                            confirmModelTag.Value);
                    }

                    // This is empty only when every tag was NotSet or the model had no tags.
                    if (string.IsNullOrEmpty(lblTags.Text))
                    {
                        lblTags.Text = "No tags";
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers failures from the query-string conversions, HaveAccess and the service
                // call alike, and leaves only the message box in view.
                HideControls();
                messageBox.ShowErrorMessage(string.Format("Error: {0} {1}", ex.Message, ex));
            }
        }

        /// <summary>
        /// Init runs on every request, postbacks included, so the hour list is rebuilt before
        /// posted form values are applied to it.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            ddlAvailableHours.DataBind();
        }

        /// <summary>
        /// Hides the caption labels as well as the value labels, inputs and Approve/Decline
        /// buttons, so an error state shows little beyond messageBox. btnCancel stays visible.
        /// </summary>
        private void HideControls()
        {
            titlePage.Visible = false;
            titleDisplayName.Visible = false;
            titleSeparator.Visible = false;

            lblAccessRequestUser.Visible = false;
            lblLinkedItemTypeLabel.Visible = false;
            lblItemOwner.Visible = false;
            lblItemValueLabel.Visible = false;
            lblComment.Visible = false;
            lblTags.Visible = false;

            lblAccessRequestUserName.Visible = false;
            lblLinkedItemTypeText.Visible = false;
            lblItemOwnerName.Visible = false;
            lblItemValue.Visible = false;
            txtComment.Visible = false;
            lblTagTypes.Visible = false;

            btnApprove.Visible = false;
            btnDecline.Visible = false;

            lblAvailableHours.Visible = false;
            ddlAvailableHours.Visible = false;
        }

        protected void btnApprove_OnClick(object sender, EventArgs e)
        {
            try
            {
                // Send either completes or throws, and the redirect runs only when it completes.
                Send(ConfirmAccessRequestItem.Approve);

                RedirectToHome();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error ocured while approve request. Please try again later.", ex);
            }
        }

        private void RedirectToHome()
        {
            // Response.Redirect with endResponse true stops processing of the rest of the page
            // once the redirect is issued.
            var path = AccessItemsHelper.GetHomePage(Request.Url, PanelSecurity.LoggedUserId);
            Response.Redirect(path, true);
        }

        protected void btnDecline_OnClick(object sender, EventArgs e)
        {
            try
            {
                Send(ConfirmAccessRequestItem.Decline);
                RedirectToHome();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error ocured while decline request. Please try again later.", ex);
            }
        }

        protected void btnCancel_OnClick(object sender, EventArgs e)
        {
            RedirectToHome();
        }

        /// <summary>
        /// Non-peer administrators pass outright, and other non-peers fail. A peer passes only if
        /// its id is in the DocumentationAuthorizerPeer list of either its owner's or the selected
        /// user's AuthorizerPolicy settings. It fails when both lists are empty.
        /// </summary>
        private bool HaveAccess()
        {

            var loggedUser = PanelSecurity.LoggedUser;
            if (loggedUser.Role == UserRole.Administrator && !loggedUser.IsPeer)
            {
                return true;
            }
            if (!loggedUser.IsPeer)
                return false;
            int ownerId = loggedUser.OwnerId;


            var peerSettings = ES.Services.Users.GetUserSettings(ownerId, "AuthorizerPolicy");
            var peerOwnerSettings = ES.Services.Users.GetUserSettings(SelectedUserId, "AuthorizerPolicy");
            
            if(string.IsNullOrEmpty(peerSettings["DocumentationAuthorizerPeer"]) &&
                string.IsNullOrEmpty(peerOwnerSettings["DocumentationAuthorizerPeer"]))
                return false;
            if(!string.IsNullOrEmpty(peerSettings["DocumentationAuthorizerPeer"]))
            {
                // The setting is a comma-separated id list, so with "12,34" and logged user 34
                // this returns true. A non-numeric entry makes Convert.ToInt32 throw, which
                // Page_Load reports as an error.
                var ids = peerSettings["DocumentationAuthorizerPeer"].Split(new [] {','}).Select(i=>Convert.ToInt32(i)).ToList();
                if(ids.Contains(loggedUser.Id)) return true;
            }
            // The selected user's list is consulted only when the owner's list did not contain the
            // logged user.
            if (!string.IsNullOrEmpty(peerOwnerSettings["DocumentationAuthorizerPeer"]))
            {
                var ids = peerOwnerSettings["DocumentationAuthorizerPeer"].Split(new[] { ',' }).Select(i => Convert.ToInt32(i)).ToList();
                if (ids.Contains(loggedUser.Id)) return true;
            }
            return false;

        }

        /// <summary>
        /// Approve and Decline differ in the item path. A decline keeps "No access", while an
        /// approve builds a link to the item and turns it into a full URL based on the current
        /// request.
        /// </summary>
        private void Send(ConfirmAccessRequestItem confirmAccessRequestItem)
        {
            var itemIdValue = Convert.ToInt32(itemId.Value);
            var requestUserIdValue = Convert.ToInt32(requestUserId.Value);
            var itemPath = "No access";
            if (confirmAccessRequestItem == ConfirmAccessRequestItem.Approve)
            {
                var nextUrl = string.Empty;

                // Gallery links point to the photo gallery of the requester's owner, using the
                // first organization that owner has. Other types link to the file view for
                // documents or to the notes page otherwise, using the inherited TagType and
                // TagTypeId.
                if (LinkedItemType == LinkedItemType.Gallery)
                {
                    var requestUser = ES.Services.Users.GetUserById(requestUserIdValue);
                    var ownerUser = ES.Services.Users.GetUserById(requestUser.OwnerId);
                    var organization = ES.Services.Organizations.GetAllOrganizationsByUserId(ownerUser.UserId).FirstOrDefault();
                    nextUrl = DocumentationHelper.GetPhotoGalleryControlUrl(ownerUser.UserId, organization.Id);
                }
                else
                {
                    nextUrl = DocumentationHelper.GetLinkedItemView((LinkedItemType == LinkedItemType.Document) ? DocumentationHelper.Page.FileView : DocumentationHelper.Page.DocumentationNotes,
                                                                        TagType, TagTypeId,
                                                                        itemIdValue, PanelSecurity.SelectedUserId);
                }
                
                itemPath = AccessItemsHelper.CreateFullUrl(System.Web.HttpContext.Current.Request.Url, nextUrl);
            }
            // The dropdown value is the hour option id, and a non-numeric value throws into the
            // click handler's catch.
            var selectedHoursId = Convert.ToInt32(ddlAvailableHours.SelectedValue.Trim());
            // The two ConfirmRequest calls are identical except for the final flag, which is false
            // for galleries and true for every other linked item type.
            if (LinkedItemType == LinkedItemType.Gallery)
            {
                ES.Services.AccessItems.ConfirmRequest(itemIdValue,
                    requestUserIdValue,
                    confirmAccessRequestItem, LinkedItemType,
                    txtComment.Text, itemPath, DateTime.UtcNow, DateTime.UtcNow, selectedHoursId, false);
                return;
            }
            ES.Services.AccessItems.ConfirmRequest(itemIdValue,
                requestUserIdValue,
                confirmAccessRequestItem, LinkedItemType,
                txtComment.Text, itemPath, DateTime.UtcNow, DateTime.UtcNow, selectedHoursId, true);
        }

        /// <summary>
        /// Returns true when an access item for this linked item already grants the requester
        /// access that has not run out. That means status Accessed, both timestamps set, and no
        /// more hours elapsed since SettedAccessAvailable than ViewAvaialbleHours. For example, a
        /// grant made 10 hours ago with 24 hours allowed counts, but one made 30 hours ago does
        /// not, so the request can be confirmed again.
        /// </summary>
        private bool IsAlreadyApproved()
        {
            if(ES.Services.AccessItems.GetAccessItemsByLinkedItemIdAndLinkedItemType(
                AccessItemId,(int)LinkedItemType).Where(ai=>ai.AccessStatus == AccessStatus.Accessed && 
                    ai.AccessUserId == RequestAccessUserId &&
                    ai.SettedAccessAvailable.HasValue && ai.ViewAvaialbleHours.HasValue &&
                    (DateTime.UtcNow - ai.SettedAccessAvailable.Value).TotalHours <= ai.ViewAvaialbleHours.Value).Count() > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Fired by the DataBind call in Page_Init. Items come from a dictionary keyed by option
        /// id, and an item starts selected when its key equals the SelectedHours hidden field. The
        /// final assignment then makes the GetAvailableHours value the selection.
        /// </summary>
        protected void ddlAvailableHours_OnDataBinding(object sender, EventArgs e)
        {
            try
            {
                var listOfAvailableHours = DocumentationHelper.GetAvailableHoursDictionary();
                var dll = (SkinControls.BootstrapDropDownList)sender;
                dll.Items.Clear(); foreach (var pair in listOfAvailableHours)
                {
                    dll.Items.Add(new System.Web.UI.WebControls.ListItem()
                    {
                        Value = pair.Key,
                        Text = pair.Value, 
                        Selected = pair.Key == SelectedHours.Value
                    });
                }
                ddlAvailableHours.SelectedValue = DocumentationHelper.GetAvailableHours().ToString();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error has occurred. Try to retry the request.", ex);
            }
        }

    }
}
