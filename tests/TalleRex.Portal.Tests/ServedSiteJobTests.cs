using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using TalleRex.Portal.Code.DataTableData;
using TalleRex.WebPortal;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>The served portal's own site definition (041's App_Data), as Default.aspx reads it.</summary>
    [Collection("HttpContext")]
    public class ServedSiteJobTests : IDisposable
    {
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");

        public void Dispose()
        {
            PortalConfiguration.Load(Path.Combine(Data, "SiteSettings.config"), Path.Combine(Data, "ModulesDefinitions.config"), Path.Combine(Data, "Pages.config"));
        }

        [Fact]
        public void PeerRolesScreenIsPlacedAndSignedInUsersLandOffTheLoginPage()
        {
            var appData = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../041_TalleRexPortal/App_Data"));
            PortalConfiguration.Load(Path.Combine(appData, "SiteSettings.config"), Path.Combine(appData, "ModulesDefinitions.config"), Path.Combine(appData, "Pages.config"));

            // The peer-roles grid links each role to the PeerRoles module's editor; the screen itself redirects to pid=PeerRoles.
            var url = PageControlDataTable.EditUrlStat("PeerRoles", "PeerRoles", "PeerRoleID", "1", "edit_peerrole");
            var module = PortalConfiguration.Site.Pages["PeerRoles"].ContentPanes["ContentPane"].Modules[0];
            Assert.Equal("~/Default.aspx?pid=PeerRoles&mid=" + module.ModuleId + "&ctl=edit_peerrole&PeerRoleID=1", url);
            Assert.NotNull(PortalConfiguration.ModuleDefinitions["peerroles"].Controls["edit_peerrole"]);

            // Default.aspx without pid is where the Login screen sends a signed-in user: not the Login page again.
            Assert.NotEqual(PortalConfiguration.SiteSettings["LoginPage"], PortalConfiguration.SiteSettings["DefaultPage"]);
        }

        [Fact]
        public void JournalRulesPageIsClosedToAnonymousVisitors()
        {
            var appData = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../041_TalleRexPortal/App_Data"));
            PortalConfiguration.Load(Path.Combine(appData, "SiteSettings.config"), Path.Combine(appData, "ModulesDefinitions.config"), Path.Combine(appData, "Pages.config"));
            System.Web.HttpContext.Current = null;

            Assert.False(DefaultPage.IsAccessible(PortalConfiguration.Site.Pages["JournalRules"]));
        }

        [Fact]
        public void HostingPlansAndAddonsArePlacedSoTheirGridsLinkToTheirModules()
        {
            var appData = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../041_TalleRexPortal/App_Data"));
            PortalConfiguration.Load(Path.Combine(appData, "SiteSettings.config"), Path.Combine(appData, "ModulesDefinitions.config"), Path.Combine(appData, "Pages.config"));

            var plan = PageControlDataTable.EditUrlStat("HostingPlans", "HostingPlans", "PlanID", "3", "edit_plan");
            var addon = PageControlDataTable.EditUrlStat("HostingAddons", "HostingAddons", "PlanID", "4", "edit_addon");

            Assert.StartsWith("~/Default.aspx?pid=HostingPlans&mid=", plan);
            Assert.StartsWith("~/Default.aspx?pid=HostingAddons&mid=", addon);
            Assert.Equal("userspaces", PortalConfiguration.Site.Pages["Home"].ContentPanes["ContentPane"].Modules[0].ModuleDefinitionID);
        }

        [Fact]
        public void MailboxUserAndSpaceLinksOpenTheControlsThatServeThem()
        {
            var appData = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../041_TalleRexPortal/App_Data"));
            PortalConfiguration.Load(Path.Combine(appData, "SiteSettings.config"), Path.Combine(appData, "ModulesDefinitions.config"), Path.Combine(appData, "Pages.config"));
            var exchange = PortalConfiguration.ModuleDefinitions["ExchangeServer"].Controls;

            // MailboxTabs' General and UserTabs' General pages; the spaces list links to the space's home page.
            Assert.Equal("ExchangeServer/ExchangeMailboxOutOfOffice.ascx", exchange["mailbox_settings"].Src);
            Assert.Equal("ExchangeServer/OrganizationUserArchives.ascx", exchange["edit_user"].Src);
            var spaceHome = PortalUtils.GetSpaceHomePageUrl(7);
            Assert.Equal("~/Default.aspx?pid=SpaceHome&SpaceID=7", spaceHome);
            var module = PortalConfiguration.Site.Pages["SpaceHome"].ContentPanes["ContentPane"].Modules[0];
            Assert.NotNull(PortalConfiguration.ModuleDefinitions[module.ModuleDefinitionID].DefaultControl);
            Assert.NotNull(PortalConfiguration.ModuleDefinitions["Users"].DefaultControl);
        }

        [Fact]
        public void EveryValidatorChecksAnInputOfItsOwnMarkupThatCanBeValidatedAndSaysWhatIsWrongAndEveryButtonAndCheckBoxIsLabelledAndWired()
        {
            // As ASP.NET does on each request: ControlToValidate names a control of the same file whose type declares
            // the value to validate (a ValidationProperty), else the page stops with "cannot be validated". The
            // validator's ErrorMessage is what it and the ValidationSummary show, and a pattern's expression refuses
            // something; a shown button, check box or radio button carries its text.
            var root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../041_TalleRexPortal"));
            var modules = typeof(TalleRex.Portal.UserControls.PasswordControl).Assembly;
            var faults = new System.Collections.Generic.List<string>();
            foreach (var file in Directory.GetFiles(Path.Combine(root, "DesktopModules"), "*.ascx", SearchOption.AllDirectories))
            {
                var text = File.ReadAllText(file);
                foreach (Match v in Regex.Matches(text, "<asp:\\w+Validator [^>]*?\\bID=\"(\\w+)\"[^>]*?ControlToValidate=\"(\\w+)(\\$\\w+)?\""))
                {
                    var tag = Regex.Match(text, "<(\\w+):(\\w+) [^>]*?\\bID=\"" + v.Groups[2].Value + "\"");
                    Type type = null;
                    if (tag.Groups[1].Value == "asp") type = typeof(System.Web.UI.WebControls.TextBox).Assembly.GetType("System.Web.UI.WebControls." + tag.Groups[2].Value);
                    else if (tag.Success)
                    {
                        var prefix = tag.Groups[1].Value;
                        var src = Regex.Match(text, "TagPrefix=\"" + prefix + "\" TagName=\"" + tag.Groups[2].Value + "\" Src=\"~/([^\"]+)\"");
                        type = src.Success
                            ? modules.GetType(Regex.Match(File.ReadAllText(Path.Combine(root, src.Groups[1].Value)), "Inherits=\"([\\w.]+)\"").Groups[1].Value)
                            : Regex.Matches(text, "TagPrefix=\"" + prefix + "\" Namespace=\"([\\w.]+)\"").Cast<Match>()
                                .Select(ns => modules.GetType(ns.Groups[1].Value + "." + tag.Groups[2].Value)).FirstOrDefault(t => t != null);
                    }
                    var validatable = tag.Success && (v.Groups[3].Success || type != null && TypeDescriptor.GetAttributes(type)[typeof(ValidationPropertyAttribute)] != null);
                    if (!validatable) faults.Add(Path.GetFileName(file) + ": " + v.Groups[1].Value + " -> " + v.Groups[2].Value);
                }
                foreach (Match v in Regex.Matches(text, "<asp:\\w+Validator (?:[^>\"']|\"[^\"]*\"|'[^']*')*>"))
                    if (!Regex.IsMatch(v.Value, "\\bErrorMessage=\"[^\"*][^\"]*\"")) faults.Add(Path.GetFileName(file) + ": no message: " + v.Value);
                foreach (Match v in Regex.Matches(text, "<asp:RegularExpressionValidator [^>]*?ValidationExpression=\"([^\"]*)\""))
                    if (Regex.IsMatch("", "^(?:" + v.Groups[1].Value + ")$") && Regex.IsMatch("x y", "^(?:" + v.Groups[1].Value + ")$"))
                        faults.Add(Path.GetFileName(file) + ": checks nothing: " + v.Value);
                // A save panel's buttons do what the code-behind's save handlers do only when the panel names them.
                var codeBehind = modules.GetType(Regex.Match(text, "Inherits=\"([\\w.]+)\"").Groups[1].Value);
                foreach (Match p in Regex.Matches(text, "<tr:ItemButtonPanel [^>]*>"))
                    foreach (var click in new[] { "Save", "SaveExit" })
                        if (!p.Value.Contains(" On" + click + "Click=\"") && codeBehind != null && new[] { "btn" + click + "_Click", "Button" + click + "_Click", "buttonPanel_" + click + "Click" }
                            .Any(name => codeBehind.GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(object), typeof(EventArgs) }, null) != null))
                            faults.Add(Path.GetFileName(file) + ": panel without its " + click + " handler");
                foreach (Match b in Regex.Matches(text, "<(?:\\w+:SimpleButton|asp:Button|asp:CheckBox|asp:RadioButton) (?:[^>\"']|\"[^\"]*\"|'[^']*')*>"))
                    if (!Regex.IsMatch(b.Value, "\\bText=(\"[^\"]+\"|'[^']+')|\\bVisible=\"false\"")) faults.Add(Path.GetFileName(file) + ": no label: " + b.Value);
            }
            Assert.Empty(faults);
        }
    }
}
