using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Client;

namespace TalleRex.Portal
{
    public static partial class PortalUtils
    {
        /// <summary>
        /// Fills a country list (the licence request and first-login forms) with the enterprise server's countries
        /// (esRegionalData/GetAllCountries, asked without credentials like the country selector): the name shown, the
        /// code as the value when useCodes is set (else the name); the item of selectedValue is selected.
        /// </summary>
        public static void LoadCountriesDropDownList(ListItemCollection items, string selectedValue, bool useCodes)
        {
            var es = new esRegionalData();
            ConfigureEnterpriseServerProxyWithoutAuthData(es);
            foreach (var country in es.GetAllCountries() ?? new TalleRex.EnterpriseServer.Base.RegionalData.Country[0])
            {
                var item = new ListItem(country.Name, useCodes ? country.Code : country.Name);
                item.Selected = item.Value == selectedValue;
                items.Add(item);
            }
        }
    }
}
