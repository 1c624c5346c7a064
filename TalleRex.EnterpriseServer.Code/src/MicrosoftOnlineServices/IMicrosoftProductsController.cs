/*
 * Declares a three-member contract: read the product list, read the service plans for a string id,
 * and run an import that takes no arguments and returns nothing.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public interface IMicrosoftProductsController
    {
        List<MicrosoftProduct> GetMicrosoftProducts();
        List<MicrosoftProductServicePlan> GetProductServicePlans(string id);
        void ImportMicrosoftProductsFromInternet();
    }
}
