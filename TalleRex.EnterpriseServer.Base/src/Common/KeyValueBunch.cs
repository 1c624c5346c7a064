using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// The settings bag of <see cref="IKeyValueBunch"/> (names match without case; an unknown name reads null), as
    /// IFullBackupController.GetBackupContentSummary returns it. The indexer is kept out of JSON and XML, so the bag
    /// travels as <see cref="Settings"/>.
    /// </summary>
    [Serializable]
    public class KeyValueBunch : IKeyValueBunch
    {
        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string this[string settingName]
        {
            get => Settings.TryGetValue(settingName, out string value) ? value : null;
            set => Settings[settingName] = value;
        }

        public string[] GetAllKeys() => Settings.Keys.ToArray();
    }
}
