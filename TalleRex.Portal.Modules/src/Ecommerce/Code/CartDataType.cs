using TalleRex.EnterpriseServer;
using System.Web;

namespace TalleRex.Portal.Ecommerce.Code
{
    /// <summary>
    /// Implicit values: General is 0 and ChangeQty is 1.
    /// </summary>
    public enum CartDataType
    {
        General,
        ChangeQty,
        // Subscriptions_Add_Summary clears the cart it read (ChangeQty or General) under these names.
        Qty = ChangeQty,
        New = General
    }
}
