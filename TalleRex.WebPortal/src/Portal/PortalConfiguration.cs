using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;

namespace TalleRex.WebPortal
{
    /// <summary>
    /// The portal's site structure: its settings, pages (each with content panes holding modules) and module
    /// definitions (each naming its controls by key, with the .ascx source under ~/DesktopModules/). Read once
    /// from App_Data/SiteSettings.config, App_Data/Pages.config and App_Data/ModulesDefinitions.config.
    /// </summary>
    public static class PortalConfiguration
    {
        public const string ConfigFolder = "~/App_Data/";

        private static readonly object SyncRoot = new object();
        private static SiteStructure _site;
        private static Dictionary<string, string> _siteSettings;
        private static Dictionary<string, ModuleDefinition> _moduleDefinitions;

        /// <summary>The folder the .config files are read from; the web application's App_Data by default.</summary>
        public static string ConfigPath { get; set; }

        public static SiteStructure Site
        {
            get { EnsureLoaded(); return _site; }
        }

        /// <summary>A setting by name, null where the site does not set it.</summary>
        public static NullWhenMissingDictionary<string> SiteSettings
        {
            get { EnsureLoaded(); return new NullWhenMissingDictionary<string>(_siteSettings); }
        }

        public static Dictionary<string, ModuleDefinition> ModuleDefinitions
        {
            get { EnsureLoaded(); return _moduleDefinitions; }
        }

        private static void EnsureLoaded()
        {
            if (_site != null) return;
            lock (SyncRoot)
            {
                if (_site != null) return;
                var folder = ConfigPath ?? (HostingEnvironment.IsHosted ? HostingEnvironment.MapPath(ConfigFolder) : AppDomain.CurrentDomain.BaseDirectory);
                Load(System.IO.Path.Combine(folder, "SiteSettings.config"),
                    System.IO.Path.Combine(folder, "ModulesDefinitions.config"),
                    System.IO.Path.Combine(folder, "Pages.config"));
            }
        }

        /// <summary>Reads the three files; module instance ids are numbered in page order from 1.</summary>
        public static void Load(string siteSettingsFile, string moduleDefinitionsFile, string pagesFile)
        {
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var add in XDocument.Load(siteSettingsFile).Descendants("add"))
                settings[(string)add.Attribute("key")] = (string)add.Attribute("value");

            var definitions = new Dictionary<string, ModuleDefinition>(StringComparer.OrdinalIgnoreCase);
            foreach (var def in XDocument.Load(moduleDefinitionsFile).Descendants("ModuleDefinition"))
            {
                var definition = new ModuleDefinition { Id = ((string)def.Attribute("id")).ToLowerInvariant() };
                foreach (var ctl in def.Elements("Controls").Elements("Control"))
                {
                    var control = new ModuleControl
                    {
                        Key = (string)ctl.Attribute("key") ?? "",
                        Src = (string)ctl.Attribute("src"),
                        Title = (string)ctl.Attribute("title"),
                        Icon = (string)ctl.Attribute("icon")
                    };
                    definition.Controls[control.Key] = control;
                    if (control.Key == "") definition.DefaultControl = control;
                }
                definitions[definition.Id] = definition;
            }

            var site = new SiteStructure();
            int moduleId = 0;
            Action<XElement, PortalPage, List<PortalPage>> readPage = null;
            readPage = (el, parent, list) =>
            {
                var page = new PortalPage
                {
                    Name = (string)el.Attribute("name"),
                    Roles = ((string)el.Attribute("roles") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Trim()).ToList(),
                    Enabled = (string)el.Attribute("enabled") != "false",
                    Hidden = (string)el.Attribute("hidden") == "true",
                    SkinSrc = (string)el.Attribute("skin"),
                    ParentPage = parent
                };
                foreach (var pane in el.Elements("Content"))
                {
                    var contentPane = new ContentPane { Id = (string)pane.Attribute("id") };
                    foreach (var m in pane.Elements("Module"))
                    {
                        var module = new PageModule
                        {
                            ModuleId = ++moduleId,
                            ModuleDefinitionID = ((string)m.Attribute("moduleDefinitionID")).ToLowerInvariant(),
                            Title = (string)m.Attribute("title"),
                            IconFile = (string)m.Attribute("icon"),
                            Page = page
                        };
                        foreach (var s in m.Elements("ModuleData").Attributes())
                            module.Settings[s.Name.LocalName] = s.Value;
                        var data = m.Element("ModuleData");
                        if (data != null) module.Data = (System.Xml.XmlElement)new System.Xml.XmlDocument().ReadNode(data.CreateReader());
                        contentPane.Modules.Add(module);
                        site.Modules[module.ModuleId] = module;
                    }
                    page.ContentPanes[contentPane.Id] = contentPane;
                }
                site.Pages[page.Name] = page;
                list?.Add(page);
                foreach (var child in el.Elements("Pages").Elements("Page"))
                    readPage(child, page, page.Pages);
            };
            foreach (var el in XDocument.Load(pagesFile).Root.Elements("Page"))
                readPage(el, null, site.RootPages);

