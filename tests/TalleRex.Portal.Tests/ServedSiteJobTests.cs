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
    /// <summary>The served portal's own site definition (TalleRex.Portal.Modules's App_Data), as Default.aspx reads it.</summary>
    [Collection("HttpContext")]
    public class ServedSiteJobTests : IDisposable
    {
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");

        public void Dispose()
        {
            System.Web.HttpContext.Current = null;
            PortalConfiguration.Load(Path.Combine(Data, "SiteSettings.config"), Path.Combine(Data, "ModulesDefinitions.config"), Path.Combine(Data, "Pages.config"));
        }

        [Fact]
        public void PeerRolesScreenIsPlacedAndSignedInUsersLandOffTheLoginPage()
        {
            var appData = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../TalleRex.Portal.Modules/App_Data"));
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
        public void PeerRoleEditorOffersTheSitesConfigurationAndReportingPages()
        {
            var appData = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../TalleRex.Portal.Modules/App_Data"));
            var settings = Path.GetTempFileName();
            using (var server = new EnterpriseServerStandIn())
            {
                File.WriteAllText(settings, File.ReadAllText(Path.Combine(appData, "SiteSettings.config")).Replace("http://127.0.0.1:9002", server.Url));
                PortalConfiguration.Load(settings, Path.Combine(appData, "ModulesDefinitions.config"), Path.Combine(appData, "Pages.config"));
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
                System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=PeerRoles", "pid=PeerRoles"), new System.Web.HttpResponse(new StringWriter()));
                System.Web.HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity("ann"), new string[0]);
                server.Answers["/esUsers/GetUserByUsername"] = server.Answers["/esUsers/GetUserById"] = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";

                var pages = TalleRex.Portal.Code.Helpers.PeerRoleHelper.GetModuleGroups().SelectMany(g => g.Modules).Select(m => m.Page).ToList();

                Assert.Contains("SystemSettings", pages);
                Assert.Contains("BackupReport", pages);
            }
            File.Delete(settings);
        }

        [Fact]
        public void JournalRulesPageIsClosedToAnonymousVisitors()
        {
            var appData = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../TalleRex.Portal.Modules/App_Data"));
            PortalConfiguration.Load(Path.Combine(appData, "SiteSettings.config"), Path.Combine(appData, "ModulesDefinitions.config"), Path.Combine(appData, "Pages.config"));
            System.Web.HttpContext.Current = null;

            Assert.False(DefaultPage.IsAccessible(PortalConfiguration.Site.Pages["JournalRules"]));
        }

        [Fact]
        public void HostingPlansAndAddonsArePlacedSoTheirGridsLinkToTheirModules()
        {
            var appData = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../TalleRex.Portal.Modules/App_Data"));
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
            var appData = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../TalleRex.Portal.Modules/App_Data"));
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
        public void EveryControlKeyTheCodeLinksToHasAModuleEntryOrIsNamedInTheReadme()
        {
            // Each entry's control stands; each key of EditUrl (any argument; EditUrlStat's fifth), of a tab and of a
            // "ctl=" link has an entry.
            var root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            var controls = System.Xml.Linq.XDocument.Load(Path.Combine(root, "TalleRex.Portal.Modules/App_Data/ModulesDefinitions.config")).Descendants("Control").ToList();
            var known = new System.Collections.Generic.HashSet<string>(controls.Select(c => (string)c.Attribute("key")));
            var faults = new System.Collections.Generic.SortedSet<string>(controls.Select(c => (string)c.Attribute("src"))
                .Where(src => !File.Exists(Path.Combine(root, "TalleRex.Portal.Modules/DesktopModules", src))));
            var readme = File.ReadAllText(Path.Combine(root, "README.md"));
            var section = Regex.Match(readme, "## Portal control keys without a control\n(?:.|\n)*?(?=\n## )").Value;
            known.UnionWith(Regex.Matches(section, "`(\\w+)`").Cast<Match>().Select(m => m.Groups[1].Value));
            foreach (var file in new[] { "TalleRex.Portal.Modules", "TalleRex.WebPortal" }.SelectMany(d => Directory.GetFiles(Path.Combine(root, d), "*.*", SearchOption.AllDirectories))
                .Where(f => f.EndsWith(".cs") || f.EndsWith(".ascx")))
            {
                var text = File.ReadAllText(file);
                var keys = Regex.Matches(text, "ctl=([a-z]\\w*)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
                foreach (Match call in Regex.Matches(text, "\\b(EditUrlStat|EditUrl|NavigateURL|CreateTab)\\s*\\("))
                {
                    var args = Arguments(text, call.Index + call.Length);
                    var scope = call.Groups[1].Value != "EditUrlStat" ? string.Join(",", args) : args.Count > 4 ? args[4] : "";
                    keys.AddRange(Regex.Matches(scope, "(?<!\\[)\"([a-z][a-z0-9_]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
                }
                foreach (var key in keys.Where(k => !known.Contains(k)))
                    faults.Add(key + " (" + Path.GetFileName(file) + ")");
            }
            Assert.Empty(faults);
        }

        /// <summary>The top-level arguments of the call whose list starts at start (just after its parenthesis).</summary>
        private static System.Collections.Generic.List<string> Arguments(string text, int start)
        {
            var args = new System.Collections.Generic.List<string>();
            int depth = 0, from = start;
            for (var i = start; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '"')
                {
                    while (++i < text.Length && text[i] != '"') if (text[i] == '\\') i++;
                }
                else if (c == '(' || c == '[' || c == '{') depth++;
                else if ((c == ')' || c == ']' || c == '}') && depth-- == 0) { args.Add(text.Substring(from, i - from)); break; }
                else if (c == ',' && depth == 0) { args.Add(text.Substring(from, i - from)); from = i + 1; }
            }
            return args;
        }

        /// <summary>
        /// The code of each class of the portal's src (namespace.Name: its parts in all files, each up to the next
        /// class of its file); the classes that a designer part declares are added to designed.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> CodeByClass(string root, System.Collections.Generic.ISet<string> designed)
        {
            var code = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var file in Directory.GetFiles(Path.Combine(root, "src"), "*.cs", SearchOption.AllDirectories))
            {
                var text = File.ReadAllText(file);
                var classes = Regex.Matches(text, "^(?: {4}|\\t)?(?:(?:public|internal|abstract|sealed|static|partial)\\s+)*class\\s+(\\w+)", RegexOptions.Multiline).Cast<Match>().ToList();
                for (var i = 0; i < classes.Count; i++)
                {
                    var ns = Regex.Matches(text.Substring(0, classes[i].Index), "^\\s*namespace\\s+([\\w.]+)", RegexOptions.Multiline).Cast<Match>().LastOrDefault();
                    var name = ns?.Groups[1].Value + "." + classes[i].Groups[1].Value;
                    var body = text.Substring(classes[i].Index, (i + 1 < classes.Count ? classes[i + 1].Index : text.Length) - classes[i].Index);
                    code[name] = (code.TryGetValue(name, out var other) ? other : "") + body;
                    if (file.EndsWith(".designer.cs", StringComparison.OrdinalIgnoreCase)) designed.Add(name);
                }
            }
            return code;
        }

        /// <summary>The line (from 1) of a text on which the index stands.</summary>
        private static int LineOf(string text, int index) => text.Take(index).Count(c => c == '\n') + 1;

        /// <summary>
        /// The keys that each one-argument call of method in body passes, but not where "??" gives a fallback: each
        /// whole literal of the argument (not one joined with "+" or inside a call), and each interpolated one whose
        /// holes are enum members of type, with each of their names.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<string> KeysPassed(string body, string method, Type type)
        {
            foreach (Match call in Regex.Matches(body, "(?<![\\w.])(?:this\\.|base\\.)?" + method + "\\("))
            {
                var args = Arguments(body, call.Index + call.Length);
                if (args.Count != 1 || Regex.IsMatch(body.Substring(call.Index + call.Length + args[0].Length + 1), "^\\s*\\?\\?")) continue;
                var flat = Regex.Replace(args[0], "\\w\\s*\\((?:[^()]|\\([^()]*\\))*\\)", "");
                foreach (Match literal in Regex.Matches(flat, "(\\$?)\"((?:[^\"\\\\]|\\\\.)*)\""))
                {
                    if (Regex.IsMatch(flat.Substring(0, literal.Index), "\\+\\s*$") || Regex.IsMatch(flat.Substring(literal.Index + literal.Length), "^\\s*\\+")) continue;
                    System.Collections.Generic.IEnumerable<string> keys = new[] { literal.Groups[2].Value };
                    foreach (Match hole in Regex.Matches(literal.Groups[1].Length > 0 ? literal.Groups[2].Value : "", "\\{(\\w+)\\}"))
                    {
                        var member = type?.GetMember(hole.Groups[1].Value, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy).FirstOrDefault();
                        var kind = (member as System.Reflection.PropertyInfo)?.PropertyType ?? (member as System.Reflection.FieldInfo)?.FieldType;
                        keys = kind != null && kind.IsEnum ? keys.SelectMany(k => Enum.GetNames(kind).Select(n => k.Replace(hole.Value, n))).ToList() : new string[0];
                    }
                    foreach (var key in keys.Where(k => literal.Groups[1].Length == 0 || !k.Contains("{")))
                        yield return key;
                }
            }
        }

        [Fact]
        public void EveryValidatorChecksAnInputOfItsOwnMarkupThatCanBeValidatedAndSaysWhatIsWrongAndEveryButtonAndCheckBoxIsLabelledAndWired()
        {
            // As ASP.NET does on each request: ControlToValidate names a control of the same file whose type declares
            // the value to validate (a ValidationProperty), else the page stops with "cannot be validated". The
            // validator's ErrorMessage is what it and the ValidationSummary show, and a pattern's expression refuses
            // something; a shown button, check box or radio button carries its text; a tag picker names the tag type
            // it lists. A link or button that posts or leads somewhere (OnClick, NavigateUrl, or a URL its code sets)
            // shows words: its text, icon, resource or content, or a text its code sets (hidden popup and file-dialog
            // targets aside).
            // A code-behind handler (object, EventArgs) named after an unwired control of the markup (its ID, or the ID's
            // type prefix with its first or last word: btnAddSmartHost_Click for btnAddSmtp) runs only when an attribute
            // or a += of the code names it.
            var root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../TalleRex.Portal.Modules"));
            var modules = typeof(TalleRex.Portal.UserControls.PasswordControl).Assembly;
            var faults = new System.Collections.Generic.List<string>();
            var code = CodeByClass(root, new System.Collections.Generic.HashSet<string>());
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
                foreach (Match t in Regex.Matches(text, "<uc:TagSelector [^>]*>"))
                    if (!t.Value.Contains(" TagType=\"")) faults.Add(Path.GetFileName(file) + ": no tag type: " + t.Value);
                var ownCode = codeBehind != null && code.TryGetValue(codeBehind.FullName, out var own) ? own : "";
                foreach (Match c in Regex.Matches(text, "<(asp:LinkButton|asp:Button|\\w+:SimpleButton|asp:HyperLink) ((?:[^>\"']|\"[^\"]*\"|'[^']*')*?)(?:/>|>([\\s\\S]*?)</\\1>)"))
                {
                    var id = Regex.Match(c.Groups[2].Value, "\\bID=\"(\\w+)\"").Groups[1].Value;
                    Func<string, bool> codeSets = property => id != "" && Regex.IsMatch(ownCode, "(?<![\\w.])(?:this\\.)?" + id + "\\." + property + "\\s*=(?!=)");
                    if (Regex.IsMatch(c.Groups[2].Value, "\\b(?:OnClick|NavigateUrl)=\"[^\"]") || codeSets("NavigateUrl"))
                        if (!Regex.IsMatch(c.Groups[2].Value, "\\b(?:Text|Icon|ImageUrl)=(?:\"[^\"]|'[^'])|meta:resourcekey=") && c.Groups[3].Value.Trim() == "" && !codeSets("Text")
                            && !Regex.IsMatch(id, "^(?:updateModal|imageUpload1|offerImportFile1|FakeModalPopupTarget)$|Fake$|_fake$"))
                            faults.Add(Path.GetFileName(file) + ":" + LineOf(text, c.Index) + " says nothing: " + id);
                }
                // ldftn (FE 06) takes a method's address for a delegate, as "x.Click += Handler" compiles.
                var classes = codeBehind == null ? new Type[0] : new[] { codeBehind }.Concat(codeBehind.GetNestedTypes(System.Reflection.BindingFlags.NonPublic)).ToArray();
                var methods = classes.SelectMany(c => c.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)).ToList();
                var delegated = methods.Where(m => m.DeclaringType.Assembly == modules).Select(m => m.GetMethodBody()?.GetILAsByteArray()).Where(il => il != null).SelectMany(il => Enumerable.Range(0, Math.Max(0, il.Length - 5)).Where(i => il[i] == 0xFE && il[i + 1] == 0x06)
                    .Select(i => { try { return modules.ManifestModule.ResolveMethod(BitConverter.ToInt32(il, i + 2)).Name; } catch (Exception) { return null; } })).ToList();
                Func<string, string[]> words = name => Regex.Matches(name, "^[a-z]+|[A-Z]?[a-z]+|[A-Z]+(?![a-z])|\\d+").Cast<Match>().Select(w => w.Value.ToLowerInvariant()).ToArray();
                var unwired = Regex.Matches(text, "<\\w+:\\w+ (?:[^>\"']|\"[^\"]*\"|'[^']*')*>").Cast<Match>().Where(c => !Regex.IsMatch(c.Value, "\\bOn\\w+=\"")).Select(c => Regex.Match(c.Value, "\\bID=\"(\\w+)\"").Groups[1].Value).Where(id => id != "").ToList();
                foreach (var handler in methods.Where(m => m.ReturnType == typeof(void) && m.Name.Contains("_") && m.GetParameters().Length == 2 && m.GetParameters()[0].ParameterType == typeof(object)
                    && typeof(EventArgs).IsAssignableFrom(m.GetParameters()[1].ParameterType) && m.GetMethodBody()?.GetILAsByteArray().Length > 2 && !text.Contains("=\"" + m.Name + "\"") && !delegated.Contains(m.Name)))
                {
                    var named = handler.Name.Substring(0, handler.Name.LastIndexOf('_'));
                    var a = words(named);
                    foreach (var id in unwired.Where(id => id.Equals(named, StringComparison.OrdinalIgnoreCase) || char.IsLower(named[0]) && char.IsLower(id[0])
                        && words(id) is var b && a.Length > 1 && b.Length > 1 && a[0] == b[0] && (a[1] == b[1] || a.Last() == b.Last())))
                        faults.Add(Path.GetFileName(file) + ": " + handler.Name + " is wired to nothing, while " + id + " has no handler");
                }
            }
            Assert.Empty(faults);
        }

        [Fact]
        public void EveryResourceKeyTheCodeReadsStandsOnceWhereItIsLookedUpAndEachMarkupParsesPlacesMarkupControlsByTheirAscxAndFillsWhatItsCodeShowsOrHides()
        {
            // A control's GetLocalizedString (and GetLocalResourceObject) reads only the App_LocalResources file of
            // the .ascx being run: each literal key of its code-behind (in whatever expression), and of the base
            // classes of this assembly it derives from (their calls run against the derived .ascx), stands there
            // unless the call falls back with "??", as does each meta:resourcekey of its markup; a module title
            // (GetLocalizedModuleTitle, ModuleTitleName) is the shared "ModuleTitle.KEY". ASP.NET refuses a tag that
            // gives an attribute twice, and a .resx that gives a name twice. A control whose children its markup
            // builds (an .ascx inherits it, or a designer part declares them) has them only when placed by its .ascx
            // (Register Src), not by its namespace. A container that the code shows or hides holds its controls, unless
            // the code fills it (Controls.Add, InnerText, InnerHtml). A screen's heading (locTitle) reads its words,
            // not "Title", from its Text or from the resource that gives it. A container that the code only ever shows
            // (each X.Visible it sets, alone or in a chain, is "= true") starts hidden, or it shows on every path.
            // A Repeater or DataList that the code binds (DataSource, DataBind) has an ItemTemplate, else it renders nothing.
            // A command that a grid's RowCommand handler in the code takes (CommandName == "X", case "X":) is sent by a
            // control of its markup (CommandName="X"), or the handler is the row command of a data table there, whose
            // rows carry their commands.
            var root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../TalleRex.Portal.Modules"));
            var modules = typeof(TalleRex.Portal.UserControls.PasswordControl).Assembly;
            var markupBuilt = new System.Collections.Generic.HashSet<string>();
            var code = CodeByClass(root, markupBuilt);
            var markup = Directory.GetFiles(root, "*.as?x", SearchOption.AllDirectories).Where(f => (f.EndsWith(".ascx") || f.EndsWith(".aspx")) && !f.Contains("/bin/") && !f.Contains("/obj/")).ToList();
            markupBuilt.UnionWith(markup.Where(f => f.EndsWith(".ascx")).Select(f => Regex.Match(File.ReadAllText(f), "Inherits=\"([\\w.]+)\"").Groups[1].Value));
            var faults = new System.Collections.Generic.SortedSet<string>();
            // Each .resx of the site, read once: its entries and the names they give, in order.
            var entries = Directory.GetFiles(root, "*.resx", SearchOption.AllDirectories).Where(f => !f.Contains("/bin/") && !f.Contains("/obj/"))
                .ToDictionary(f => f, f => System.Xml.Linq.XDocument.Load(f).Root.Elements("data").ToList());
            var resources = entries.ToDictionary(p => p.Key, p => p.Value.Select(d => (string)d.Attribute("name")).ToList());
            var shared = resources[Path.Combine(root, "App_GlobalResources/TalleRex_Shared.resx")];
            foreach (var pair in code)
                foreach (var key in KeysPassed(pair.Value, "(?:DefaultPage\\.)?(?:GetLocalizedModuleTitle|ModuleTitleName)", modules.GetType(pair.Key)))
                    if (!shared.Contains("ModuleTitle." + key)) faults.Add("App_GlobalResources: no resource ModuleTitle." + key + " (" + pair.Key + ")");
            foreach (var pair in resources)
                foreach (var twice in pair.Value.Where((n, i) => pair.Value.IndexOf(n) != i).Distinct())
                    faults.Add(pair.Key.Substring(root.Length + 1) + ": " + twice + " twice");
            foreach (var file in markup)
            {
                var text = File.ReadAllText(file);
                var name = file.Substring(root.Length + 1);
                var resx = Path.Combine(Path.GetDirectoryName(file), "App_LocalResources", Path.GetFileName(file) + ".resx");
                var held = resources.TryGetValue(resx, out var given) ? given : new System.Collections.Generic.List<string>();
                var inherits = Regex.Match(text, "Inherits=\"([\\w.]+)\"");
                var shownOrHidden = new System.Collections.Generic.HashSet<string>();
                var filledByCode = new System.Collections.Generic.HashSet<string>();
                var hiddenByCode = new System.Collections.Generic.HashSet<string>();
                var bound = new System.Collections.Generic.HashSet<string>();
                var commands = new System.Collections.Generic.List<(string Handler, string Name)>();
                for (var type = inherits.Success ? modules.GetType(inherits.Groups[1].Value) : null; type != null && type.Assembly == modules; type = type.BaseType)
                {
                    var body = code.TryGetValue(type.FullName, out var found) ? found : "";
                    foreach (var key in KeysPassed(body, "(?:GetLocalizedString|GetLocalResourceObject)", type))
                        if (!held.Contains(key)) faults.Add(name + ": no resource " + key + " (" + type.Name + ")");
                    shownOrHidden.UnionWith(Regex.Matches(body, "(?<![\\w.])(?:this\\.)?(\\w+)\\.Visible\\s*=(?!=)").Cast<Match>().Select(m => m.Groups[1].Value));
                    hiddenByCode.UnionWith(Regex.Matches(body, "(?<![\\w.])(?:this\\.)?(\\w+)\\.Visible\\s*=(?!=)(?!(?:\\s*(?:this\\.)?\\w+\\.Visible\\s*=(?!=))*\\s*true\\s*;)").Cast<Match>().Select(m => m.Groups[1].Value));
                    filledByCode.UnionWith(Regex.Matches(body, "(?<![\\w.])(?:this\\.)?(\\w+)\\.(?:Controls\\.Add|InnerText\\s*=|InnerHtml\\s*=)").Cast<Match>().Select(m => m.Groups[1].Value));
                    bound.UnionWith(Regex.Matches(body, "(?<![\\w.])(?:this\\.)?(\\w+)\\.(?:DataSource\\s*=(?!=)|DataBind\\(\\))").Cast<Match>().Select(m => m.Groups[1].Value));
                    foreach (Match handler in Regex.Matches(body, "\\bvoid\\s+(\\w*RowCommand)\\s*\\((?![^)]*(?:Repeater|DataList)CommandEventArgs)[^)]*\\)\\s*\\{"))
                    {
                        var end = handler.Index + handler.Length;
                        for (var depth = 1; depth > 0 && end < body.Length; end++) depth += body[end] == '{' ? 1 : body[end] == '}' ? -1 : 0;
                        commands.AddRange(Regex.Matches(body.Substring(handler.Index, end - handler.Index), "CommandName\\s*[!=]=\\s*@?\"(\\w+)\"|case\\s+\"(\\w+)\"\\s*:").Cast<Match>()
                            .Select(m => (handler.Groups[1].Value, m.Groups[1].Value + m.Groups[2].Value)));
                    }
                }
                foreach (var command in commands.Distinct())
                    if (!text.Contains("CommandName=\"" + command.Name + "\"") && !Regex.IsMatch(text, "<uc:CynedexDataTable [^>]*\\bOnRowCommand=\"" + command.Handler + "\""))
                        faults.Add(name + ": " + command.Handler + " takes " + command.Name + ", which no control of its markup sends");
                foreach (Match box in Regex.Matches(text, "<(div|tr|asp:Panel|asp:PlaceHolder)(?=[\\s/>])((?:[^>\"']|\"[^\"]*\"|'[^']*')*)>", RegexOptions.IgnoreCase))
                {
                    var id = Regex.Match(box.Groups[2].Value, "\\bid=\"(\\w+)\"", RegexOptions.IgnoreCase).Groups[1].Value;
                    if (!shownOrHidden.Contains(id) || !Regex.IsMatch(box.Groups[2].Value, "runat=\"server\"", RegexOptions.IgnoreCase)) continue;
                    if (!hiddenByCode.Contains(id) && !Regex.IsMatch(box.Groups[2].Value, "\\bvisible=(?!\"true\")", RegexOptions.IgnoreCase))
                        faults.Add(name + ":" + LineOf(text, box.Index) + " " + id + " is only ever shown by its code but starts visible");
                    if (filledByCode.Contains(id)) continue;
                    var rest = text.Substring(box.Index + box.Length);
                    var depth = 1;
                    var close = Regex.Matches(rest, "<(/?)" + box.Groups[1].Value + "(?=[\\s/>])", RegexOptions.IgnoreCase).Cast<Match>().FirstOrDefault(m => (depth += m.Groups[1].Length > 0 ? -1 : 1) == 0);
                    var inside = box.Groups[2].Value.EndsWith("/") ? "" : rest.Substring(0, close?.Index ?? rest.Length);
                    if (!Regex.IsMatch(inside, "runat=|<%|<\\w+:") && Regex.Replace(inside, "<[^>]*>", "").Trim() == "")
                        faults.Add(name + ":" + LineOf(text, box.Index) + " " + id + " is shown or hidden by its code but holds nothing");
                }
                foreach (Match title in Regex.Matches(text, "<asp:Localize [^>]*?\\bID=\"locTitle\"[^>]*>"))
                {
                    var key = Regex.Match(title.Value, "meta:resourcekey=\"(\\w+)\"").Groups[1].Value;
                    var resource = entries.TryGetValue(resx, out var items) ? items.FirstOrDefault(d => (string)d.Attribute("name") == (key == "" ? "locTitle" : key) + ".Text") : null;
                    if (title.Value.Contains(" Text=\"Title\"") || (string)resource?.Element("value") == "Title")
                        faults.Add(name + ":" + LineOf(text, title.Index) + " locTitle reads \"Title\"");
                }
                foreach (Match list in Regex.Matches(text, "<asp:(Repeater|DataList)\\b((?:[^>\"']|\"[^\"]*\"|'[^']*')*)>"))
                {
                    var id = Regex.Match(list.Groups[2].Value, "\\bID=\"(\\w+)\"").Groups[1].Value;
                    var depth = 1;
                    var close = list.Groups[2].Value.EndsWith("/") ? null : Regex.Matches(text.Substring(list.Index + list.Length), "<(/?)asp:" + list.Groups[1].Value + "\\b").Cast<Match>().FirstOrDefault(m => (depth += m.Groups[1].Length > 0 ? -1 : 1) == 0);
                    if (bound.Contains(id) && (close == null || !text.Substring(list.Index, list.Length + close.Index).Contains("<ItemTemplate>")))
                        faults.Add(name + ":" + LineOf(text, list.Index) + " " + id + " is bound by its code but has no ItemTemplate");
                }
                foreach (Match key in Regex.Matches(text, "meta:resourcekey=\"(\\w+)\""))
                    if (!held.Any(k => k.StartsWith(key.Groups[1].Value + "."))) faults.Add(name + ": no resource " + key.Groups[1].Value + ".*");
                foreach (Match tag in Regex.Matches(text, "<(%@\\s*\\w+|[A-Za-z][\\w:]*)((?:\\s+[\\w:.-]+\\s*=\\s*(?:\"[^\"]*\"|'[^']*'))+)"))
                {
                    var attributes = Regex.Matches(tag.Groups[2].Value, "([\\w:.-]+)\\s*=\\s*(?:\"[^\"]*\"|'[^']*')").Cast<Match>().Select(a => a.Groups[1].Value.ToLowerInvariant()).ToList();
                    foreach (var twice in attributes.Where((a, i) => attributes.IndexOf(a) != i).Distinct())
                        faults.Add(name + ": " + twice + " twice on <" + tag.Groups[1].Value + ">");
                }
                var namespaces = Regex.Matches(text, "<%@\\s*Register\\s+TagPrefix=\"(\\w+)\"\\s+Namespace=\"([\\w.]+)\"").Cast<Match>().ToList();
                foreach (Match tag in Regex.Matches(text, "<(\\w+):(\\w+)\\b"))
                    if (namespaces.Any(ns => ns.Groups[1].Value == tag.Groups[1].Value && markupBuilt.Contains(ns.Groups[2].Value + "." + tag.Groups[2].Value))
                        && !text.Contains("TagPrefix=\"" + tag.Groups[1].Value + "\" TagName=\"" + tag.Groups[2].Value + "\""))
                        faults.Add(name + ": " + tag.Value + " is placed by its namespace, without the .ascx that builds its children");
            }
            Assert.True(faults.Count == 0, string.Join(Environment.NewLine, faults));
        }
    }
}
