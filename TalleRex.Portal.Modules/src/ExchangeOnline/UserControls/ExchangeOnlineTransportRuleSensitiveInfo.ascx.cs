/*
 * Edits the sensitive information conditions of a transport rule. The user picks a data
 * classification, enters count and confidence limits and adds it as a grid row, or deletes checked
 * rows. Items are read back from the grid rows through GetGridItem and written through SetItems,
 * which also toggles the Delete button. The classifications offered come from
 * DataClassificationsList, which must be set before the first load to be bound.
 */
namespace TalleRex.Portal.ExchangeOnline.UserControls {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using ES = TalleRex.EnterpriseServer;

    using TalleRex.Portal.UserControls;
    using TalleRex.Providers.ExchangeOnlineServices;
    using ExchangeOnlineDataClassification = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineDataClassification;

    public partial class ExchangeOnlineTransportRuleSensitiveInfo : Portal.UserControls.ItemsGridBase<ExchangeOnlineTransportSensitiveInfoParameter>
    {
        #region Properties

        private const string DataClassificationsListKeyName = "DataClassificationsList";
        /// <summary>
        /// When nothing is stored, a fresh empty list is returned without being saved, so items
        /// added to that returned list are lost; assign a list to keep it.
        /// </summary>
        public List<ExchangeOnlineDataClassification> DataClassificationsList
        {
            get
            {
                if (ViewState[DataClassificationsListKeyName] == null)
                {
                    return new List<ExchangeOnlineDataClassification>();
                }
                else
                {
                    return ViewState[DataClassificationsListKeyName] as List<ExchangeOnlineDataClassification>;
                }
            }
            set
            {
                ViewState[DataClassificationsListKeyName] = value;
            }
        }

        #endregion

        #region Page Events
        /// <summary>
        /// On the first load, binds the dropdown and gives the Add button and its four range
        /// validators a GUID-based validation group, so several instances on one page validate only
        /// their own fields. The base Page_Load runs afterwards on every request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ddlDataClassification.DataSource = DataClassificationsList;
                ddlDataClassification.DataBind();

                if (GetItems(SelectedState.All).Count == 0)
                {
                    btnDelete.Visible = false;
                }

                string uniqueName = string.Format("{0}-AddNewSensitiveInfo", Guid.NewGuid());
                btnAdd.ValidationGroup = uniqueName;
                valMinCount.ValidationGroup = uniqueName;
                ravMaxCount.ValidationGroup = uniqueName;
                ravMinConfidence.ValidationGroup = uniqueName;
                ravMaxConfidence.ValidationGroup = uniqueName;
            }

            base.Page_Load(sender, e);
        }

        #endregion

        #region Grid Implementation

        protected override GridView Grid
        {
            get
            {
                return gvSensitiveInfoParameters;
            }
        }

        /// <summary>
        /// Names are trimmed and uppercased before a case-insensitive comparison, so " Abc " and
        /// "abc" match.
        /// </summary>
        protected override bool Compare(ExchangeOnlineTransportSensitiveInfoParameter first, ExchangeOnlineTransportSensitiveInfoParameter second)
        {
            return string.Compare(first.Name.ToUpper().Trim(), second.Name.ToUpper().Trim(), true) == 0;
        }

        /// <summary>
        /// Returns null for a row without chkSelect or one that does not match state. Otherwise it
        /// rebuilds the parameter from the Identity data key and the row's literals, so counts and
        /// confidences stay strings exactly as displayed.
        /// </summary>
        protected override ExchangeOnlineTransportSensitiveInfoParameter GetGridItem(GridViewRow row, SelectedState state)
        {
            CheckBox chk = (CheckBox)row.FindControl("chkSelect");
            if (chk == null
                || ((state == SelectedState.Selected) && !chk.Checked)
                || ((state == SelectedState.Unselected) && chk.Checked))
            {
                return null;
            }

            return new ExchangeOnlineTransportSensitiveInfoParameter
            {
                Identity = (string)gvSensitiveInfoParameters.DataKeys[row.RowIndex]["Identity"],
                Name = ((Literal)row.FindControl("litSiName")).Text,
                MinCount = ((Literal)row.FindControl("litSiMinCount")).Text,
                MaxCount = ((Literal)row.FindControl("litSiMaxCount")).Text,
                MinConfidence = ((Literal)row.FindControl("litSiMinConfidence")).Text,
                MaxConfidence = ((Literal)row.FindControl("litSiMaxConfidence")).Text,
            };
        }

        /// <summary>
        /// A null input is treated as an empty list. Delete is shown only when the grid has rows
        /// after the base binding.
        /// </summary>
        public override void SetItems(IEnumerable<ExchangeOnlineTransportSensitiveInfoParameter> items)
        {
            if (items == null)
            {
                items = new List<ExchangeOnlineTransportSensitiveInfoParameter>();
            }

            base.SetItems(items);

            btnDelete.Visible = gvSensitiveInfoParameters.Rows.Count > 0;
            
        }
        #endregion

        #region Events

        /// <summary>
        /// Keeps only the unchecked rows and rebinds them, which also hides Delete once no rows
        /// remain.
        /// </summary>
        protected void btnDelete_Click(object sender, EventArgs e)
        {
            var unselected = GetItems(SelectedState.Unselected);
            SetItems(unselected);
        }

        /// <summary>
        /// Nothing is added when validation fails or no classification is chosen, and the second
        /// case also clears the form. A classification whose Identity is already in the grid is not
        /// added again, but the grid is still rebound and the form cleared. Adding the same
        /// classification twice therefore leaves one row holding the first set of limits.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(ddlDataClassification.SelectedValue))
            {
                ClearForm();
                return;
            }

            var allItems = GetItems(SelectedState.All);

            if (!allItems.Any(x => x.Identity == ddlDataClassification.SelectedValue))
            {
                allItems.Add(new ExchangeOnlineTransportSensitiveInfoParameter
                {
                    Identity = ddlDataClassification.SelectedValue.Trim(),
                    Name = ddlDataClassification.SelectedItem.Text.Trim(),
                    MinCount = txtMinCount.Text.Trim(),
                    MaxCount = txtMaxCount.Text.Trim(),
                    MinConfidence = txtMinConfidence.Text.Trim(),
                    MaxConfidence = txtMaxConfidence.Text.Trim()
                });
            }

            SetItems(allItems);
            ClearForm();
        }

        /// <summary>
        /// Resets the dropdown selection and the four limit fields after each add.
        /// </summary>
        private void ClearForm()
        {
            ddlDataClassification.ClearSelection();
            txtMinCount.Text = string.Empty;
            txtMaxCount.Text = string.Empty;
            txtMinConfidence.Text = string.Empty;
            txtMaxConfidence.Text = string.Empty;
        }

        #endregion
    }
}
