using System;
using System.IO;
using System.Web;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Models.Filters.Documentation.Notes;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The documentation notes grid (TalleRex.Portal.Modules's NotesDataTable) against the enterprise-server stand-in on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class NotesJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public NotesJobTests()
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

        [Fact]
        public void GridAsksForTheSignedInUsersNotesUnlessATagOtherThanTheEntitysOwnIsChosen()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=Notes", "pid=Notes"), new HttpResponse(new StringWriter()));
            HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity("ann"), new string[0]);
            _server.Answers["/esUsers/GetUserByUsername"] = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            _server.Answers["/esUsers/GetUserById"] = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            _server.Answers["/esUsers/GetUserSettings"] = null;
            _server.Answers["/esNotes/GetNotesPaged"] = "{\"Count\":4,\"Items\":[]}";
            var grid = new TalleRex.Portal.Code.DataTableData.Documentation.Notes.NotesDataTable();

            var page = grid.GetNotesPage(new NotesFilter { UserID = 0, TagType = -1, TagTypeId = 1, PageSize = 10 });
            grid.GetNotesPage(new NotesFilter { UserID = 5, TagType = 2, TagTypeId = 1, PageSize = 10 });
            grid.GetNotesPage(new NotesFilter { UserID = 5, TagType = 2, TagTypeId = 4, PageSize = 10 });

            var asked = _server.Bodies.FindAll(b => _server.Paths[_server.Bodies.IndexOf(b)] == "/esNotes/GetNotesPaged");
            Assert.Equal(4, page.Paging.TotalItems);
            Assert.Contains("\"userId\":7", asked[0]);
            Assert.Contains("\"userId\":5", asked[1]);
            Assert.Contains("\"userId\":0", asked[2]);
        }
    }
}
