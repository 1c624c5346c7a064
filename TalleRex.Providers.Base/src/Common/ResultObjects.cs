using System;
using System.Runtime.Serialization;
using TalleRex.Providers.Common;

namespace TalleRex.Providers.ResultObjects
{
    [DataContract]
    [Serializable]
    public class ValueResultObject<T> : ResultObject
    {
        [DataMember]
        public T Value { get; set; }
    }

    [DataContract]
    [Serializable]
    public class IntResult : ValueResultObject<int>
    {
    }

    [DataContract]
    [Serializable]
    public class StringResultObject : ValueResultObject<string>
    {
    }
}
