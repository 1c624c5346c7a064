using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal.Code.UserControls;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    /// <summary>The heading of a mailbox's pages: the account's display name and primary e-mail address.</summary>
    public class MailboxTitle : TalleRexControlBase
    {
        public ExchangeAccount Account { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Account == null) return;
            writer.RenderBeginTag(HtmlTextWriterTag.H3);
            writer.WriteEncodedText(Account.DisplayName ?? Account.AccountName ?? "");
            if (!string.IsNullOrEmpty(Account.PrimaryEmailAddress))
            {
                writer.Write(" <small>");
                writer.WriteEncodedText(Account.PrimaryEmailAddress);
                writer.Write("</small>");
            }
            writer.RenderEndTag();
        }
    }

    /// <summary>The heading of an organization user's pages: the user's display name and sign-in name.</summary>
    public class UserTitle : TalleRexControlBase
    {
        public OrganizationUser User { get; set; }

        // The heading's name where a page sets it without a user (OrganizationUserArchives, for a deleted user).
        public System.Web.UI.WebControls.Literal DisplayName { get; } = new System.Web.UI.WebControls.Literal();

        protected override void Render(HtmlTextWriter writer)
        {
            if (User == null && string.IsNullOrEmpty(DisplayName.Text)) return;
            writer.RenderBeginTag(HtmlTextWriterTag.H3);
            writer.WriteEncodedText(User?.DisplayName ?? User?.AccountName ?? DisplayName.Text ?? "");
            if (User == null) { writer.RenderEndTag(); return; }
            if (!string.IsNullOrEmpty(User.UserPrincipalName))
            {
                writer.Write(" <small>");
                writer.WriteEncodedText(User.UserPrincipalName);
                writer.Write("</small>");
            }
            writer.RenderEndTag();
        }
    }

    /// <summary>
    /// A tab strip of an account's pages: each tab opens its control (key) for the same account; SelectedTab is the
    /// key of the page that shows the strip.
    /// </summary>
    public abstract class AccountTabsBase : TalleRexControlBase
    {
        public string SelectedTab { get; set; }

        protected abstract IEnumerable<KeyValuePair<string, string>> TabKeys { get; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<ul class=\"nav nav-tabs\">");
            foreach (var key in TabKeys)
            {
                var tab = new Tab(key.Key, GetLocalizedString("Tab." + key.Value) ?? key.Value,
                    HostModule.EditUrl("AccountID", PanelRequest.AccountID.ToString(), key.Key,
                        "SpaceID=" + PanelSecurity.PackageId, "ItemID=" + PanelRequest.ItemID));
                writer.Write(string.Equals(tab.Id, SelectedTab, StringComparison.OrdinalIgnoreCase) ? "<li class=\"active\">" : "<li>");
                writer.Write("<a href=\"" + Page.ResolveUrl(tab.Url) + "\">");
                writer.WriteEncodedText(tab.Name ?? tab.Id);
                writer.Write("</a></li>");
            }
            writer.Write("</ul>");
        }
    }

    /// <summary>The tabs of a mailbox: its settings and its rules.</summary>
    public class MailboxTabs : AccountTabsBase
    {
        protected override IEnumerable<KeyValuePair<string, string>> TabKeys => new[]
        {
            new KeyValuePair<string, string>("mailbox_settings", "General"),
            new KeyValuePair<string, string>("mailbox_rules", "Rules"),
        };
    }

    /// <summary>The tabs of a deleted user: the user's page (with its archives).</summary>
    public class DeletedUserTabs : AccountTabsBase
    {
        protected override IEnumerable<KeyValuePair<string, string>> TabKeys => new[]
        {
            new KeyValuePair<string, string>("edit_user", "General"),
        };
    }

    /// <summary>
    /// The support service level of a user being created or imported into the organization in PanelRequest.ItemID:
    /// the levels the organization's quota still allows, with "0" for none; IsServiceLevelRequired says whether the
    /// organization requires one.
    /// </summary>
    public class ServiceLevelSelector : TalleRexControlBase
    {
        private readonly DropDownList _levels = new DropDownList { ID = "ddlServiceLevels", CssClass = "form-control" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_levels);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureChildControls();
            if (!IsPostBack && _levels.Items.Count == 0)
                BindServiceLevels();
        }

        public bool IsServiceLevelRequired => ES.Services.Organizations.CheckIsServiceLevelRequired(PanelRequest.ItemID);

        public int ServiceLevelIdInt
        {
            get
            {
                EnsureChildControls();
                int id;
                return int.TryParse(_levels.SelectedValue, out id) ? id : 0;
            }
        }

        public void BindServiceLevels()
        {
            EnsureChildControls();
            _levels.Items.Clear();
            var stats = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
            foreach (var level in ES.Services.Organizations.GetSupportServiceLevels() ?? new ServiceLevel[0])
            {
                if (OrganizationsHelper.CheckServiceLevelQuota(level, stats.ServiceLevels))
                    _levels.Items.Add(new ListItem(level.LevelName, level.LevelId.ToString()));
            }
            _levels.Items.Insert(0, new ListItem("<Select Service Level>", "0"));
        }
    }
}
