/*
 * Builds the Skype Online user plan table for the current item from one service call, with no
 * server-side paging. Each plan becomes a row with a type icon, a link to the plan page, a
 * default-plan radio button and a delete command. The URL and image helpers provide the values
 * placed in those cells.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    public class SkypeOnlineUserPlansDataTable : PageControlDataTable
    {
        public PageDataTableModel GetSkypeOnlineUserPlans(LyncUserPlansFilter filter)
        {
            // Uses PanelRequest.ItemID, not filter.ItemID, to choose whose plans are loaded.
            var loadedData = ES.Services.MicrosoftOnline.GetSkypeOnlineUserPlans(PanelRequest.ItemID);
            var data = loadedData.Select(x => Map(x, filter)).ToList();
            // TotalItems is simply the number of plans loaded, since all of them are in this one
            // model.
            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = loadedData.Length }, data);
        }

        /// <summary>
        /// Adds the cells in display order: type image, name link, default radio, then delete
        /// command.
        /// </summary>
        private PageDataTableRowModel Map(SkypeOnlineUserPlan plan, LyncUserPlansFilter filter)
        {
            var row = new PageDataTableRowModel();
            row.Cells = new List<PageDataTableCellModel>();

            var planImage = new DataTableHelper()
                .AddImage(GetPlanType(plan.PlanType))
                .Build();
            row.Cells.Add(planImage);

            var link = new DataTableHelper()
                .AddLink(VirtualPathUtility.ToAbsolute(GetPlanDisplayUrl(plan.PlanId.ToString(), filter.Pid, filter.Mid)),
                    x =>
                    {
                        x.WithText(plan.PlanName);
                    })
                .Build();
            row.Cells.Add(link);

            // Every row's radio input is named DefaultPlan with the plan id as its value, so the
            // browser allows only one plan to be checked. The checked one is the plan whose
            // IsDefault is true.
            var isDefault = new DataTableHelper()
                .AddInput("DefaultPlan", plan.PlanId.ToString(),
                    x =>
                    {
                        x.IsChecked(plan.IsDefault)
                            .WithInputType("radio");
                    })
                .Build();
            row.Cells.Add(isDefault);

            // Sends the plan id with DeleteItem; no confirmation prompt is attached to this
            // command.
            var commands = new DataTableHelper().AddRowCommand("DeleteItem", plan.PlanId.ToString(),
                x =>
                {
                    x.WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                    .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", filter.Ctl));
                })
                .Build();
            row.Cells.Add(commands);

            return row;
        }

        /// <summary>
        /// Casts the int to LyncUserPlanType. Online and DedicatedLync both give company24.png, and
        /// any other value, including ints with no enum name, gives admin_16.png.
        /// </summary>
        public string GetPlanType(int planType)
        {
            string image;
            switch ((LyncUserPlanType)planType)
            {
                case LyncUserPlanType.Online:
                    image = "company24.png";
                    break;
                case LyncUserPlanType.DedicatedLync:
                    image = "company24.png";
                    break;
                default:
                    image = "admin_16.png";
                    break;
            }
            return PortalUtils.GetThemedImage("Exchange/" + image);
        }

        /// <summary>
        /// Links to the add_skype_online_userplan page with PlanId and the current ItemID, so
        /// existing plans open in that page.
        /// </summary>
        public string GetPlanDisplayUrl(string planId, string pid, int mid)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "add_skype_online_userplan", pid, mid,
                new[] { "PlanId=" + planId, "ItemID=" + PanelRequest.ItemID.ToString() });
        }

        /// <summary>
        /// Returns the HTML attribute word "checked" for true and an empty string for false.
        /// </summary>
        public string IsChecked(bool val)
        {
            return val ? "checked" : string.Empty;
        }
    }
}
