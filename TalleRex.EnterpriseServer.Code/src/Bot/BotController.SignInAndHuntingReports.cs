/*
 * Gathers a user's recent audit records and mailbox rules, turning any failure into an empty
 * result. It also splits sign-in and audit logs into batches bounded by serialized JSON size, and
 * renders sign-in or hunting-query data as Excel workbooks. ChunkResult relies on ChunkLogs, which
 * serializes each entry with Newtonsoft.Json and groups entries greedily in input order.
 * ChunkResult then either leaves one flat list on the UserLogs object or moves the batches into
 * the chunk properties and empties the flat list. The three report methods share one sequence:
 * build a header row, build one row per record, pass each row's widths with the shared width list
 * to MergeColumnInfo, and hand header, rows and widths to GenerateExcelReportGeneral, whose bytes
 * are returned.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.UnifiedAuditLogReport;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.Bot;
public partial class BotController
    : IBotController
{
    /// <summary>
    /// Asks mosController for the user's audit records from the last 7 days, matching either the
    /// Azure object id or the user principal name, and returns them newest first by
    /// CreatedDateTime.
    /// </summary>
    private List<AuditLogRecord> GetAuditLogRecords
        (
        Core.Server.Client.MicrosoftOnlineServicesProxy mos,
        OrganizationUser dbAccount,
        OrganizationO365Settings o365Settings
        )
    {
        try
        {
            return mosController.GetAuditLogRecords
                (
                    dbAccount.ItemId,
                    new UnifiedAuditLogReportInputDataModel
                    {
                        GetDataStartWithinLastXDays = 7,
                        FilterByUserPrincipalNames = [dbAccount.AzureObjectId, dbAccount.UserPrincipalName]
                    },
                    mos,
                    o365Settings
                )
                .OrderByDescending(l => l.CreatedDateTime)
                .ToList();
        }
        catch (Exception ex)
        {
            // Any exception is logged and turned into an empty list, so a caller sees a failed
            // query the same way as a week with no records.
            taskManager.WriteError(ex, "GetUnifiedAuditLogs error");
            return [];
        }
    }
    /// <summary>
    /// Looks up mailbox rules by AccountId; as with the audit query, any exception is logged and an
    /// empty list is returned instead of reaching the caller.
    /// </summary>
    private List<ExchangeOnlineMailboxRuleInstance> GetExchangeOnlineMailboxAssociatedRules(OrganizationUser dbAccount)
    {
        try
        {
            return exchangeOnlineController.GetExchangeOnlineMailboxAssociatedRules(dbAccount.AccountId);
        }
        catch (Exception ex)
        {
            taskManager.WriteError(ex, "GetExchangeOnlineMailboxAssociatedRules error");
            return [];
        }
    }
    /// <summary>
    /// Replaces the flat log lists on result with either a single list or a set of size-bounded
    /// chunks, first for sign-ins and then for audit records, logging counts at each step.
    /// </summary>
    private void ChunkResult(UserLogs result)
    {
        // The totals are captured before the lists are replaced, so they keep the original item
        // counts even after the flat lists are emptied; a null list counts as zero.
        result.TotalSignInLogCount = result.SignInLogs?.Length ?? 0;
        taskManager.Write($"Chunking {result.TotalSignInLogCount} sign-in logs (limit: {800000} chars per chunk)");

        // 800000 is the character budget per chunk, measured on each entry's JSON text. A null
        // array is treated as empty, which yields zero chunks.
        var signInChunks = ChunkLogs(result.SignInLogs ?? [], 800000, "SignInLogs");

        // Zero chunks and one chunk both keep a flat SignInLogs array: the single chunk's items
        // are copied back in order, and no chunks gives an empty array. SignInLogChunks is not set
        // in this branch.
        if (signInChunks.Count <= 1)
        {
            result.SignInLogs = signInChunks.Count == 1 ? [.. signInChunks[0]] : [];
            taskManager.Write($"SignInLogs fit in a single chunk ({result.SignInLogs.Length} items), no chunking needed");
        }
        else
        {
            // With two or more chunks the batches move to SignInLogChunks and the flat array is
            // emptied, so only one of the two forms carries data.
            result.SignInLogChunks = signInChunks.ConvertAll(c => c.ToArray());
            result.SignInLogs = [];
            taskManager.WriteWarning($"SignInLogs exceeded {800000} chars, split into {signInChunks.Count} chunks for chunked analysis");
            for (int i = 0; i < result.SignInLogChunks.Count; i++)
                taskManager.Write($"  SignInLogs chunk {i + 1}/{result.SignInLogChunks.Count}: {result.SignInLogChunks[i].Length} items");
        }
        taskManager.Write($"SignInLogs summary: {result.TotalSignInLogCount} total items, {signInChunks.Count} chunk(s)");

        // Audit records go through the same steps as sign-ins, with a List in place of an array.
        result.TotalAuditLogRecordCount = result.AuditLogRecords?.Count ?? 0;
        taskManager.Write($"Chunking {result.TotalAuditLogRecordCount} audit log records (limit: {800000} chars per chunk)");

        var auditChunks = ChunkLogs(result.AuditLogRecords ?? [], 800000, "AuditLogRecords");

        if (auditChunks.Count <= 1)
        {
            // The single chunk list itself is assigned here, not a copy of it.
            result.AuditLogRecords = auditChunks.Count == 1 ? auditChunks[0] : [];
            taskManager.Write($"AuditLogRecords fit in a single chunk ({result.AuditLogRecords.Count} items), no chunking needed");
        }
        else
        {
            result.AuditLogRecordChunks = auditChunks;
            // Clear the non-chunked version to avoid sending both
            result.AuditLogRecords = [];
            taskManager.Write($"AuditLogRecords exceeded {800000} chars, split into {auditChunks.Count} chunks for chunked analysis");
            for (int i = 0; i < result.AuditLogRecordChunks.Count; i++)
                taskManager.Write($"  AuditLogRecords chunk {i + 1}/{result.AuditLogRecordChunks.Count}: {result.AuditLogRecordChunks[i].Count} items");
        }
        taskManager.Write($"AuditLogRecords summary: {result.TotalAuditLogRecordCount} total items, {auditChunks.Count} chunk(s)");
    }

    /// <summary>
    /// Splits logs into consecutive groups in input order, sealing a group when the next entry's
    /// serialized length would push it past maxCharsPerChunk. With a limit of 10 and entries of 4,
    /// 5 and 3 characters: 4 and 5 make 9, adding 3 would give 12, so the first group is sealed
    /// with two entries and the 3 starts a second group.
    /// </summary>
    private List<List<T>> ChunkLogs<T>(IEnumerable<T> logs, int maxCharsPerChunk, string? logLabel = null)
    {
        var chunks = new List<List<T>>();
        var currentChunk = new List<T>();
        int currentChunkCharCount = 0;
        int totalCharCount = 0;

        foreach (var log in logs)
        {
            // Each entry is serialized once with default settings; only the string length is used,
            // and the entries themselves, not their JSON, go into the chunks.
            var logJson = JsonConvert.SerializeObject(log);
            totalCharCount += logJson.Length;

            // If adding this log would exceed the chunk limit, seal the current chunk and start a new one
            if (currentChunkCharCount + logJson.Length > maxCharsPerChunk && currentChunk.Count > 0)
            {
                taskManager?.Write($"  {logLabel} chunk {chunks.Count + 1} sealed: {currentChunk.Count} items, {currentChunkCharCount} chars");
                chunks.Add(currentChunk);
                currentChunk = [];
                currentChunkCharCount = 0;
            }

            // The entry is added after the check in every case, and the Count > 0 guard never
            // seals an empty chunk, so an entry larger than the whole budget lands alone in a
            // fresh chunk that then exceeds maxCharsPerChunk.
            currentChunk.Add(log);
            currentChunkCharCount += logJson.Length;
        }

        // Whatever remains after the loop becomes the last chunk; empty input returns an empty
        // list, not a list holding one empty chunk.
        if (currentChunk.Count > 0)
        {
            taskManager?.Write($"  {logLabel} chunk {chunks.Count + 1} sealed: {currentChunk.Count} items, {currentChunkCharCount} chars");
            chunks.Add(currentChunk);
        }

        taskManager?.Write($"  {logLabel} total serialized size: {totalCharCount} chars across {chunks.Count} chunk(s)");
        return chunks;
    }

    /// <summary>
    /// Builds a sign-in spreadsheet with one fixed column per selected SignInLogModel field and one
    /// row per sign-in.
    /// </summary>
    public byte[] GetSignInReport(SignInLogModel[] signIns)
    {
        var font = exchangeServerController.GetSimpleGraphics(global::System.Drawing.GraphicsUnit.Pixel);
        var fynt = exchangeServerController.GetSimpleFont();

        // Header labels are the model's property names, with nested fields written as
        // Parent.Child; their order must match the value list built for each row below.
        List<string> headerInfo =
        [
            nameof(SignInLogModel.CreatedDateTime),
            nameof(SignInLogModel.Id),
            nameof(SignInLogModel.UserId),
            nameof(SignInLogModel.UserPrincipalName),
            nameof(SignInLogModel.AppDisplayName),
            nameof(SignInLogModel.ClientAppUsed),
            nameof(SignInLogModel.IpAddress),
            nameof(SignInLogModel.Status) + "." + nameof(SignInStatusModel.AdditionalDetails),
            nameof(SignInLogModel.Status) + "." + nameof(SignInStatusModel.FailureReason),
            nameof(SignInLogModel.Status) + "." + nameof(SignInStatusModel.ErrorCode),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.Browser),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.DeviceId),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.DisplayName),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.OperatingSystem),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.TrustType),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.IsCompliant),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.IsManaged)

        ];

        // rowNum is post-incremented, so the header takes row 1 and the sign-ins take 2, 3, 4 and
        // so on in array order.
        uint rowNum = 1;
        var headerRow = exchangeServerController.SingleRow(font, fynt, out List<double> columnWidths, rowNum++, headerInfo.ToArray());

        List<Row> rows = [];

        foreach (var signIn in signIns)
        {
            // Missing values become empty strings so every row has exactly 17 cells, one per
            // header. CreatedDateTime is converted to the server's local time and printed with the
            // "G" pattern of the current culture; nullable booleans print as True or False.
            List<string> transactionInfo =
            [
                signIn.CreatedDateTime?.ToLocalTime().ToString("G") ?? string.Empty,
                signIn.Id ?? string.Empty,
                signIn.UserId ?? string.Empty,
                signIn.UserPrincipalName ?? string.Empty,
                signIn.AppDisplayName ?? string.Empty,
                signIn.ClientAppUsed ?? string.Empty,
                signIn.IpAddress ?? string.Empty,
                signIn.Status?.AdditionalDetails ?? string.Empty,
                signIn.Status?.FailureReason ?? string.Empty,
                signIn.Status?.ErrorCode?.ToString() ?? string.Empty,
                signIn.DeviceDetail?.Browser ?? string.Empty,
                signIn.DeviceDetail?.DeviceId ?? string.Empty,
                signIn.DeviceDetail?.DisplayName ?? string.Empty,
                signIn.DeviceDetail?.OperatingSystem ?? string.Empty,
                signIn.DeviceDetail?.TrustType ?? string.Empty,
                signIn.DeviceDetail?.IsCompliant?.ToString() ?? string.Empty,
                signIn.DeviceDetail?.IsManaged?.ToString() ?? string.Empty
            ];

            var transactionRow = exchangeServerController.SingleRowMultiLineCellValues(font, fynt, out List<double> rowColumnWidths, rowNum++, transactionInfo.ToArray());

            // Each data row gets its own width list, passed to MergeColumnInfo together with the
            // header's columnWidths; that same columnWidths list is what the workbook call below
            // receives.
            exchangeServerController.MergeColumnInfo(columnWidths, rowColumnWidths);

            rows.Add(transactionRow);
        }

        return exchangeServerController.GenerateExcelReportGeneral
            (
            "Sign In",
            headerRow,
            [.. rows],
            columnWidths
            );
    }

    /// <summary>
    /// Writes arbitrary tabular query results: data.Headers becomes row 1 and each entry of
    /// data.Rows a following row, with widths handled as in GetSignInReport.
    /// </summary>
    public byte[] GetHuntingQueryReport(ThreadHuntingQueryExcelData data)
    {
        var font = exchangeServerController.GetSimpleGraphics(global::System.Drawing.GraphicsUnit.Pixel);
        var fynt = exchangeServerController.GetSimpleFont();

        uint rowNum = 1;
        var headerRow = exchangeServerController.SingleRow(font, fynt, out List<double> columnWidths, rowNum++, data.Headers.ToArray());

        List<Row> rows = [];

        foreach(var row in data.Rows)
        {
            // A row whose cell count differs from the header count stops the whole report with an
            // InvalidOperationException, and no workbook is returned. For example, 5 headers and a
            // row of 4 values throws on that row.
            if (row.Count != data.Headers.Count)
                throw new InvalidOperationException($"Row length {row.Count} does not match header length {data.Headers.Count}.");

            var excelRow = exchangeServerController.SingleRowMultiLineCellValues(font, fynt, out List<double> rowColumnWidths, rowNum++, [.. row]);

            exchangeServerController.MergeColumnInfo(columnWidths, rowColumnWidths);

            rows.Add(excelRow);
        }

        return exchangeServerController.GenerateExcelReportGeneral
            (
            "Hunting Query Report",
            headerRow,
            [.. rows],
            columnWidths
            );
    }
    /// <summary>
    /// Builds the same 17 sign-in columns and row values as GetSignInReport, also under the "Sign
    /// In" title.
    /// </summary>
    public byte[] GetThreadHuntingQueryReport(SignInLogModel[] signIns)
    {
        var font = exchangeServerController.GetSimpleGraphics(global::System.Drawing.GraphicsUnit.Pixel);
        var fynt = exchangeServerController.GetSimpleFont();

        List<string> headerInfo =
        [
            nameof(SignInLogModel.CreatedDateTime),
            nameof(SignInLogModel.Id),
            nameof(SignInLogModel.UserId),
            nameof(SignInLogModel.UserPrincipalName),
            nameof(SignInLogModel.AppDisplayName),
            nameof(SignInLogModel.ClientAppUsed),
            nameof(SignInLogModel.IpAddress),
            nameof(SignInLogModel.Status) + "." + nameof(SignInStatusModel.AdditionalDetails),
            nameof(SignInLogModel.Status) + "." + nameof(SignInStatusModel.FailureReason),
            nameof(SignInLogModel.Status) + "." + nameof(SignInStatusModel.ErrorCode),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.Browser),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.DeviceId),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.DisplayName),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.OperatingSystem),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.TrustType),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.IsCompliant),
            nameof(SignInLogModel.DeviceDetail) + "." + nameof(DeviceDetailModel.IsManaged)
        ];

        // Row numbering and width handling follow the same order as in GetSignInReport: header at
        // row 1, then one row per sign-in from row 2.
        uint rowNum = 1;
        var headerRow = exchangeServerController.SingleRow(font, fynt, out List<double> columnWidths, rowNum++, headerInfo.ToArray());

        List<Row> rows = [];

        foreach (var signIn in signIns)
        {
            List<string> transactionInfo =
            [
                signIn.CreatedDateTime?.ToLocalTime().ToString("G") ?? string.Empty,
                signIn.Id ?? string.Empty,
                signIn.UserId ?? string.Empty,
                signIn.UserPrincipalName ?? string.Empty,
                signIn.AppDisplayName ?? string.Empty,
                signIn.ClientAppUsed ?? string.Empty,
                signIn.IpAddress ?? string.Empty,
                signIn.Status?.AdditionalDetails ?? string.Empty,
                signIn.Status?.FailureReason ?? string.Empty,
                signIn.Status?.ErrorCode?.ToString() ?? string.Empty,
                signIn.DeviceDetail?.Browser ?? string.Empty,
                signIn.DeviceDetail?.DeviceId ?? string.Empty,
                signIn.DeviceDetail?.DisplayName ?? string.Empty,
                signIn.DeviceDetail?.OperatingSystem ?? string.Empty,
                signIn.DeviceDetail?.TrustType ?? string.Empty,
                signIn.DeviceDetail?.IsCompliant?.ToString() ?? string.Empty,
                signIn.DeviceDetail?.IsManaged?.ToString() ?? string.Empty
            ];

            var transactionRow = exchangeServerController.SingleRowMultiLineCellValues(font, fynt, out List<double> rowColumnWidths, rowNum++, transactionInfo.ToArray());

            exchangeServerController.MergeColumnInfo(columnWidths, rowColumnWidths);

            rows.Add(transactionRow);
        }

        return exchangeServerController.GenerateExcelReportGeneral
            (
            "Sign In",
            headerRow,
            [.. rows],
            columnWidths
            );
    }
}
