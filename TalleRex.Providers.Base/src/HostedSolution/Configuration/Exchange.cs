/*
 * Defines a configuration section exposing two optional boolean flags, both defaulting to false,
 * read and written through the section's keyed property store.
 */
using System.Configuration;

namespace TalleRex.Providers.HostedSolution.Configuration
{
    /// <summary>
    ///     Exchange Configurator.
    /// </summary>
    public class Exchange : ConfigurationSection
    {
        /// <summary>
        ///     Settings.
        /// </summary>
        public static Exchange Settings = new Exchange();

        /// <summary>
        ///     Clear Query BaseDN.
        /// </summary>
        [ConfigurationProperty("ClearQueryBaseDN", IsRequired = false, DefaultValue = false)]
        public bool ClearQueryBaseDN
        {
            // The fallback to false keeps the unboxing cast from throwing on null.
            get { return (bool)(this["ClearQueryBaseDN"] ?? false); }
            // Stored under the same key the getter reads.
            set { this["ClearQueryBaseDN"] = value; }
        }

        /// <summary>
        ///     Enable SP2 ABP.
        /// </summary>
        [ConfigurationProperty("EnableSP2Abp", IsRequired = false, DefaultValue = false)]
        public bool EnableSP2Abp
        {
            // Same null fallback as ClearQueryBaseDN.
            get { return (bool)(this["EnableSP2Abp"] ?? false); }
            set { this["EnableSP2Abp"] = value; }
        }
    }
}
