/*
 * Keeps a shopping cart per cart type in the ASP.NET session and decides whether the signed-in
 * user may override prices. Get is the only way to obtain a CartData, because the constructor is
 * private. Each call to Get stamps the cart with the currently selected user. If that user differs
 * from the one stored, the CurrentUserId setter wipes the cart, so a cart is never carried over
 * from one selected user to another. Clear drops the session entry completely, while ClearCart
 * empties only the product dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.Portal.Ecommerce.Code
{
    /// <summary>
    /// One product line in the cart, either a hosting plan or an add-on, held in the dictionaries
    /// of CartData.
    /// </summary>
    [Serializable]
    public class CartProductInfo
    {
        public int Qty { get; set; }
        public int ExistingPackageId { get; set; }
        /// <summary>
        /// This is true only when Domains is non-null and holds at least one entry; a null list
        /// gives null?.Count, which compares as false.
        /// </summary>
        public bool IsDomain { get { return Domains?.Count > 0; } }
        public int? PriceId { get; set; }
        public bool QtyReadonly { get; set; }
        public ProductOverriddenPrice OverridenPrice { get; set; } = new ProductOverriddenPrice();
        public List<EcAddonDomainInfo> Domains { get; set; } = new List<EcAddonDomainInfo>();
    }

    public class CartData
    {
        private int? _curentUserId = null;
        /// <summary>
        /// The dictionaries are keyed by int; what a key means is decided by the callers that fill
        /// them.
        /// </summary>
        private Dictionary<int, CartProductInfo> _addons = new Dictionary<int, CartProductInfo>();
        private Dictionary<int, CartProductInfo> _hostingPlan = new Dictionary<int, CartProductInfo>();
        private CartData()
        {
        }

        public Dictionary<int, CartProductInfo> Addons
        {
            // If a caller assigns null, the next read creates an empty dictionary, so callers
            // never see a null collection.
            get { return _addons ?? (_addons = new Dictionary<int, CartProductInfo>()); }
            set { _addons = value; }
        }

        public Dictionary<int, CartProductInfo> HostingPlan
        {
            get { return _hostingPlan ?? (_hostingPlan = new Dictionary<int, CartProductInfo>()); }
            set { _hostingPlan = value; }
        }

        public int? HostingPlanPriceId { get; set; }

        public int? ParentSubscriptionId { get; set; }

        public int? PackageId { get; set; }

        public DateTime? MinAzureBillingDate { get; set; }

        public bool IsNewSubscriptionMode { get; set; }
        public int? SelectedSubscriptionSpaceId { get; set; }
        public int? CurrentUserId
        {
            get
            {
                return _curentUserId;
            }
            set
            {
                // This runs only when the user actually changes: for example, a cart filled while
                // user 5 was selected and then read while user 7 is selected loses its plan,
                // add-ons and subscription choices. Assigning the same id again keeps everything.
                if (value != _curentUserId)
                {
                    IsNewSubscriptionMode = false;
                    SelectedSubscriptionSpaceId = null;
                    ParentSubscriptionId = null;
                    HostingPlanPriceId = null;
                    PackageId = null;
                    HostingPlan.Clear();
                    Addons.Clear();
                }
                _curentUserId = value;
            }
        }

        public static CartData Get(CartDataType type)
        {
            // The session key embeds the type, so each CartDataType gets its own independent cart
            // in the same session.
            var result = HttpContext.Current.Session[$"ShoppingCartData_{type}"] as CartData;
            if (result == null)
            {
                HttpContext.Current.Session[$"ShoppingCartData_{type}"] = result = new CartData();
            }
            // This is reassigned on every Get, so switching the selected user between requests
            // resets the cart through the CurrentUserId setter.
            result.CurrentUserId = PanelSecurity.SelectedUserId;
            return result;
        }

        public static void Clear(CartDataType type)
        {
            // Setting the entry to null makes the next Get build a brand-new cart instead of
            // emptying the old one.
            HttpContext.Current.Session[$"ShoppingCartData_{type}"] = null;
        }

        /// <summary>
        /// Only the product collections are emptied; the user id, the subscription ids and the mode
        /// flags stay as they were.
        /// </summary>
        public void ClearCart()
        {
            HostingPlan.Clear();
            Addons.Clear();
        }

        /// <summary>
        /// With no logged user the answer is false. A peer needs the Ecommerce
        /// "price_override_allowed" role access at level All or Set. Anyone else must have the
        /// Administrator role.
        /// </summary>
        public static bool PriceOverrideAllowed()
        {
            if (PanelSecurity.LoggedUser == null)
            {
                return false;
            }
            if (PanelSecurity.LoggedUser.IsPeer)
            {
                RoleAccessType access = Portal.Code.Helpers.PeerRoleHelper.GetRoleAccess("Ecommerce", "price_override_allowed");

                return access == RoleAccessType.All || access == RoleAccessType.Set;
            }
            return PanelSecurity.LoggedUser.Role == UserRole.Administrator;
        }

        /// <summary>
        /// The same rule as price overrides applies, so the two permissions cannot differ.
        /// </summary>
        public static bool SetupFeeOverrideAllowed()
        {
            return PriceOverrideAllowed();
        }
    }
}
