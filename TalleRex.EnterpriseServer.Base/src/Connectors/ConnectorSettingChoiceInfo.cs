using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    /// <summary>
    /// One allowed value of a connector setting.
    /// </summary>
    public class ConnectorSettingChoiceInfo
    {
        public string Value { get; set; }
        public string Label { get; set; }
    }
}
