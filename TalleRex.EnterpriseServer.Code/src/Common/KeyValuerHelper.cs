using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// Turns a settings dictionary into the key/value array esServersController returns for service and
/// application pool settings.
/// </summary>
public static class KeyValuerHelper
{
    public static KeyValue[] ToKeyValueArray(StringDictionary settings)
    {
        var result = new List<KeyValue>();
        if (settings == null)
            return result.ToArray();

        foreach (DictionaryEntry entry in settings)
            result.Add(new KeyValue { Key = (string)entry.Key, Value = (string)entry.Value });
        return result.ToArray();
    }
}
