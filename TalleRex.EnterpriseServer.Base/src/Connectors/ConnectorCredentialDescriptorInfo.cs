/*
 * Describes one credential field a connector needs, with its label, help text, kind, required and
 * secret flags, and optional fixed choices.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public class ConnectorCredentialDescriptorInfo
    {
        public string Key { get; set; } = string.Empty;
        public string Label { get; set; } = string.Empty;
        public string HelpText { get; set; }
        public int Kind { get; set; }
        public bool Required { get; set; }
        public bool IsSecret { get; set; }
        /// <summary>
        /// Starts empty, so a field with no fixed choices has an empty list rather than null.
        /// </summary>
        public List<ConnectorSettingChoiceInfo> Choices { get; set; } = [];
    }
}
