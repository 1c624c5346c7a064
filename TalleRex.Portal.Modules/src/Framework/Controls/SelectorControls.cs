using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Providers.Base.RemoteDesktopServices;

namespace TalleRex.Portal.Lync.UserControls
{
    /// <summary>
    /// The Skype for Business (Lync) user plan picker of the create-user form: the organization's
    /// plans (esLync/GetLyncUserPlans), the default one first, asked for only where the space holds Lync (the form shows
    /// its Skype section only then); planId is the chosen plan's id ("" when there is none).
    /// </summary>
    public class LyncUserPlanSelector : TalleRexControlBase
    {
        private readonly DropDownList ddlPlan = new DropDownList { ID = "ddlLyncUserPlan", CssClass = "form-control" };

        public string planId
        {
            get { return ddlPlan.SelectedValue; }
            set { ddlPlan.SelectedValue = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(ddlPlan);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsPostBack || PanelRequest.ItemID <= 0
                || !PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId).Groups.ContainsKey(TalleRex.EnterpriseServer.ResourceGroups.Lync))
                return;
            var plans = ES.Services.Lync.GetLyncUserPlans(PanelRequest.ItemID) ?? new TalleRex.Providers.HostedSolution.LyncUserPlan[0];
            foreach (var plan in plans.OrderByDescending(p => p.IsDefault))
                ddlPlan.Items.Add(new ListItem(plan.LyncUserPlanName, plan.LyncUserPlanId.ToString()));
        }
    }
}

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    /// <summary>
    /// The group picker of the create-user form: the account list selector (AccountListSelectorField, whose members
    /// the form sets and reads: distribution lists, online distribution lists, SelectedItems, BindAccounts) under the
    /// name its designer gives it.
    /// </summary>
    public partial class GroupListSelectorField : AccountListSelectorField
    {
    }
}

namespace TalleRex.Portal.RDS.UserControls
{
    /// <summary>
    /// The RDS collection picker of the create-user and create-mailbox forms: a check box list of
    /// the organization's collections (esRemoteDesktopServices/GetRdsCollectionsPaged); GetSelectedCollections gives
    /// the checked ones, which the new user is added to.
    /// </summary>
    public class RDSCollectionSelectorField : TalleRexControlBase
    {
        private readonly CheckBoxList chkCollections = new CheckBoxList { ID = "chkRdsCollections" };

        private RdsCollection[] Collections
        {
            get { return (RdsCollection[])ViewState["Collections"] ?? new RdsCollection[0]; }
            set { ViewState["Collections"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(chkCollections);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsPostBack || PanelRequest.ItemID <= 0)
                return;
            var page = ES.Services.RDS.GetRdsCollectionsPaged(PanelRequest.ItemID, "Name", "", null, 0, int.MaxValue);
            Collections = page?.Collections ?? new RdsCollection[0];
            foreach (var collection in Collections)
                chkCollections.Items.Add(new ListItem(collection.DisplayName ?? collection.Name, collection.Id.ToString()));
        }

        public List<RdsCollection> GetSelectedCollections()
        {
            var ids = chkCollections.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value).ToList();
            return Collections.Where(c => ids.Contains(c.Id.ToString())).ToList();
        }
    }
}
