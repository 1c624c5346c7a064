/*
 * Tax service client: checks a token and addresses, and prices tax for order items against the
 * customer and nexus addresses. It also lists categories and records an invoice's taxed
 * transaction.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients
{
    public interface ITaxJar
    {
        bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address);

        TaxJarAddress VerifyTaxJarAddress(TaxJarAddress address);

        TaxJarOrderPrice GetTaxForOrder(TaxJarLineItem[] taxItems, TaxJarAddress customerAddress, TaxJarAddress[] nexusAddresses);

        TaxJarCategory[] GetTaxJarCategories();

        void CreateTaxJarOrderTransaction(int invoiceId, DateTime invoiceDate, TaxJarAddress customerAddress, TaxJarLineItem[] taxItems, decimal taxesAmount);
    }
}
