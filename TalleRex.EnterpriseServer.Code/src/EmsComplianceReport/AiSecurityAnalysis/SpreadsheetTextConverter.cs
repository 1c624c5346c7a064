using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport.AiSecurityAnalysis;

/// <summary>
/// Turns an .xlsx workbook into plain text (sheet name + pipe-separated rows) in-memory.
/// </summary>
public static class SpreadsheetTextConverter
{
    /// <summary>
    /// Any header containing "organization" is a candidate column.
    /// </summary>
    private static readonly string[] OrganizationHeaderWords = { "organization" };
    private static readonly string[] OrganizationNameHeaders = { "Organization", "Organization Name" };
    /// <summary>
    /// Candidates such as "Organization Created Date" or "Organization ID" describe an organization
    /// instead of naming one, so they are skipped unless no exact name header exists.
    /// </summary>
    private static readonly string[] OrganizationAttributeWords = { "created", "date", "level", "count", "status", "id" };
    private static readonly string[] SectionPrefixes = { "Customer:", "Organization:" };

    /// <summary>
    /// Keeps only the rows whose organization is accepted by <paramref name="keepOrganization"/>.
    /// Table sheets carry an organization column, directory sheets group their rows under
    /// "Customer: Organization" section rows, and a sheet matching neither shape is reported as
    /// unfilterable - guessing there would either drop valid data or keep another customer's.
    /// </summary>
    public static SpreadsheetText Convert(string fileName, byte[] xlsx, Func<string, bool>? keepOrganization = null)
    {
        var text = new global::System.Text.StringBuilder();
        int totalRows = 0;
        int keptRows = 0;
        var unfilteredSheets = new List<string>();

        using var stream = new MemoryStream(xlsx);
        using var doc = SpreadsheetDocument.Open(stream, false);

        // A workbook lacking a workbook part or sheets gives empty text and zero counts instead of
        // throwing.
        var sheets = doc.WorkbookPart?.Workbook?.Sheets?.Elements<Sheet>().ToList() ?? new List<Sheet>();
        var stringTable = doc.WorkbookPart?.SharedStringTablePart?.SharedStringTable;
        var sharedStrings = stringTable?.Elements<SharedStringItem>().Select(i => i.InnerText).ToArray() ?? Array.Empty<string>();

        foreach (var sheet in sheets)
        {
            if (sheet.Id?.Value == null) continue;
            if (doc.WorkbookPart!.GetPartById(sheet.Id.Value!) is not WorksheetPart wsPart) continue;

            var rows = ReadRows(wsPart, sharedStrings);
            // A sheet with no non-blank rows produces no output, not even a heading line.
            if (rows.Count == 0) continue;

            // The first non-blank row is always taken as the header and is printed even when every
            // data row is filtered out.
            var header = rows[0];
            var dataRows = rows.Skip(1).ToList();
            // Counts rows before filtering, so TotalRows minus KeptRows tells how many were
            // dropped.
            totalRows += dataRows.Count;

            var keptRowsInSheet = dataRows;
            var filterNote = string.Empty;
            if (keepOrganization != null)
            {
                if (TryFilter(header, dataRows, keepOrganization, out var filtered))
                {
                    keptRowsInSheet = filtered;
                }
                else if (dataRows.Count > 0)
                {
                    unfilteredSheets.Add(sheet.Name?.Value ?? string.Empty);
                    keptRowsInSheet = new List<string[]>();
                    filterNote = " (no organization column found: rows left out)";
                }
            }
            keptRows += keptRowsInSheet.Count;

            text.AppendLine($"### File: {fileName} | Sheet: {sheet.Name?.Value} | Rows: {keptRowsInSheet.Count}{filterNote}");
            text.AppendLine(Join(header));
            foreach (var row in keptRowsInSheet)
            {
                text.AppendLine(Join(row));
            }
            text.AppendLine();
        }

        return new SpreadsheetText(fileName, text.ToString(), totalRows, keptRows, unfilteredSheets);
    }

    /// <summary>
    /// First tries an organization column by name, then falls back to "Customer: X" / "Organization: X"
    /// section rows, for sheets whose header rows name no organization column.
    /// </summary>
    private static bool TryFilter(string[] header, List<string[]> rows, Func<string, bool> keepOrganization, out List<string[]> kept)
    {
        var orgColumn = OrganizationColumn(header);
        if (orgColumn >= 0)
        {
            // Rows with a blank or missing organization cell are dropped; the name is trimmed
            // before the predicate sees it.
            kept = rows.Where(r => orgColumn < r.Length && !string.IsNullOrWhiteSpace(r[orgColumn])
                                   && keepOrganization(r[orgColumn].Trim())).ToList();
            return true;
        }

        var hasSections = rows.Any(r => SectionName(r) != null);
        if (!hasSections)
        {
            // Returning false tells the caller to drop the whole sheet rather than keep these
            // rows.
            kept = rows;
            return false;
        }

        kept = new List<string[]>();
        // Rows before the first section row stay null, so they are never kept.
        bool? keepRow = null;
        foreach (var row in rows)
        {
            var section = SectionName(row);
            if (section != null)
            {
                keepRow = keepOrganization(section);
            }
            // Each section row is kept together with its own group, and its result carries on
            // until the next section row.
            if (keepRow == true) kept.Add(row);
        }
        return true;
    }

