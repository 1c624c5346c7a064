/*
 * Wraps a ServerMachineField, passing it the machine list and preselection and exposing its
 * selection and enable switch. Page_Load registers a client SelectAllCheckboxes function once per
 * page and forwards both lists on every load; since Load runs on a parent before its children, the
 * inner field has them before its own Page_Load binds items.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Upgrade;
using System.Web.UI;

namespace TalleRex.Portal
{    
    public partial class ServerMachinesDropDownList : TalleRexControlBase
    {
        /// <summary>
        /// Gets the selected server machines.
        /// </summary>
        public List<ServerMachine> GetSelectedServersMachines
        {
            // Read on demand from the inner field, so it reflects the items restored on the
            // current request.
            get { return ServerMachineField.GetSelectedServerMachines(); }
        }

        public List<ServerMachine> ServerMachines { get; set; }
        public List<string> SelectedServerMachines { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (ViewState["GroupMembersDictionary"] == null)
                ViewState["GroupMembersDictionary"] = new Dictionary<string, List<string>>();

            // The script sets every enabled checkbox under the clicked box's fourth ancestor,
            // other than the box itself, to the box's checked state.
            if (!Page.ClientScript.IsClientScriptBlockRegistered("SelectAllCheckboxes"))
            {
                string script = @"    function SelectAllCheckboxes(box)
                {
		            var state = box.checked;
                    var elm = box.parentElement.parentElement.parentElement.parentElement.getElementsByTagName(""INPUT"");
                    for(i = 0; i < elm.length; i++)
                        if(elm[i].type == ""checkbox"" && elm[i].id != box.id && elm[i].checked != state && !elm[i].disabled)
		                    elm[i].checked = state;
                }";
                Page.ClientScript.RegisterClientScriptBlock(typeof(ServerMachinesDropDownList), "SelectAllCheckboxes", script, true);                
            }

            // These are assigned on postbacks too, because the inner field's list properties are
            // not kept in ViewState.
            ServerMachineField.ServerMachines = ServerMachines;
            ServerMachineField.SelectedServerMachines = SelectedServerMachines;
        }
        public void EnableDdl(bool enable)
        {
            ServerMachineField.EnableDdl(enable);
        }        
    }
}
