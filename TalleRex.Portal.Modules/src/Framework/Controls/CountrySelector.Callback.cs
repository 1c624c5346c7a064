using System;
using System.Linq;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    /// <summary>
    /// What the address forms (PaymentProfile) ask of the country picker: a callback run when another country is
    /// chosen (the list then posts back at once) and for the country first shown, the chosen country's state and postal-code rules from the
    /// enterprise server's country list, the value shown on the first load (EditModeValue, as StateSelector) and the
    /// validation group of the postback.
    /// </summary>
    public partial class CountrySelector
    {
        private Action _selectedIndexChangedCallback;

        public Action SelectedIndexChangedCallback
        {
            get { return _selectedIndexChangedCallback; }
            set
            {
                _selectedIndexChangedCallback = value;
                _country.AutoPostBack = value != null;
            }
        }

        public string EditModeValue { get; set; }

        public string ValidationGroup
        {
            get { return _country.ValidationGroup; }
            set { _country.ValidationGroup = value; }
        }

        public bool IsStateRequired
        {
            get { return SelectedCountry != null && SelectedCountry.IsStateRequired; }
        }

        public string PostalCodePattern
        {
            get { return SelectedCountry != null ? SelectedCountry.PostalCodePattern : null; }
        }

        private Country SelectedCountry
        {
            get
            {
                var code = Country;
                return string.IsNullOrEmpty(code) ? null
                    : (ES.Services.RegionalDataNoSecure.GetAllCountries() ?? new Country[0]).FirstOrDefault(c => c.Code == code);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
            _country.SelectedIndexChanged += (sender, args) => _selectedIndexChangedCallback?.Invoke();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsPostBack)
                return;
            if (!string.IsNullOrEmpty(EditModeValue))
                Country = EditModeValue;
            // The first shown country counts as chosen: the form fits its state list and rules to it.
            if (!string.IsNullOrEmpty(Country))
                _selectedIndexChangedCallback?.Invoke();
        }
    }
}