    private static int OrganizationColumn(string[] header)
    {
        var candidates = header.Select((name, index) => (Name: name.Trim(), Index: index))
            .Where(c => OrganizationHeaderWords.Any(w => c.Name.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
        var exact = candidates.FirstOrDefault(c => OrganizationNameHeaders.Contains(c.Name, StringComparer.OrdinalIgnoreCase));
        // Exact names take precedence over position: in "Org ID | Organization Name" the second
        // column wins.
        if (exact.Name != null) return exact.Index;

        var other = candidates.FirstOrDefault(c => !OrganizationAttributeWords.Any(w => c.Name.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
        return other.Name == null ? -1 : other.Index;
    }

    private static string? SectionName(string[] row)
    {
        var first = row.FirstOrDefault(c => !string.IsNullOrWhiteSpace(c))?.Trim();
        if (first == null) return null;
        // "Customer: Contoso" gives "Contoso"; the section is read from the first non-blank cell,
        // not from column A.
        var prefix = SectionPrefixes.FirstOrDefault(p => first.StartsWith(p, StringComparison.OrdinalIgnoreCase));
        return prefix == null ? null : first[prefix.Length..].Trim();
    }

    private static List<string[]> ReadRows(WorksheetPart worksheetPart, string[] sharedStrings)
    {
        var result = new List<string[]>();
        var sheetData = worksheetPart.Worksheet?.Elements<SheetData>().FirstOrDefault();
        if (sheetData == null) return result;

        foreach (var row in sheetData.Elements<Row>())
        {
            var cells = new SortedDictionary<int, string>();
            int nextIndex = 0;
            foreach (var cell in row.Elements<Cell>())
            {
                // Cells without a reference follow on from the previous cell, because the file
                // format may leave out empty cells and their references.
                var columnIndex = ColumnIndex(cell.CellReference?.Value) ?? nextIndex;
                nextIndex = columnIndex + 1;
                cells[columnIndex] = CellText(cell, sharedStrings);
            }

            // Rows that are entirely blank are skipped here, so a blank first row never ends up as
            // the header.
            if (cells.Values.All(string.IsNullOrWhiteSpace)) continue;

            var maxIndex = cells.Keys.Max();
            // Gaps are filled with empty strings so that column positions match the header; "A1,
            // C1" becomes three values.
            var arr = new string[maxIndex + 1];
            for (int i = 0; i <= maxIndex; i++)
            {
                arr[i] = cells.TryGetValue(i, out var v) ? v : string.Empty;
            }
            result.Add(arr);
        }

        return result;
    }

    private static string CellText(Cell cell, string[] sharedStrings)
    {
        if (cell.DataType?.Value == CellValues.InlineString)
        {
            return Clean(cell.InlineString?.InnerText);
        }

        var raw = cell.CellValue?.InnerText;
        if (cell.DataType?.Value == CellValues.SharedString && int.TryParse(raw, out var index) && index >= 0 && index < sharedStrings.Length)
        {
            return Clean(sharedStrings[index]);
        }

        return Clean(raw);
    }

    private static string Clean(string? value)
    {
        // Line breaks and pipes are replaced because each row has to stay on one line and "|" is
        // the column separator.
        return (value ?? string.Empty).Replace("\r", " ").Replace("\n", " ").Replace("|", "/").Trim();
    }

    private static int? ColumnIndex(string? cellReference)
    {
        if (string.IsNullOrEmpty(cellReference)) return null;
        int column = 0;
        foreach (var ch in cellReference!)
        {
            if (!char.IsLetter(ch)) break;
            // Base-26 letters without a zero digit: "AB12" gives 1*26+2 = 28, which is index 27.
            column = column * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
        }
        return column == 0 ? (int?)null : column - 1;
    }

    private static string Join(string[] values)
    {
        return string.Join(" | ", values);
    }
}

/// <summary>Plain-text rendering of one .xlsx workbook plus a count of the rows in it.</summary>
public sealed class SpreadsheetText
{
    public SpreadsheetText(string fileName, string text, int totalRows, int keptRows, IReadOnlyList<string> unfilteredSheets)
    {
        FileName = fileName;
        Text = text;
        TotalRows = totalRows;
        KeptRows = keptRows;
        UnfilteredSheets = unfilteredSheets;
    }

    public string FileName { get; }

    public string Text { get; }

    /// <summary>Rows before the organization filter was applied.</summary>
    public int TotalRows { get; }

    /// <summary>Rows that survived the organization filter.</summary>
    public int KeptRows { get; }

    /// <summary>
    /// Sheets whose rows were left out because no organization column could be found - their
    /// rows cannot be matched to a customer, and guessing would mix customers' data.
    /// </summary>
    public IReadOnlyList<string> UnfilteredSheets { get; }

    /// <summary>
    /// Set when <see cref="Truncate"/> cut the text to fit the size limit.
    /// </summary>
    public bool Truncated { get; private set; }

    /// <summary>
    /// Cuts the text at a whole-line boundary to fit <paramref name="maxCharacters"/>, so the
    /// model sees a coherent (if partial) sheet rather than a dangling partial record.
    /// </summary>
    public SpreadsheetText Truncate(int maxCharacters)
    {
        if (Text.Length <= maxCharacters) return this;

        // Searching from maxCharacters-1 keeps the cut within the limit; when there is no newline
        // after position 0 the text is cut hard at maxCharacters.
        var cut = Text.LastIndexOf('\n', Math.Max(0, maxCharacters - 1));
        // The notice that is appended makes the result longer than maxCharacters.
        var trimmed = Text[..(cut > 0 ? cut : maxCharacters)]
                      + Environment.NewLine
                      + $"[... {FileName} truncated here to fit the analysis size limit; the remaining rows are not shown ...]"
                      + Environment.NewLine;
        // Counts are copied from the original, so they describe the full workbook, not the
        // truncated text.
        return new SpreadsheetText(FileName, trimmed, TotalRows, KeptRows, UnfilteredSheets) { Truncated = true };
    }
}
