/*
 * Builds the list of licensable products and their service plans by downloading a public reference
 * article and scraping its first HTML table with regular expressions. Each data row becomes a
 * product, and two of its cells are split into plan entries. Plans are shared across rows through
 * a dictionary keyed by lowercased id, so one plan object links to every product that includes it.
 * Duplicate products and duplicate plans within a product are dropped.
 */
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Azure;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices
{
    public static class MicrosoftProductsService
    {
        private const string ProductsArticleUrl = "https://docs.microsoft.com/en-us/azure/active-directory/enterprise-users/licensing-service-plan-reference";

        public static List<MicrosoftProduct> GetProductsFromInternet()
        {
            var products = new List<MicrosoftProduct>();

            var article = GetProductsArticleContent();

            // table starts
            var match = Regex.Match(article, "<table.*?>([\\s\\S]*?)</table>");

            var rowIndex = 0;
            // rows
            var rows = Regex.Matches(match.Value, "<tr>([\\s\\S]*?)</tr>");
            var servicePlans = new Dictionary<string, MicrosoftServicePlan>();
            foreach (Match row in rows)
            {
                // The first matched row is skipped as the header.
                if (++rowIndex <= 1) continue;
                // cells
                var cells = Regex.Matches(row.Value, "<td>([\\s\\S]*?)</td>");

                var product = new MicrosoftProduct()
                {
                    Name = RemoveTd(cells[0].Value),
                    StringId = RemoveTd(cells[1].Value),
                    Id = RemoveTd(cells[2].Value).ToLower(),
                    MicrosoftProductServicePlans = new List<MicrosoftProductServicePlan>(),
                };

                // Cell 3 holds plan string ids with their ids, and cell 4 holds plan names with
                // the same ids. The names are joined back to the ids by value.
                var servicePlansIds = GetServicePlansValues(RemoveTd(cells[3].Value));
                var servicePlansNames = GetServicePlansValues(RemoveTd(cells[4].Value));

                foreach (var servicePlanId in servicePlansIds)
                {
                    var spId = servicePlanId.Value.ToLower();
                    MicrosoftServicePlan currentServicePlan;
                    if (!servicePlans.ContainsKey(spId))
                    {
                        currentServicePlan = new MicrosoftServicePlan
                        {
                            StringId = servicePlanId.Key,
                            Id = spId,
                            Name = servicePlansNames.FirstOrDefault(n => n.Value.EqualsCI(servicePlanId.Value)).Key,
                        };
                    }
                    else
                    {
                        currentServicePlan = servicePlans[spId];
                    }

                    var carentServicePlanRecord = currentServicePlan;

                    if (!servicePlans.ContainsKey(spId))
                    {
                        // Registers the plan on first sight, so later rows reuse the same object.
                        servicePlans[spId] = carentServicePlanRecord;
                    }

                    var productServicePlan = new MicrosoftProductServicePlan
                    {
                        MicrosoftProduct = product,
                        MicrosoftProductId = product.Id.ToLower(),
                        MicrosoftServicePlanId = spId,
                        MicrosoftServicePlan = currentServicePlan,
                    };

                    // Skips a plan id that appears twice in the same row.
                    if (product.MicrosoftProductServicePlans.All(sp => sp.MicrosoftServicePlanId != productServicePlan.MicrosoftServicePlanId))
                    {
                        product.MicrosoftProductServicePlans.Add(productServicePlan);
                    }
                }

                // For duplicate product ids the first row wins; plans registered from a dropped
                // row stay in the dictionary.
                if (products.All(r => r.Id != product.Id))
                {
                    products.Add(product);
                }
            }

            return products;
        }

        private static string RemoveTd(this string s)
        {
            // Removes only the bare tags, so other markup inside a cell stays in the value.
            return s.Replace("<td>", "").Replace("</td>", "");
        }

        private static List<KeyValuePair<string, string>> GetServicePlansValues(string cell)
        {
            // Example: "PLAN_A (1111)<br/>PLAN_B (2222)" gives [("PLAN_A","1111"),
            // ("PLAN_B","2222")].
            return cell.Split(new[] { "<br>", "<br/>" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id =>
                {
                    // The first piece is the key and the last is the value, so "Name (X) (1111)"
                    // still gives key "Name" and value "1111". An entry without '(' uses the whole
                    // text for both.
                    var parts = id.Split('(');
                    return new KeyValuePair<string, string>(parts.First().Trim(), parts.Last().TrimEnd(')'));
                }).ToList();
        }

        private static string GetProductsArticleContent()
        {
            using var client = new HttpClient();

            // Blocks until the whole response body has been read as a string.
            return client.GetAsync(ProductsArticleUrl).Result.Content.ReadAsStringAsync().Result;
        }
    }
}
