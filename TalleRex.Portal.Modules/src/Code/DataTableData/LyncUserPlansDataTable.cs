/*
 * Lists the Lync user plans of the organization given by the request's ItemID in one unpaged
 * table. Each plan becomes a row with a type icon, a link to the plan page, and a delete command.
 * Users who are not resellers also get a radio input between the link and the delete command for
 * choosing the default plan. Rows therefore have four cells for those users and three for
 * resellers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    public class LyncUserPlansDataTable : PageControlDataTable
    {      
        public PageDataTableModel GetLyncUserPlans(LyncUserPlansFilter filter)
        {            
            // The query uses PanelRequest.ItemID, not the filter, and has no paging, so TotalItems
            // is simply the array length.
            var org = ES.Services.Lync.GetLyncUserPlans(PanelRequest.ItemID);

            var items = org.Select(x =>
            {
                return Map(x, filter);
            }).ToList();
            return new PageDataTableModel(new PageDataTabelPagingModel
                {
                    TotalItems = org.Length
                }, items);
        }

        /// <summary>
        /// Cells are appended in column order, and the column count depends on the logged-in user's
        /// role.
        /// </summary>
        private PageDataTableRowModel Map(LyncUserPlan plan, LyncUserPlansFilter filter)
        {
            var row = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>()
            };

            var planType = new DataTableHelper()
                                .AddImage( GetPlanType(plan.LyncUserPlanType)).Build();

            row.Cells.Add(planType);
            var cell1 = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetPlanDisplayUrl(
                    plan.LyncUserPlanId.ToString(),             
                    filter.Pid,
                    filter.Mid)), x => { x.WithText(plan.LyncUserPlanName); }).Build();

            row.Cells.Add(cell1);

            // Resellers get no default-plan cell, so their rows have three cells instead of four.
            if (PanelSecurity.LoggedUser.Role != UserRole.Reseller)
            {
                // Every row's input uses the key DefaultPlan with the plan id as its value, and
                // the plan whose IsDefault is true is rendered checked.
                var radioCell = new DataTableHelper().AddInput("DefaultPlan", plan.LyncUserPlanId.ToString(),
                    x =>
                    {
                        x.IsChecked(plan.IsDefault)
                        .WithInputType("radio");

                    }).Build();
                row.Cells.Add(radioCell);
            }

            var cell3 =
                new DataTableHelper()
                    .AddRowCommand("DeleteItem", plan.LyncUserPlanId.ToString(),
                        x =>
                        {
                            x
                                .WithImage(
                                    OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")
                                )
                                .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip",
                                    "exchangeserver", filter.Ctl));
                        }).Build();

            row.Cells.Add(cell3);
        
            return row;
        }

        /// <summary>
        /// The int is cast to LyncUserPlanType. LyncServer and LyncOnline both map to
        /// company24.png, and any other value, including ints outside the enum, maps to
        /// admin_16.png.
        /// </summary>
        public string GetPlanType(int planType)
        {
            var image = string.Empty;            
            switch ((LyncUserPlanType)planType)
            {
                case LyncUserPlanType.LyncServer:      
                    image = "company24.png";
                    break;
                case LyncUserPlanType.LyncOnline:
                    image = "company24.png";
                    break;
                default:
                    image = "admin_16.png";
                    break;
            }
            return PortalUtils.GetThemedImage("Exchange/" + image);
        }

        /// <summary>
        /// Builds the link from the control key add_lyncuserplan, the plan id, the current package
        /// id and the request's ItemID.
        /// </summary>
        public string GetPlanDisplayUrl(string LyncUserPlanId, string pid, int mid)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                "add_lyncuserplan", pid, mid, "LyncUserPlanId=" + LyncUserPlanId, "ItemID=" + PanelRequest.ItemID);
        }

        /// <summary>
        /// Returns the attribute text checked for true and an empty string for false.
        /// </summary>
        public string IsChecked(bool val)
        {
            return !val ? "" : "checked";
        }

    }
}
