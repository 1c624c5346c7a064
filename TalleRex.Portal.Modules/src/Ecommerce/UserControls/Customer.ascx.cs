/*
 * Edits the ecommerce customer profile linked to a portal user. BindCustomer loads the profile
 * through the Ecommerce service when an existing user is being edited, sets the checkboxes and
 * text fields from it, and then calls UpdatePanelVisible so that panel visibility and validators
 * match the checkboxes. SaveChanges creates, updates or deletes the profile according to the
 * checkboxes and the forceDelete flag, then rebinds. The attach option instead links a new profile
 * to one of the free gateway customer profiles shown in the dropdown. Binded records in view state
 * that BindCustomer has run.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.UserControls;
using System.Web.UI.HtmlControls;
using TalleRex.Providers.Ecommerce;

namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class Customer : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public bool Binded
        {
            get
            {
                // The flag is stored as text, so it reads true only when the stored text equals
                // "True"; an unset value reads false.
                return (ViewState["CustomerBinded"] != null && ViewState["CustomerBinded"].ToString() == bool.TrueString);
            }
            set
            {
                ViewState["CustomerBinded"] = value.ToString();
            }
        }

        public void BindCustomer()
        {
            // Each bind clears a previous attach choice, so a rebind after saving starts with the
            // new-details form.
            chkAttachExisting.Checked = false;
            // get user's customer account
            CustomerProfile customerProfile = IsEditMode ? ES.Services.Ecommerce.GetCustomerProfile(MappingUserId) : null;

            // single customer account
            chkEnabled.Enabled = MappingUserId != PanelSecurity.EffectiveUserId && ES.Services.Ecommerce.IsEcommerceOwner(PanelSecurity.EffectiveUserId);
            // Attaching an existing gateway customer is offered only when the enable checkbox can
            // be changed and the user has no profile yet.
            chkAttachExisting.Visible = chkEnabled.Enabled && customerProfile == null;
            chkEnabled.Checked = customerProfile != null;

            // customer information
            if (customerProfile != null)
            {
                // With no profile, the text boxes keep whatever they already held.
                txtEmail.Text = customerProfile.Email;
                txtDescription.Text = customerProfile.Description;
            }

            UpdatePanelVisible();
            Binded = true;
        }

        public string ValidationGroup
        {
            get
            {
                return valRegexEmail.ValidationGroup;
            }
            set
            {
                // One value is written to all three validators; the getter reads it back from the
                // email regex validator.
                valRequierdExistingId.ValidationGroup = valRequiredEmail.ValidationGroup = valRegexEmail.ValidationGroup = value;
            }
        }

        /// <summary>
        /// On the create_user page there is no user yet, so 0 is used, and IsEditMode reads 0 as
        /// creating a new user.
        /// </summary>
        private int MappingUserId => Request["ctl"] == "create_user" ? 0 : PanelRequest.UserID;

        private bool IsEditMode
        {
            get { return (MappingUserId != 0); }
        }

        public void SaveChanges(UserInfo user, bool forceDelete)
        {
            // An existing gateway id is passed only when both checkboxes are ticked; otherwise
            // create receives null.
            string existingId = (chkEnabled.Checked && chkAttachExisting.Checked) ? ddlExistingId.SelectedValue : null;

            // user edit mode
            if (IsEditMode)
            {
                // check if customer account has been existed
                CustomerProfile customerProfile = ES.Services.Ecommerce.GetCustomerProfile(user.UserId);
                // forceDelete overrides the checkbox: an existing profile is deleted even when the
                // enable box is ticked. For a new user, forceDelete means nothing is created.
                if (chkEnabled.Checked && !forceDelete)
                {
                    // update if it was and add if not
                    if (customerProfile != null)
                        ES.Services.Ecommerce.UpdateCustomerProfile(GetCustomer(user, customerProfile.CustomerProfileId));
                    else
                        ES.Services.Ecommerce.CreateCustomerProfile(GetCustomer(user, null), existingId);
                }
                else if (customerProfile != null)
                {
                    // delete customer account
                    ES.Services.Ecommerce.DeleteCustomerProfile(customerProfile.MerchantCustomerId);
                }
            }
            else if (chkEnabled.Checked && !forceDelete)
            {
                // add new user account
                ES.Services.Ecommerce.CreateCustomerProfile(GetCustomer(user, null), existingId);
            }

            // refresh user's settings
            BindCustomer();
        }

        /// <summary>
        /// MerchantCustomerId is the portal user id. The gateway profile id is null for a new
        /// profile and the stored id for an update. Email and description are taken trimmed from
        /// the form.
        /// </summary>
        private CustomerProfile GetCustomer(UserInfo user, string customerProfileId)
        {
            return new CustomerProfile
            {
                MerchantCustomerId = user.UserId,
                CustomerProfileId = customerProfileId,
                Email = txtEmail.Text.Trim(),
                Description = txtDescription.Text.Trim(),
            };
        }

        protected void chkEnabled_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePanelVisible();
        }

        protected void chkAttachExisting_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePanelVisible();
            if (chkAttachExisting.Checked)
            {
                // bind existing gateway customers
                var existingCustomers = ES.Services.Ecommerce.GetFreeCustomerProfiles(PanelSecurity.SelectedUserId);
                ddlExistingId.DataSource = existingCustomers.Select(o => new { o.CustomerProfileId, o.Email }).ToArray();
                ddlExistingId.DataBind();
            }
        }

        /// <summary>
        /// Shows the customer panel only while the profile is enabled, and swaps between the attach
        /// dropdown and the new-details table according to the attach checkbox.
        /// </summary>
        private void UpdatePanelVisible()
        {
            // checkbox - visibility of customer wrapper
            pnlCustomer.Visible = chkEnabled.Checked;

            // attach existing checkbox and dropdown visibility
            divAttachExisting.Visible = chkAttachExisting.Checked;
            // The existing-id value is required only when both boxes are ticked.
            valRequierdExistingId.Enabled = chkEnabled.Checked && chkAttachExisting.Checked;

            // create new table visibility and validator
            tblDetails.Visible = !chkAttachExisting.Checked;
            // The email validators follow the enable checkbox alone.
            valRegexEmail.Enabled = valRequiredEmail.Enabled = chkEnabled.Checked;
        }
    }
}
