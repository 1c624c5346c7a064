using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using TalleRex.Portal.Code.Models.PeerRoles;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// The module grid of the peer role editor: one row per module of each group (PeerRoleHelper.GetModuleGroups),
    /// with View / Edit / Create / Delete boxes ticked as the role grants them. The groups are kept in view state
    /// and the grid is rebuilt from them on a postback, so GetModules answers the boxes as the user left them.
    /// </summary>
    public class PeerRoleModules : UserControl
    {
        private const string GroupsKey = "PeerRoleModuleGroups";
        private readonly List<KeyValuePair<PeerRoleModuleModel, CheckBox[]>> rows = new List<KeyValuePair<PeerRoleModuleModel, CheckBox[]>>();

        public void BindModules(List<PeerRoleModuleGroupModel> groups)
        {
            ViewState[GroupsKey] = JsonConvert.SerializeObject(groups);
            Build(groups);
        }

        public List<PeerRoleModuleModel> GetModules()
        {
            return rows.Select(r => new PeerRoleModuleModel
            {
                Page = r.Key.Page,
                Control = r.Key.Control,
                DisplayName = r.Key.DisplayName,
                AllowView = r.Value[0].Checked,
                AllowEdit = r.Value[1].Checked,
                AllowCreate = r.Value[2].Checked,
                AllowDelete = r.Value[3].Checked
            }).ToList();
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            var json = ViewState[GroupsKey] as string;
            if (json != null)
                Build(JsonConvert.DeserializeObject<List<PeerRoleModuleGroupModel>>(json));
        }

        private void Build(List<PeerRoleModuleGroupModel> groups)
        {
            Controls.Clear();
            rows.Clear();
            var table = new Table { CssClass = "table" };
            int n = 0;
            foreach (var group in groups)
            {
                var head = new TableRow();
                head.Cells.Add(new TableHeaderCell { Text = group.DisplayName, ColumnSpan = 5 });
                table.Rows.Add(head);
                foreach (var module in group.Modules)
                {
                    var row = new TableRow();
                    row.Cells.Add(new TableCell { Text = module.DisplayName });
                    var boxes = new[]
                    {
                        new CheckBox { ID = "v" + n, Text = "View", Checked = module.AllowView },
                        new CheckBox { ID = "e" + n, Text = "Edit", Checked = module.AllowEdit },
                        new CheckBox { ID = "c" + n, Text = "Create", Checked = module.AllowCreate },
                        new CheckBox { ID = "d" + n, Text = "Delete", Checked = module.AllowDelete }
                    };
                    foreach (var box in boxes)
                    {
                        var cell = new TableCell();
                        cell.Controls.Add(box);
                        row.Cells.Add(cell);
                    }
                    table.Rows.Add(row);
                    rows.Add(new KeyValuePair<PeerRoleModuleModel, CheckBox[]>(module, boxes));
                    n++;
                }
            }
            Controls.Add(table);
        }
    }
}
