using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    /// <summary>
    /// A country picked from the enterprise server's list (by its code). A code the list does not hold (a value
    /// stored before) is kept as an item of its own, so that it reads back unchanged.
    /// </summary>
    public partial class CountrySelector : UserControl
    {
        private readonly DropDownList _country = new DropDownList { ID = "ddlCountry", CssClass = "form-control" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_country);
            _country.Items.Add(new ListItem("", ""));
            foreach (var country in ES.Services.RegionalDataNoSecure.GetAllCountries() ?? new Country[0])
                _country.Items.Add(new ListItem(country.Name, country.Code));
        }

        public string Country
        {
            get { EnsureChildControls(); return _country.SelectedValue; }
            set
            {
                EnsureChildControls();
                if (!string.IsNullOrEmpty(value) && _country.Items.FindByValue(value) == null)
                    _country.Items.Add(new ListItem(value, value));
                Utils.SelectListItem(_country, value);
            }
        }
    }
}
