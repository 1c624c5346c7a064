using System;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using TalleRex.WebPortal;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The product category editor, the SharePoint Online site-collection pages and the cloud-folders chart endpoint
    /// through the portal's own classes, with the enterprise server's address pointed at the stand-in on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class CatalogJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();

        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public CatalogJobTests()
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

        private void SignedInRequest(string query)
        {
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?" + query, query), new HttpResponse(new StringWriter()));
            HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity("ann"), new string[0]);
            _server.Answers["/esUsers/GetUserByUsername"] = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            _server.Answers["/esUsers/GetUserById"] = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
        }

        private class Upload : TalleRex.Portal.UserControls.ImageUpload
        {
            public Upload() { fileId = new HiddenField(); }
        }

        private class CategoryEditor : TalleRex.Portal.Ecommerce.ProductCategories_Edit
        {
            public CategoryEditor(string name, string description, string parentId)
            {
                txtName = new TextBox { Text = name };
                txtDescription = new TextBox { Text = description };
                imageUpload = new Upload();
                ddlParentId = new DropDownList();
                ddlParentId.Items.Add(new ListItem("-", "0"));
                ddlParentId.Items.Add(new ListItem("Network", "3"));
                ddlParentId.SelectedValue = parentId;
                // A page outside a hosted application, made without its constructor (which reads the site's
                // configuration); with no validators on it, Validate leaves it valid.
                Page = (System.Web.UI.Page)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(System.Web.UI.Page));
                Page.Validate();
            }
        }

        [Fact]
        public void ProductCategoryEditorStoresTheNoParentChoiceAsNoParentAndUpdatesTheCategoryItWasOpenedFor()
        {
            SignedInRequest("pid=Ecommerce&ctl=product_categories_edit&UserID=7");
            _server.Answers["/esEcommerce/CreateEcProductCategory"] = _server.Answers["/esEcommerce/UpdateEcProductCategory"] = null;

            Assert.True(new CategoryEditor("Routers", "Edge devices", "0").Save());

            var create = _server.Paths.IndexOf("/esEcommerce/CreateEcProductCategory");
            Assert.True(create >= 0);
            Assert.Contains("\"Name\":\"Routers\"", _server.Bodies[create]);
            Assert.Contains("\"Description\":\"Edge devices\"", _server.Bodies[create]);
            Assert.Contains("\"ParentId\":null", _server.Bodies[create]);
            Assert.DoesNotContain("/esEcommerce/UpdateEcProductCategory", _server.Paths);

            SignedInRequest("pid=Ecommerce&ctl=product_categories_edit&UserID=7&RecordId=4");

            Assert.True(new CategoryEditor("Switches", "", "3").Save());

            var update = _server.Paths.IndexOf("/esEcommerce/UpdateEcProductCategory");
            Assert.True(update >= 0);
            Assert.Contains("\"Id\":4", _server.Bodies[update]);
            Assert.Contains("\"ParentId\":3", _server.Bodies[update]);
        }

        [Fact]
        public void SiteCollectionsPageSearchesByPrefixAsksForThePageOfItsStartRowAndCountsFromThatAnswer()
        {
            SignedInRequest("pid=SpaceSharePointOnline&ItemID=5");
            _server.Answers["/esSharePointOnline/GetSharePointOnlineSiteCollectionsPaged"] = "{\"TotalRowCount\":57,\"SiteCollections\":[]}";
            var helper = new SharePointOnlineSiteCollectionsHelper();

            helper.GetSharePointSiteCollectionPaged(1, 5, "Url", "team", 20, 40, "Url ASC");

            var body = _server.Bodies[_server.Paths.IndexOf("/esSharePointOnline/GetSharePointOnlineSiteCollectionsPaged")];
            Assert.Contains("\"FilterValue\":\"team%\"", body);
            Assert.Contains("\"PageIndex\":2", body);
            Assert.Contains("\"PageSize\":20", body);
            Assert.Contains("\"organizationId\":5", body);
            Assert.Equal(57, helper.GetSharePointSiteCollectionPagedCount(1, 5, "Url", "team"));
        }

        [Fact]
        public void CloudFoldersChartTotalsTheReportedItemsByCategoryAndSaysSoWhenNothingWasReported()
        {
            SignedInRequest("pid=SpaceExchangeServer&ItemID=5");
            _server.Answers["/esCynedexCloudFolders/GetResourcesData"] =
                "{\"Dimension\":\"GB\",\"Items\":[{\"ResourceCategory\":\"Folders\",\"Value\":12.5},{\"ResourceCategory\":\"Folders\",\"Value\":7.5},{\"ResourceCategory\":\"Personal\",\"Value\":5}]}";
            var chart = new TalleRex.WebPortal.Controllers.CloudFolders.CloudFoldersChartController();

            var answer = Newtonsoft.Json.JsonConvert.SerializeObject(chart.Post(5));

            Assert.Contains("\"itemId\":5", _server.Bodies[_server.Paths.IndexOf("/esCynedexCloudFolders/GetResourcesData")]);
            Assert.Contains("Total: 25 GB", answer);
            Assert.Contains("\"warningMessage\":\"\"", answer);
            Assert.Contains("Personal", answer);

            _server.Answers["/esCynedexCloudFolders/GetResourcesData"] = "{\"Dimension\":\"GB\",\"Items\":[]}";
            answer = Newtonsoft.Json.JsonConvert.SerializeObject(chart.Post(5));

            Assert.Contains("No Consumption Reported during period", answer);
            Assert.Contains("\"config\":null", answer);
        }
    }
}
