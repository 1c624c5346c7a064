using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

// The same result family under the names that the TalleRex.Providers.Base.* layer and its
// callers use; each derives from its TalleRex.Providers counterpart, so one class holds the rules.
namespace TalleRex.Providers.Base.ResultObjects
{
    [DataContract]
    [Serializable]
    public class ResultObject : TalleRex.Providers.Common.ResultObject
    {
        /// <summary>The message of the exception that failed the call, beside its error code (PtoService).</summary>
        [DataMember]
        public string ExceptionMessage { get; set; }

        /// <summary>What the call adds beside its result (Office365LicensesController: "offerId;skuId").</summary>
        [DataMember]
        public string AdditionalInfo { get; set; }
    }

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
        // The TalleRex.Providers layer's IntResult (e.g. CreateO365UserResult.Result) read as this one: the same fields.
        public static implicit operator IntResult(TalleRex.Providers.ResultObjects.IntResult result) =>
            result == null ? null : new IntResult { IsSuccess = result.IsSuccess, ErrorCodes = result.ErrorCodes, InfoMessages = result.InfoMessages, Value = result.Value };
    }

    [DataContract]
    [Serializable]
    public class BoolResult : ValueResultObject<bool>
    {
    }

    [DataContract]
    [Serializable]
    public class StringResultObject : ValueResultObject<string>
    {
    }
}

namespace TalleRex.Providers.Base.Common
{
    /// <summary>One page of a listing; TotalCount counts the rows of every page.</summary>
    [Serializable]
    public class PageItemsResult<T>
    {
        public PageItemsResult()
        {
            Items = new List<T>();
        }

        public int TotalCount { get; set; }

        public List<T> Items { get; set; }
    }

    [Serializable]
    public class FileNameContainer : TalleRex.Providers.Common.FileNameContainer
    {
        public FileNameContainer()
        {
        }

        public FileNameContainer(string fileName) : base(fileName)
        {
        }
    }
}
