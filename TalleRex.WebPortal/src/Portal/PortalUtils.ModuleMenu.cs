using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TalleRex.WebPortal;

namespace TalleRex.Portal
{
    public static partial class PortalUtils
    {
        /// <summary>
        /// The menu items (MenuItem nodes of its ModuleData, each with pageID, title, ... and nested MenuItems) of the
        /// first module placed from the definition (UserMenu, SpaceMenu, DocumentationMenu, ...); none where no page
        /// holds it.
        /// </summary>
        public static ModuleDataNodes GetModuleMenuItems(string moduleDefinitionId)
        {
            var module = PortalConfiguration.Site.Modules.Values.FirstOrDefault(m =>
                string.Equals(m.ModuleDefinitionID, moduleDefinitionId, StringComparison.OrdinalIgnoreCase));
            return new ModuleDataNodes(module == null ? new List<XmlNode>() : module.SelectNodes("MenuItem").Cast<XmlNode>().ToList());
        }

        /// <summary>
        /// The key of the menu entry that stands for the control: a control is its own entry ("" for a page's
        /// default control).
        /// </summary>
        public static string GetGeneralESControlKey(string controlKey)
        {
            return controlKey ?? string.Empty;
        }
    }
}

namespace TalleRex.WebPortal
{
    /// <summary>Nodes of a module's data: an XmlNodeList (as the menus bind it) whose foreach yields XmlNode.</summary>
    public class ModuleDataNodes : ModuleDataNodeList
    {
        public ModuleDataNodes(List<XmlNode> nodes) : base(nodes) { }

        public new IEnumerator<XmlNode> GetEnumerator() => Nodes.GetEnumerator();
    }

    public abstract class ModuleDataNodeList : XmlNodeList
    {
        protected readonly List<XmlNode> Nodes;

        protected ModuleDataNodeList(List<XmlNode> nodes) { Nodes = nodes; }

        public override int Count => Nodes.Count;

        public override XmlNode Item(int index) => index >= 0 && index < Nodes.Count ? Nodes[index] : null;

        public override IEnumerator GetEnumerator() => Nodes.GetEnumerator();
    }
}
