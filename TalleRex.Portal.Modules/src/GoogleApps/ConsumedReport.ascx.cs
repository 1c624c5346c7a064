/*
 * Consumption report page for an organization: first load shows its ID and the report month, then
 * emits JavaScript variables for item ID, month, admin flag, name and billing period.
 */
using System;
using System.Web;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.GoogleApps
{
    public partial class ConsumedReport : TalleRexModuleBase
    {
        protected void Page_Init(object sender, EventArgs e)
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Organization org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
                litOrganizationName.Text = org.OrganizationId;

                // With no month query value, the current year and month are joined with '-',
                // without zero padding.
                var month = Request["month"] ?? DateTime.Today.Year + "-" + DateTime.Today.Month; ;
                var workDate = PortalUtils.GetWorkDate(month);

                // This text is reused as billingPeriod. String values are JavaScriptStringEncode-d
                // inside quotes, and isAdmin is true only for a case-insensitive "true".
                litMonth.Text = workDate.ToString("yyyy-MMM");

                // register ScriptVariables javascript
                Page.ClientScript.RegisterStartupScript(GetType(), "ConsumedReport",
                    string.Format(@"<script type='text/javascript'>
                    var itemId={0};
                    var month='{1}';
                    var isAdmin={2};
                    var orgName='{3}';
                    var billingPeriod='{4}';
                </script>",
                        PanelRequest.ItemID,
                        HttpUtility.JavaScriptStringEncode(month),
                        string.Equals(Request["isAdmin"], "true", StringComparison.OrdinalIgnoreCase) ? "true" : "false",
                        HttpUtility.JavaScriptStringEncode(org.Name),
                        HttpUtility.JavaScriptStringEncode(litMonth.Text)));
            }
        }
    }
}
