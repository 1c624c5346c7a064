/*
 * Describes one configurable connector setting: its key, label, help text, kind, scope, default
 * value, whether it is required, and optional choices.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public class ConnectorSettingDescriptorInfo
    {
        public string Key { get; set; } = string.Empty;
        public string Label { get; set; } = string.Empty;
        public string HelpText { get; set; }
        public int Kind { get; set; }
        public int Scope { get; set; }
        /// <summary>
        /// The only string field here with no initializer, so it stays null when no default value
        /// is set.
        /// </summary>
        public string DefaultValue { get; set; }
        public bool Required { get; set; }
        public List<ConnectorSettingChoiceInfo> Choices { get; set; } = [];
    }
}
