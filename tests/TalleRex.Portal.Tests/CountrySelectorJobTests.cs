using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;
using TalleRex.Portal.Ecommerce.UserControls;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.WebPortal;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The payment profile form's address rules through its own control, with the enterprise server's address pointed
    /// at the stand-in on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class CountrySelectorJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();

        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public CountrySelectorJobTests()
        {
            File.WriteAllText(_settings, File.ReadAllText(Path.Combine(Data, "SiteSettings.config"))
                .Replace("</SiteSettings>", "  <add key=\"EnterpriseServerUrl\" value=\"" + _server.Url + "\" />\n</SiteSettings>"));
            Load(_settings);
        }

        private static void Load(string siteSettings)
        {
            PortalConfiguration.Load(siteSettings, Path.Combine(Data, "ModulesDefinitions.config"), Path.Combine(Data, "Pages.config"));
        }

        public void Dispose()
        {
            _server.Dispose();
            Load(Path.Combine(Data, "SiteSettings.config"));
            File.Delete(_settings);
            HttpContext.Current = null;
        }

        private static T Field<T>(object owner, string name, T value)
        {
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);
            return value;
        }

        [Fact]
        public void ChosenCountryDecidesTheZipPatternAndWhetherTheTypedStateIsRequired()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=Ecommerce&UserID=7", "pid=Ecommerce&UserID=7"), new HttpResponse(new StringWriter()));
            _server.Answers["/esRegionalData/GetAllCountries"] =
                "[{\"Name\":\"Germany\",\"Code\":\"DE\",\"IsStateRequired\":false,\"PostalCodePattern\":\"^\\\\d{5}$\"}," +
                "{\"Name\":\"United States\",\"Code\":\"US\",\"IsStateRequired\":true,\"PostalCodePattern\":\"^\\\\d{5}(-\\\\d{4})?$\"}]";
            _server.Answers["/esRegionalData/GetStatesByCountryCode"] = "[]";

            var profile = new PaymentProfile();
            var country = Field(profile, "country", new CountrySelector());
            var state = Field(profile, "state", new StateSelector());
            var zip = Field(profile, "valRegexZipCode", new RegularExpressionValidator());
            Field(state, "txtState", new TextBox());
            Field(state, "ddlStates", new TalleRex.Portal.SkinControls.BootstrapDropDownList());
            var stateRequired = Field(state, "valReqState", new RequiredFieldValidator());
            Field(state, "valReqStateDropDown", new RequiredFieldValidator());

            country.Country = "US";
            profile.CountrySelectedIndexChanged();
            Assert.Equal("^\\d{5}(-\\d{4})?$", zip.ValidationExpression);
            Assert.True(stateRequired.Enabled);
            Assert.Equal("\"US\"", _server.Bodies[_server.Paths.IndexOf("/esRegionalData/GetStatesByCountryCode")]);

            country.Country = "DE";
            profile.CountrySelectedIndexChanged();
            Assert.Equal("^\\d{5}$", zip.ValidationExpression);
            Assert.False(stateRequired.Enabled);
        }
    }
}
