using System;

// Small shared contracts.
namespace TalleRex.Providers.Base.Common
{
    [Serializable]
    public class KeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    [Serializable]
    public class IntKeyValue
    {
        public int Key { get; set; }

        public string Value { get; set; }
    }

    /// <summary>An error a caller can be shown: a code and its message.</summary>
    [Serializable]
    public class BusinessError
    {
        public string Code { get; set; }

        public string Message { get; set; }
    }
}
