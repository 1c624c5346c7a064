/*
 * Defines a configuration section with two optional bool settings, each read through the base
 * indexer and falling back to false when the stored value is null.
 */
using System.Configuration;

namespace TalleRex.Providers.Base.HostedSolution.Configuration
{
    public class Exchange : ConfigurationSection
    {
        [ConfigurationProperty("ClearQueryBaseDN", DefaultValue = false, IsRequired = false)]
        public bool ClearQueryBaseDN
        {
            get { return (bool)(this["ClearQueryBaseDN"] ?? false); }
            set { this["ClearQueryBaseDN"] = value; }
        }

        [ConfigurationProperty("EnableSP2Abp", DefaultValue = false, IsRequired = false)]
        public bool EnableSP2Abp
        {
            get { return (bool)(this["EnableSP2Abp"] ?? false); }
            set { this["EnableSP2Abp"] = value; }
        }

        /// <summary>
        /// This shared instance is created with new rather than loaded from a configuration file.
        /// </summary>
        public static Exchange Settings = new Exchange();
    }
}
