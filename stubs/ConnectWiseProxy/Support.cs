// Stand-in for the support types of ConnectWiseProxy.GeneratedProxy (its exception, file parameter and enums), which no
// registry serves. Only the members TalleRex.EnterpriseServer.Code uses.
using System;
using System.Collections.Generic;
using System.IO;

namespace ConnectWiseProxy.GeneratedProxy
{
    /// <summary>An answer of the API other than 2xx.</summary>
    public class ApiException : Exception
    {
        public int StatusCode { get; }
        public string Response { get; }
        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; }

        public ApiException(string message, int statusCode, string response, IReadOnlyDictionary<string, IEnumerable<string>> headers, Exception innerException)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + response, innerException)
        {
            StatusCode = statusCode;
            Response = response;
            Headers = headers;
        }
    }

    /// <summary>A file sent as one part of a multipart form.</summary>
    public class FileParameter
    {
        public FileParameter(Stream data, string fileName, string contentType)
        {
            Data = data;
            FileName = fileName;
            ContentType = contentType;
        }

        public Stream Data { get; }
        public string FileName { get; }
        public string ContentType { get; }
    }

    /// <summary>The kind of record whose audit trail is read.</summary>
    public enum Type
    {
        Ticket,
        ProductCatalog,
        Configuration,
        PurchaseOrder,
        Expense
    }

    public enum TimeEntryStatus
    {
        Open,
        Rejected,
        PendingApproval,
        ErrorsCorrected,
        PendingProjectApproval,
        ApprovedByTierOne,
        RejectBySecondTier,
        ApprovedByTierTwo,
        ReadyToBill,
        Billed,
        WrittenOff,
        BilledAgreement
    }

    public enum ServiceTemplateBillingMethod
    {
        ActualRates,
        FixedFee,
        NotToExceed,
        OverrideRate
    }
}
