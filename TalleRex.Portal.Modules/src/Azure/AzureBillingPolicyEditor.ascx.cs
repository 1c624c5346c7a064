/*
 * Edits an Azure billing policy held as one string of twelve positional fields, each followed by a
 * semicolon. The fields are start billing day, default budget, granularity, maximum consumption,
 * warning percentage, admin user name, the exceed and warning alerts, partner type, the
 * collect-additional-subscriptions flag, subscription type and credit interval. Page_Init fills
 * the enum-backed lists before Value can assign their SelectedValue. The getter writes the fields
 * in order and the setter reads them back by index.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.Portal.Azure
{
    public partial class AzureBillingPolicyEditor : System.Web.UI.UserControl
    {
        #region Properties
        public string Value
        {
            get
            {
                // Every field gets a trailing ';', so splitting the result yields thirteen parts
                // with an empty last one. The granularity slot is always written as 1, whatever
                // ddlGranularity shows.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                sb.Append(txtStartBillingDay.Text).Append(";");
                sb.Append(txtBudgetDefault.Text).Append(";");
                sb.Append("1").Append(";"); // 1 - Hourly
                sb.Append(txtMaxConsumptionLimit.Text).Append(";");
                sb.Append(txtWaringPercentage.Text).Append(";");
                sb.Append(txtAdminUsername.Text).Append(";");
                sb.Append(ddlAzureBudgetExceedAlert.SelectedValue).Append(";");
                sb.Append(ddlAzureBudgetWarningAlert.SelectedValue).Append(";");
                sb.Append(ddlPartnerType.SelectedValue).Append(";");
                sb.Append(chkCollectAdditionalSubscriptions.Checked.ToString()).Append(";");
                sb.Append(ddlSubscriptionType.SelectedValue).Append(";");
                sb.Append(txtAzureCreditInterval.Text).Append(";");
                return sb.ToString();
            }
            set
            {
                // Null or empty resets only the start day to 1; other controls keep their current
                // values.
                if (string.IsNullOrEmpty(value))
                {
                    txtStartBillingDay.Text = "1"; 
                    return;
                }
                // Any exception is swallowed, such as a SelectedValue not among the list items or
                // bool.Parse rejecting text. Fields after the failing one are then left unchanged.
                try
                {
                    // Each index is read only when present. For example, "10;200;1" sets start day
                    // 10, budget 200 and granularity 1, unchecks the collect flag and leaves the
                    // rest untouched.
                    string[] values = value.Split(new char[] { ';' }, StringSplitOptions.None);
                    if (values.Length > 0)
                    {
                        txtStartBillingDay.Text = values[0];
                    }
                    if (values.Length > 1)
                    {
                        txtBudgetDefault.Text = values[1];
                    }
                    if (values.Length > 2)
                    {
                        ddlGranularity.SelectedValue = values[2];
                    }
                    if (values.Length > 3)
                    {
                        txtMaxConsumptionLimit.Text = values[3];
                    }
                    if (values.Length > 4)
                    {
                        txtWaringPercentage.Text = values[4];
                    }
                    if (values.Length > 5)
                    {
                        txtAdminUsername.Text = values[5];
                    }
                    if (values.Length > 6)
                    {
                        ddlAzureBudgetExceedAlert.SelectedValue = values[6];
                    }
                    if (values.Length > 7)
                    {
                        ddlAzureBudgetWarningAlert.SelectedValue = values[7];
                    }
                    if (values.Length > 8)
                    {
                        ddlPartnerType.SelectedValue = values[8];
                    }
                    // Unlike the other fields, the flag is always assigned: it becomes false when
                    // position 9 is missing.
                    chkCollectAdditionalSubscriptions.Checked = values.Length>9 && bool.Parse(values[9]);
                    if (values.Length > 10)
                    {
                        ddlSubscriptionType.SelectedValue = values[10];
                    }
                    if (values.Length > 11)
                    {
                        txtAzureCreditInterval.Text = values[11];
                    }
                }
                catch { }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// DataBind fires the DataBinding handlers below, which add the items; this must happen
        /// before Value assigns any selection.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            ddlGranularity.DataBind();
            ddlPartnerType.DataBind();
            ddlSubscriptionType.DataBind();
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        #endregion

        #region Dropdowns

        /// <summary>
        /// Item values are the enum members' integer values and item texts are their names.
        /// </summary>
        protected void ddlGranularity_DataBinding(object sender, EventArgs e)
        {
             ddlGranularity.Items.Add(new ListItem
            {
                Value = ((int) UtilizationGranularity.Daily).ToString(),
                Text = UtilizationGranularity.Daily.ToString()
             });
             ddlGranularity.Items.Add(new ListItem
             {
                 Value = ((int)UtilizationGranularity.Hourly).ToString(),
                 Text = UtilizationGranularity.Hourly.ToString(),
                 Selected = true
             });
        }

        protected void ddlPartnerType_DataBinding(object sender, EventArgs e)
        {
            // CSP is preselected, as is IaaS below.
            ddlPartnerType.Items.Add(new ListItem
            {
                Value = ((int)CloudSolutionPartnerType.CSP).ToString(),
                Text = CloudSolutionPartnerType.CSP.ToString(),
                Selected = true
            });
            ddlPartnerType.Items.Add(new ListItem
            {
                Value = ((int)CloudSolutionPartnerType.Direct).ToString(),
                Text = CloudSolutionPartnerType.Direct.ToString()
            });
        }

        protected void ddlSubscriptionType_DataBinding(object sender, EventArgs e)
        {
            ddlSubscriptionType.Items.Add(new ListItem
            {
                Value = ((int)SubscriptionType.IaaS).ToString(),
                Text = SubscriptionType.IaaS.ToString(),
                Selected = true
            });
            ddlSubscriptionType.Items.Add(new ListItem
            {
                Value = ((int)SubscriptionType.Paas).ToString(),
                Text = SubscriptionType.Paas.ToString()
            });
        }
        #endregion

    }
}
