using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.UserControls;

namespace TalleRex.Portal.StorageSpaces.UserControls
{
    /// <summary>
    /// The tabs over the three storage migration wizards (web sites, folders, archiving): one link per wizard to the
    /// hosting module's control of that name.
    /// </summary>
    public class StorageMigrationTabs : TalleRexControlBase
    {
        private readonly Repeater _tabs = new Repeater { ID = "dlTabs" };

        public string SelectedTab { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            _tabs.ItemTemplate = new TabLinkTemplate();
            Controls.Add(_tabs);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            _tabs.DataSource = new List<Tab>
            {
                CreateTab("storage_migration_websites", "Tab.WebSites"),
                CreateTab("storage_migration_folders", "Tab.Folders"),
                CreateTab("storage_migration_archiving", "Tab.Archiving")
            };
            _tabs.DataBind();
        }

        private Tab CreateTab(string id, string text)
        {
            return new Tab(id, GetLocalizedString(text) ?? text, HostModule.EditUrl(id));
        }

        private class TabLinkTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                var link = new HyperLink();
                link.DataBinding += (s, e) =>
                {
                    var tab = (Tab)((RepeaterItem)link.NamingContainer).DataItem;
                    link.Text = tab.Name;
                    link.NavigateUrl = tab.Url;
                };
                container.Controls.Add(link);
            }
        }
    }
}
