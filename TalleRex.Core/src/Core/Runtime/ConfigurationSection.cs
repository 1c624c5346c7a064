using System;
using System.Configuration;

namespace TalleRex.Core
{
    /// <summary>
    /// The base of TalleRexSection: a configuration section that checks itself once it is read
    /// from a configuration file and can be saved back to it.
    /// </summary>
    public abstract class ConfigurationSection : System.Configuration.ConfigurationSection
    {
        /// <summary>Throws when the section's values do not go together.</summary>
        public virtual void Check()
        {
        }

        protected override void PostDeserialize()
        {
            base.PostDeserialize();
            Check();
        }

        /// <summary>Saves the configuration file the section was opened from.</summary>
        public void Save()
        {
            if (CurrentConfiguration == null)
                throw new InvalidOperationException("The TalleRex section was not opened from a configuration file.");
            CurrentConfiguration.Save();
        }
    }

    /// <summary>The elements of the TalleRex section under their base types.</summary>
    public interface ITalleRexSection
    {
        ProbingElement Probing { get; }
        SecurityElement Security { get; }
        DebugElement Debug { get; }
        ServerElement Server { get; }
        EnterpriseServerElement EnterpriseServer { get; }
        PortalElement Portal { get; }
        XmlCommentsConfig Documentation { get; }
    }

    /// <summary>The &lt;Probing&gt; element of the section; no setting reads it yet.</summary>
    public class ProbingElement : ConfigurationElement
    {
    }

    /// <summary>The &lt;Documentation&gt; element of the section; no setting reads it yet.</summary>
    public class XmlCommentsConfig : ConfigurationElement
    {
    }
}
