/*
 * Builds a single-page data table of Exchange mailbox plans for the current item. The plans come
 * from the enterprise server service, and Map turns each plan into a row. Each row has a type icon
 * with a link to the plan, an optional radio cell for choosing the default plan, and an optional
 * delete command. The RetentionPolicy flag, read from the control name, is passed to the service
 * call and also hides the default-plan column. AllowDelete is checked once per table, not once per
 * row.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Code.Helpers.Exchange;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TalleRex.Portal.Code.DataTableData
{
    public class ExchangeMailboxPlansDataTable
    {
        public global::TalleRex.WebPortal.Models.PageDataTableModel GetExchangeMailboxPlans()
        {
            // The RetentionPolicy flag is passed straight through to the service, so the same
            // method serves both the plans view and the retention-policy view.
            var data = ES.Services.ExchangeServer.GetExchangeMailboxPlans(PanelRequest.ItemID, RetentionPolicy);

            // A null result counts as zero rows. PageSize equals the count, so every row fits on
            // page 1; for example, 7 plans give TotalItems 7 and PageSize 7.
            var count = data == null ? 0 : data.Length;

            var rows = Map(data);

            return new WebPortal.Models.PageDataTableModel(new WebPortal.Models.PageDataTabelPagingModel
            {
                TotalItems = count,
                Page = 1,
                PageSize = count
            },
            rows);
        }

        private bool RetentionPolicy
        {
            // This is a case-insensitive substring test on the control name; for example,
            // "RetentionPolicyTags" lowers to "retentionpolicytags", which contains the key.
            get { return PanelRequest.Ctl.ToLower().Contains("retentionpolicy"); }
        }

        private IEnumerable<WebPortal.Models.PageDataTableRowModel> Map(global::TalleRex.Providers.HostedSolution.ExchangeMailboxPlan[] table)
        {
            var list = new List<WebPortal.Models.PageDataTableRowModel>();

            // A null array yields an empty row list, which matches the zero count reported by the
            // caller.
            if (table == null) return list;

            // The permission does not depend on the row, so it is evaluated once before the loop.
            bool allowDelete = AllowDelete();

            foreach (var tableRow in table)
            {
                var row = new WebPortal.Models.PageDataTableRowModel();

                // Type
                row.Cells.Add(new DataTableHelper()
                    .AddImage(OrganizationUsersHelper.GetPlanType(tableRow.MailboxPlanType), x => x.WithCssClass("small-image"))
                    .AddLink(OrganizationUsersHelper.GetMailboxPlanDisplayUrl(tableRow.MailboxPlanId), x => x.WithText(tableRow.MailboxPlan))
                    .Build());

                // DefPlan
                if (!RetentionPolicy)
                {
                    // Every row uses the same input name with radio type, so the browser lets only
                    // one plan be selected, and the posted value is that plan's id.
                    row.Cells.Add(new DataTableHelper()
                        .AddInput("DefaultMailboxPlan", tableRow.MailboxPlanId.ToString(),
                            x => x.IsChecked(tableRow.IsDefault)
                            .WithInputType("radio")).Build());
                }

                // Delete
                if (allowDelete)
                {
                    // The command carries the plan id as its argument and asks for confirmation
                    // before it is sent.
                    row.Cells.Add(new DataTableHelper()
                        .AddRowCommand("DeleteItem", tableRow.MailboxPlanId.ToString(),
                            x => x.WithConfirmation("Are you sure you want to delete selected?")
                            .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                            .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", PanelRequest.Ctl))
                            .WithCssClass("small-image")).Build());
                }

                list.Add(row);
            }

            return list;
        }

        private bool AllowDelete()
        {
            var user = PanelSecurity.LoggedUser;
            // Only the User role is restricted here; every other role may always delete.
            if (user.Role == UserRole.User)
            {
                var cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);

                // Deletion is blocked only when the quota exists and its allocated value is not 1;
                // for example, 0 gives false, and a missing quota gives true.
                if (cntx.Quotas.ContainsKey("Exchange2007.EnablePlansEditing")
                    && cntx.Quotas["Exchange2007.EnablePlansEditing"].QuotaAllocatedValue != 1)
                    return false;
            }
            return true;
        }
    }
}
