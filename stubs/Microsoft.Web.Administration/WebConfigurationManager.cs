// Stands in for IIS's configuration API (Microsoft.Web.Administration), which no registry serves: the server agent
// reads the bindings of its IIS site from "system.applicationHost/sites". No IIS runs here, so every section read is
// empty (no sites); the agent then keeps the urls of its own configuration.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public static class WebConfigurationManager
    {
        public static ConfigurationSection GetSection(string siteName, string virtualPath, string sectionPath)
        {
            return new ConfigurationSection();
        }
    }

    public class ConfigurationElement
    {
        readonly Dictionary<string, object> attributes = new Dictionary<string, object>();
        readonly Dictionary<string, ConfigurationElementCollection> collections = new Dictionary<string, ConfigurationElementCollection>();
        readonly ConfigurationElementCollection items = new ConfigurationElementCollection();

        public object this[string attributeName]
        {
            get { return attributes.TryGetValue(attributeName, out var value) ? value : null; }
            set { attributes[attributeName] = value; }
        }

        /// <summary>The child elements of this element.</summary>
        public ConfigurationElementCollection GetCollection()
        {
            return items;
        }

        /// <summary>The child elements under a child of this name.</summary>
        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            if (!collections.TryGetValue(collectionName, out var collection))
                collections[collectionName] = collection = new ConfigurationElementCollection();
            return collection;
        }
    }

    public class ConfigurationSection : ConfigurationElement
    {
    }

    public class ConfigurationElementCollection : ConfigurationElement, IEnumerable<ConfigurationElement>
    {
        readonly List<ConfigurationElement> elements = new List<ConfigurationElement>();

        public int Count => elements.Count;

        public IEnumerator<ConfigurationElement> GetEnumerator() => elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => elements.GetEnumerator();
    }
}
