/*
 * Adds or edits one product category. A positive RecordId in the request selects edit mode, which
 * fills the form from the stored category; otherwise the form creates a new one. Save validates
 * the form, builds the category from it and calls update or create. The button handlers then
 * either stay on the page or redirect to the list.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Portal;

namespace TalleRex.Portal.Ecommerce
{
    public partial class ProductCategories_Edit : TalleRexModuleBase
    {
        public int RecordId
        {
            get { return PanelRequest.GetInt("RecordId"); }
        }

        public bool IsEditMode
        {
            // An id of zero or below means add mode.
            get { return RecordId > 0; }
        }

        void BindForm()
        {
            // BindForm runs on every load, so button visibility and captions are set on postbacks
            // as well; the data binding below happens only on the first request.
            buttonPanel.ButtonSaveExitVisible = IsEditMode;
            divTitle.Style.Add("display", "none");

            if (!IsEditMode)
            {
                buttonPanel.ButtonSaveText = GetLocalizedString("btnAdd.Text");
            }

            if (!IsPostBack)
            {
                // The list starts with a placeholder entry of id 0 meaning no parent. It leaves
                // out the category being edited, so that category cannot be chosen as its own
                // parent.
                ddlParentId.DataSource = new[] { new ProductCategory() { Name = "-", Id = 0 } }.Union(
                     ES.Services.Ecommerce.GetEcProductCategories(PanelSecurity.SelectedUserId).Where(o => o.Id != RecordId)).ToList();
                ddlParentId.DataBind();

                locTitle.Text = GetLocalizedString("locTitle.Text");
                if (IsEditMode)
                {
                    var cat = ES.Services.Ecommerce.GetEcProductCategory(RecordId);

                    txtName.Text = cat.Name;
                    txtDescription.Text = cat.Description;
                    imageUpload.FileId = cat.ImageId;
                    ddlParentId.SelectedValue = $"{cat.ParentId}";

                    locTitle.Text = string.Format(GetLocalizedString("locTitleEdit.Text"), cat.Name);
                }
            }
        }

        public bool Save()
        {
            // Only validators in ValGroup are checked. On failure nothing is sent and the caller
            // gets false.
            Page.Validate("ValGroup");
            if (!Page.IsValid)
            {
                return false;
            }
            try
            {
                var item = new ProductCategory()
                {
                    Name = txtName.Text,
                    Id = RecordId,
                    Description = txtDescription.Text,
                    ImageId = imageUpload.FileId,
                    UserId = PanelSecurity.SelectedUserId
                };

                if (!string.IsNullOrEmpty(ddlParentId.SelectedValue))
                {
                    // int.Parse throws on non-numeric text, and the catch below reports it.
                    item.ParentId = int.Parse(ddlParentId.SelectedValue);
                }

                // The placeholder id 0 is stored as a null parent, which makes the category
                // top-level.
                if (item.ParentId == 0)
                {
                    item.ParentId = null;
                }

                if (IsEditMode)
                {
                    ES.Services.Ecommerce.UpdateEcProductCategory(item);
                }
                else
                {
                    ES.Services.Ecommerce.CreateEcProductCategory(item);
                }

                return true;
            }
            catch (Exception ex)
            {
                // The error is shown on the page and false is returned, so no handler redirects
                // after a failed save.
                ShowErrorMessage("REQUEST_COMPLETE", ex);
                return false;
            }
        }

        private void RedirectToList()
        {
            Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "product_categories"));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            BindForm();
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (Save())
            {
                // After an edit the user stays on the form with a message; after an add the page
                // returns to the list.
                if (IsEditMode)
                {
                    ShowSuccessMessage("REQUEST_COMPLETE");
                }
                else
                {
                    RedirectToList();
                }
            }
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (Save())
            {
                RedirectToList();
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToList();
        }
    }
}
