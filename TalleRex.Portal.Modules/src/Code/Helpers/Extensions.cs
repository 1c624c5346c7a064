/*
 * Extension helpers for Web Forms pages: they switch a MultiView to a view by its ID, filter a tab
 * list against a hosting package's group quotas, and add or replace one query-string parameter on
 * a Uri. Tab is the record the quota filter reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using TalleRex.Code;
using System.Web.UI;
using System.Collections;

namespace TalleRex.Portal.Code.Helpers
{
    public static class Extensions
    {
        /// <summary>
        /// The first view whose ID matches exactly (case-sensitive) becomes active; with no match
        /// the active view is left as it was.
        /// </summary>
        public static void SetActiveViewById(this MultiView mv, string viewId)
        {
            foreach (View v in mv.Views)
            {
                if (v.ID.Equals(viewId))
                {
                    mv.SetActiveView(v);
                    return;
                }
            }
        }

        public static IEnumerable<Tab> FilterTabsByHostingPlanQuotas(this List<Tab> tl, int packageId)
        {
            // A tab with no quota is kept; otherwise it stays only if the package has that quota
            // enabled in its resource group. Checks run lazily, on enumeration.
            return tl.Where(t => (String.IsNullOrEmpty(t.Quota) || PackagesHelper.CheckGroupQuotaEnabled(packageId, t.ResourceGroup, t.Quota)));
        }

        public static Uri AddParameter(this Uri url, string paramName, string paramValue)
        {
            var ub = new UriBuilder(url);
            var queryString = HttpUtility.ParseQueryString(ub.Query);
            queryString[paramName] = paramValue;
            ub.Query = queryString.ToString();
            return new Uri(ub.ToString());
        }
    }

    public class Tab
    {
        public int Index { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Quota { get; set; }
        public string ResourceGroup { get; set; }
        public string ResourceKey { get; set; }
        public string ViewId { get; set; }
    }
}
