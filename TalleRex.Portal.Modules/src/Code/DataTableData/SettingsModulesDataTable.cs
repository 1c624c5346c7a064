/*
 * Builds one page of an Office 365 offers grid from every offer returned by the enterprise
 * service. Offers are sorted by display name, narrowed by an optional name search and an optional
 * "not available" switch, and then sliced to the requested page. Each offer on that page becomes a
 * row of cells: an edit link, text columns, an add-on icon, availability text, a strip of product
 * icons, and upgrade and delete links. The total is counted after filtering but before slicing, so
 * paging reflects the filtered set. The class holds no state, and each call starts from a fresh
 * service fetch.
 */
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.Extensions;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Portal.Code.DataTableData
{
    public class SettingsModulesDataTable
    {
        /// <summary>
        /// The filter supplies the search text, the availability switch, the first row to return
        /// and the page size. The result pairs the rows of one page with the total number of
        /// matching offers.
        /// </summary>
        public PageDataTableModel GetO365Settings(O365SettingsFilter settings)
        {
            // Sorting happens once, before filtering, and later `Where` and `Skip` calls keep that
            // order, so every page stays in name order.
            var allOffers = ES.Services.MicrosoftOnline.GetO365Offers().OrderBy(offer => offer.DisplayName).ToArray();

            // A null or empty `Query` skips this step, leaving every offer in the list.
            if (!string.IsNullOrEmpty(settings.Query))
            {
                // This is a substring match anywhere in the name, ignoring case. For example,
                // "bus" matches "Office 365 Business".
                allOffers = allOffers.Where(offer => offer.DisplayName.IndexOf(settings.Query, System.StringComparison.InvariantCultureIgnoreCase) > -1)
                    .ToArray();
            }

            // Only the value "on" turns this filter on. Null or any other value keeps both
            // available and unavailable offers.
            if (settings.NotAvailable != null && settings.NotAvailable.EqualsCI("on"))
            {
                allOffers = allOffers.Where(o => o.IsNotAvailableForPurchase).ToArray();
            }

            // The count is taken before `Skip`/`Take`, so it is the size of the whole filtered set
            // and not of the current page.
            var rec = allOffers.Length;

            // `StartRowIndex` rows are skipped, and `PageSize` defaults to 50 when null. For
            // example, with `StartRowIndex` 50 and a null `PageSize`, offers 51 to 100 are
            // returned. A start past the end yields an empty page.
            var retOffers = allOffers.Skip(settings.StartRowIndex)
                .Take(settings.PageSize ?? 50).ToArray(); // paginated lineitems

            // `Map` returns a deferred `Select`, so the row cells are built only when the returned
            // sequence is enumerated.
            var items = Map(retOffers, settings);

            // `Page` is passed through as given rather than derived from `StartRowIndex`. The same
            // default of 50 is used here so the reported page size matches the one used by `Take`.
            var paging = new PageDataTabelPagingModel { TotalItems = rec, Page = settings.Page, PageSize = settings.PageSize ?? 50 };

            return new PageDataTableModel(paging, items);
        }

        /// <summary>
        /// Each offer yields one row. A fresh `DataTableHelper` is created per offer, so icons
        /// never leak from one row into the next.
        /// </summary>
        private IEnumerable<PageDataTableRowModel> Map(IEnumerable<O365Offer> offers, O365SettingsFilter settings)
        {
            return offers.Select(offer =>
            {
                // This helper collects the seven product icons in a fixed order, and all of them
                // go into a single cell built further down.
                var dh = new DataTableHelper();

                // For every product, a blank placeholder is added when the group is absent. The
                // same `HideEmptySet` key is used in both branches, so the slot exists in every
                // row.
                var eo = OrganizationUsersHelper.GetThemedImage("Exchange/blank16.gif");
                var exchange = OrganizationUsersHelper.GetThemedImage("Exchange/exchange_20.png");
                // The group is found by comparing its `Name` with the enum member's text. A null
                // `ResourceGroups` list always falls through to the blank image.
                if (offer.ResourceGroups != null && offer.ResourceGroups.Any(g => g.Name == O365ResourceGroups.ExchangeOnline.ToString()))
                    dh.AddImage(exchange, new System.Action<DataTableImageConfigurationBuilder>(
                    x => x.HideEmptySet(true, nameof(O365ResourceGroups.ExchangeOnline)).WithTooltip("ExchangeOline").WithCssClass("small-image-2")));
                else
                    dh.AddImage(eo, x => x.HideEmptySet(true, nameof(O365ResourceGroups.ExchangeOnline)).WithCssClass("small-image-2"));


                var sk = OrganizationUsersHelper.GetThemedImage("Exchange/blank16.gif");
                var skype = OrganizationUsersHelper.GetThemedImage("Exchange/skype_20.png");
                if (offer.ResourceGroups != null && offer.ResourceGroups.Any(g => g.Name == O365ResourceGroups.SkypeForBusinessOnline.ToString()))
                    dh.AddImage(skype, new System.Action<DataTableImageConfigurationBuilder>(
                    x => x.HideEmptySet(true, nameof(O365ResourceGroups.SkypeForBusinessOnline)).WithTooltip("Skype")
                    .WithCssClass("small-image-2")));
                else
                    dh.AddImage(sk, x => x.HideEmptySet(true, nameof(O365ResourceGroups.SkypeForBusinessOnline)).WithCssClass("small-image-2"));


                var of = OrganizationUsersHelper.GetThemedImage("Exchange/blank16.gif");
                var office1 = OrganizationUsersHelper.GetThemedImage("Exchange/office_20.png");
                var office2 = OrganizationUsersHelper.GetThemedImage("Exchange/office_20.png");
                // `Office365Business` is checked first, so an offer that has both it and
                // `ProfessionalPlus` shows only the `Business` tooltip.
                if (offer.ResourceGroups != null && offer.ResourceGroups.Any(g => g.Name == O365ResourceGroups.Office365Business.ToString()))
                    dh.AddImage(office1, new System.Action<DataTableImageConfigurationBuilder>(
                        x => x.HideEmptySet(true, nameof(O365ResourceGroups.Office365Business))
                        .WithTooltip(nameof(O365ResourceGroups.Office365Business))
                        .WithCssClass("small-image-2")));
                else if (offer.ResourceGroups != null && offer.ResourceGroups.Any(g => g.Name == O365ResourceGroups.Office365ProfessionalPlus.ToString()))
                    dh.AddImage(office2, new System.Action<DataTableImageConfigurationBuilder>(
                        x => x.HideEmptySet(true, nameof(O365ResourceGroups.Office365Business))
                        .WithTooltip(nameof(O365ResourceGroups.Office365ProfessionalPlus))
                        .WithCssClass("small-image-2")));
                else
                    dh.AddImage(of, x => x.HideEmptySet(true, nameof(O365ResourceGroups.Office365Business)).WithCssClass("small-image-2"));


                var sh = OrganizationUsersHelper.GetThemedImage("Exchange/blank16.gif");
                var sharepoint = OrganizationUsersHelper.GetThemedImage("Exchange/sharepoint_20.png");
                if (offer.ResourceGroups != null && offer.ResourceGroups.Any(g => g.Name == O365ResourceGroups.SharePointOnline.ToString()))
                    dh.AddImage(sharepoint, new System.Action<DataTableImageConfigurationBuilder>(
                        x => x.HideEmptySet(true, nameof(O365ResourceGroups.SharePointOnline)).WithTooltip("SharePoint")
                        .WithCssClass("small-image-2")));
                else
                    dh.AddImage(sh, x => x.HideEmptySet(true, nameof(O365ResourceGroups.SharePointOnline)).WithCssClass("small-image-2"));


                var din = OrganizationUsersHelper.GetThemedImage("Exchange/blank16.gif");
                var dynamics = OrganizationUsersHelper.GetThemedImage("Exchange/dynamics_20.png");
                if (offer.ResourceGroups != null && offer.ResourceGroups.Any(g => g.Name == O365ResourceGroups.Dynamics.ToString()))
                    dh.AddImage(dynamics, new System.Action<DataTableImageConfigurationBuilder>(
                        x => x.HideEmptySet(true, nameof(O365ResourceGroups.Dynamics)).WithTooltip("Dynamics")
                        .WithCssClass("small-image-2")));
                else
                    dh.AddImage(din, x => x.HideEmptySet(true, nameof(O365ResourceGroups.Dynamics)).WithCssClass("small-image-2"));


                var vi = OrganizationUsersHelper.GetThemedImage("Exchange/blank16.gif");
                var visio = OrganizationUsersHelper.GetThemedImage("Exchange/visio_20.png");
                if (offer.ResourceGroups != null && offer.ResourceGroups.Any(g => g.Name == O365ResourceGroups.VisioPro.ToString()))
                    dh.AddImage(visio, new System.Action<DataTableImageConfigurationBuilder>(
                        x => x.HideEmptySet(true, nameof(O365ResourceGroups.VisioPro)).WithTooltip("Visio")
                        .WithCssClass("small-image-2")));
                else
                    dh.AddImage(vi, x => x.HideEmptySet(true, nameof(O365ResourceGroups.VisioPro)).WithCssClass("small-image-2"));


                var pr = OrganizationUsersHelper.GetThemedImage("Exchange/blank16.gif");
                var project = OrganizationUsersHelper.GetThemedImage("Exchange/project_20.png");
                if (offer.ResourceGroups != null && offer.ResourceGroups.Any(g => g.Name == O365ResourceGroups.ProjectOnlineProf.ToString()))
                    dh.AddImage(project, new System.Action<DataTableImageConfigurationBuilder>(
                        x => x.HideEmptySet(true, nameof(O365ResourceGroups.ProjectOnlineProf)).WithTooltip("Project")
                        .WithCssClass("small-image-2")));
                else
                    dh.AddImage(pr, x => x.HideEmptySet(true, nameof(O365ResourceGroups.ProjectOnlineProf)).WithCssClass("small-image-2"));

                // The cells are listed in the row's column order. The product-icon strip from `dh`
                // is the seventh cell, placed after the availability text and before the upgrade
                // link.
                return new PageDataTableRowModel
                {
                    Cells = new List<PageDataTableCellModel>
                    {
                        new DataTableHelper().AddJsLink(new System.Action<DataTableJsLinkConfigurationBuilder>(x =>
                            x.WithJsFunc("EditOffer", offer.OfferId)
                            .WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png")).WithTooltip("Edit Office 365 Offer"))).Build(),
                        new DataTableHelper().AddText(offer.DisplayName, null, true).Build(),
                        new DataTableHelper().AddText(offer.OfferUrl, null, true).Build(),
                        new DataTableHelper().AddImage(GetAddonImage(offer.IsAddOn)).Build(),
                        new DataTableHelper().AddText(offer.IsAddOn ? offer.UnitType : "", null, true).Build(),
                        new DataTableHelper().AddText(offer.IsNotAvailableForPurchase ? "No" : "Yes", builder => builder.WithCssClass(offer.IsNotAvailableForPurchase ? "notAvailable" : ""), true).Build(),
                        dh.Build(),
                        new DataTableHelper().AddJsLink(x =>
                            x.WithJsFunc("UpgradeOffer", offer.OfferId)
                            .WithText("Upgrade")
                            .WithTooltip("Upgrade Office 365 Offer"))
                        .Build(),
                        new DataTableHelper().AddJsLink(x => x.WithJsFunc("DeleteOffer", offer.OfferId)
                            .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                            .WithTooltip("Delete Office 365 Offer")).Build()

                    }
                };
            });
        }

        /// <summary>
        /// Returns the themed "enabled" image for add-on offers and a blank image otherwise, so the
        /// add-on column always holds an image.
        /// </summary>
        private string GetAddonImage(bool isAddon)
        {
            var addonImageName = "blank16.gif";
            if (isAddon)
            {
                addonImageName = "enabled.png";
            }

            return PortalUtils.GetThemedImage($"Exchange/{addonImageName}");
        }
    }
}