            _siteSettings = settings;
            _moduleDefinitions = definitions;
            _site = site;
        }
    }

    /// <summary>A dictionary read by key that answers null for a key it does not hold (case-insensitive).</summary>
    public class NullWhenMissingDictionary<T> : Dictionary<string, T> where T : class
    {
        public NullWhenMissingDictionary() : base(StringComparer.OrdinalIgnoreCase) { }

        public NullWhenMissingDictionary(IDictionary<string, T> items) : base(items, StringComparer.OrdinalIgnoreCase) { }

        public new T this[string key]
        {
            get { T value; return key != null && TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }
    }

    public class SiteStructure
    {
        public NullWhenMissingDictionary<PortalPage> Pages { get; } = new NullWhenMissingDictionary<PortalPage>();

        /// <summary>The top pages, in the order of Pages.config.</summary>
        public List<PortalPage> RootPages { get; } = new List<PortalPage>();

        public Dictionary<int, PageModule> Modules { get; } = new Dictionary<int, PageModule>();

        /// <summary>The id of the first module placed from the definition; 0 where no page holds it.</summary>
        public int GetModuleId(string moduleDefinitionId)
        {
            return Modules.Values.Where(m => string.Equals(m.ModuleDefinitionID, moduleDefinitionId, StringComparison.OrdinalIgnoreCase))
                .Select(m => m.ModuleId).FirstOrDefault();
        }
    }

    public class PortalPage
    {
        public string Name { get; set; }
        public List<string> Roles { get; set; } = new List<string>();
        public bool Enabled { get; set; } = true;
        public bool Hidden { get; set; }
        public string SkinSrc { get; set; }
        public PortalPage ParentPage { get; set; }
        public List<PortalPage> Pages { get; } = new List<PortalPage>();
        public NullWhenMissingDictionary<ContentPane> ContentPanes { get; } = new NullWhenMissingDictionary<ContentPane>();
    }

    public class ContentPane
    {
        public string Id { get; set; }
        public List<PageModule> Modules { get; } = new List<PageModule>();
    }

    public class PageModule
    {
        public int ModuleId { get; set; }
        public string ModuleDefinitionID { get; set; }
        public string Title { get; set; }
        public string IconFile { get; set; }
        public PortalPage Page { get; set; }
        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The module's ModuleData element (its menu items, icon groups, ...); null where it has none.</summary>
        public System.Xml.XmlElement Data { get; set; }

        /// <summary>The nodes of the module's data that the XPath selects (empty where it has no data).</summary>
        public System.Xml.XmlNodeList SelectNodes(string xpath)
        {
            return (Data ?? new System.Xml.XmlDocument().CreateElement("ModuleData")).SelectNodes(xpath);
        }
    }

    public class ModuleDefinition
    {
        public string Id { get; set; }
        public ModuleControl DefaultControl { get; set; }
        public Dictionary<string, ModuleControl> Controls { get; } = new Dictionary<string, ModuleControl>(StringComparer.OrdinalIgnoreCase);
    }

    public class ModuleControl
    {
        public string Key { get; set; }
        /// <summary>Relative to ~/DesktopModules/, e.g. "Exchange/Mailboxes.ascx".</summary>
        public string Src { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
    }
}
