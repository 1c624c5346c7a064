/*
 * Edits a list of sensitive-information conditions for a transport rule, each a data
 * classification with optional count and confidence bounds, shown in gvSensitiveInfoParameters.
 * The host stores the available classifications in DataClassificationsList via view state before
 * the first load, and Page_Load binds them to ddlDataClassification. Add and delete read all rows
 * back through GetGridItem, change the list, and rebind it through SetItems from ItemsGridBase,
 * which also toggles the delete button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class TransportRuleSensitiveInfo : ItemsGridBase<TalleRex.Providers.HostedSolution.ExchangeTransportSensitiveInfoParameter>
    {
        private const string DataClassificationsListKeyName = "DataClassificationsList";

        public List<TalleRex.Providers.HostedSolution.ExchangeDataClassification> DataClassificationsList
        {
            get
            {
                // An absent entry yields a fresh empty list that is not stored, so edits to it
                // must be assigned back to persist.
                return this.ViewState[DataClassificationsListKeyName] is null ?
                    new() :
                    this.ViewState[DataClassificationsListKeyName] as List<TalleRex.Providers.HostedSolution.ExchangeDataClassification>;
            }
            set
            {
                this.ViewState[DataClassificationsListKeyName] = value;
            }
        }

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

                // One GUID-based group ties the add button to the count and confidence validators,
                // isolating them from other instances on the page.
                var valGroup = $"{Guid.NewGuid()}-AddNewSensitiveInfo";
                btnAdd.ValidationGroup = valGroup;
                valMinCount.ValidationGroup = valGroup;
                ravMaxCount.ValidationGroup = valGroup;
                ravMinConfidence.ValidationGroup = valGroup;
                ravMaxConfidence.ValidationGroup = valGroup;
            }

            base.Page_Load(sender, e);
        }

        protected override GridView Grid
        {
            get { return gvSensitiveInfoParameters; }
        }

        protected override bool Compare(TalleRex.Providers.HostedSolution.ExchangeTransportSensitiveInfoParameter first, TalleRex.Providers.HostedSolution.ExchangeTransportSensitiveInfoParameter second)
        {
            // Only the trimmed, case-insensitive Name decides equality; the bounds are ignored.
            return string.Compare(first.Name.ToUpper().Trim(), second.Name.ToUpper().Trim(), true) == 0;
        }

        protected override TalleRex.Providers.HostedSolution.ExchangeTransportSensitiveInfoParameter GetGridItem(GridViewRow row, SelectedState state)
        {
            CheckBox chk = (CheckBox)row.FindControl("chkSelect");
            // Rows without chkSelect or not matching state give null; others are rebuilt from the
            // Identity data key and the row literals, with bounds kept as text.
            if (chk is null || (state == SelectedState.Selected && !chk.Checked) || (state == SelectedState.Unselected && chk.Checked))
            {
                return null;
            }

            var item = new TalleRex.Providers.HostedSolution.ExchangeTransportSensitiveInfoParameter();
            item.Identity = (string)gvSensitiveInfoParameters.DataKeys[row.RowIndex]["Identity"];
            item.Name = ((Literal)row.FindControl("litSiName")).Text;
            item.MinCount = ((Literal)row.FindControl("litSiMinCount")).Text;
            item.MaxCount = ((Literal)row.FindControl("litSiMaxCount")).Text;
            item.MinConfidence = ((Literal)row.FindControl("litSiMinConfidence")).Text;
            item.MaxConfidence = ((Literal)row.FindControl("litSiMaxConfidence")).Text;

            return item;
        }

        public override void SetItems(IEnumerable<TalleRex.Providers.HostedSolution.ExchangeTransportSensitiveInfoParameter> items)
        {
            // Null is bound as an empty list.
            if (items is null)
            {
                items = new List<TalleRex.Providers.HostedSolution.ExchangeTransportSensitiveInfoParameter>();
            }

            base.SetItems(items);

            // Evaluated after binding, so the button shows only while rows remain.
            btnDelete.Visible = gvSensitiveInfoParameters.Rows.Count > 0;
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            // Rebinding only the unchecked rows deletes the checked ones.
            var items = GetItems(SelectedState.Unselected);
            SetItems(items);
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            // With no classification chosen, the form is cleared and nothing is added.
            if (string.IsNullOrWhiteSpace(ddlDataClassification.SelectedValue))
            {
                ClearForm();
                return;
            }

            List<TalleRex.Providers.HostedSolution.ExchangeTransportSensitiveInfoParameter> items = GetItems(SelectedState.All);

            // A classification whose Identity is already listed is skipped without notice, yet the
            // list is still rebound and the form cleared; the check compares the untrimmed
            // selected value with stored identities.
            if (!items.Any(x => x.Identity == ddlDataClassification.SelectedValue))
            {
                // Bounds are stored as trimmed text as typed; blank fields stay empty strings.
                items.Add(new TalleRex.Providers.HostedSolution.ExchangeTransportSensitiveInfoParameter()
                {
                    Identity = ddlDataClassification.SelectedValue.Trim(),
                    Name = ddlDataClassification.SelectedItem.Text.Trim(),
                    MinCount = txtMinCount.Text.Trim(),
                    MaxCount = txtMaxCount.Text.Trim(),
                    MinConfidence = txtMinConfidence.Text.Trim(),
                    MaxConfidence = txtMaxConfidence.Text.Trim()
                });
            }

            SetItems(items);

            ClearForm();
        }

        /// <summary>
        /// Resets the dropdown and all four bound fields after every add attempt that passes
        /// validation.
        /// </summary>
        private void ClearForm()
        {
            ddlDataClassification.ClearSelection();
            txtMinCount.Text = string.Empty;
            txtMaxCount.Text = string.Empty;
            txtMinConfidence.Text = string.Empty;
            txtMaxConfidence.Text = string.Empty;
        }
    }
}
