/*
 * Builds an Excel workbook, as bytes, of the negative-sentiment tickets fetched from the Azure
 * index for a date range and company. The exchange server controller measures and builds every
 * row: first a localized note row, then the header, then one row per ticket. The column widths
 * measured for each ticket row are merged into one running set, which goes to the report together
 * with the rows. A null or empty ticket list gives an empty byte array, not a workbook.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

public class SentimentReportService(
    IAzureIndexConnector azureIndexConnector,
    IExchangeServerController exchangeServerController) : ISentimentReportService
{
    /// <summary>
    /// Resource key for the note text. Localize returns the key itself when no resource string is
    /// found.
    /// </summary>
    private const string NegativeSentimentReportNoteKey = "NegativeSentimentReportNote";

    private static readonly Type ResourceType = typeof(SentimentReportService);

    /// <summary>
    /// The resource base name is this class's full name, and it is looked up in this class's own
    /// assembly.
    /// </summary>
    private static readonly ResourceManager ResourceManager =
        new(
            ResourceType.FullName ?? ResourceType.Name,
            ResourceType.Assembly);

    public async Task<byte[]> ExportNegativeSentimentTicketsToExcelAsync(
        DateTime dateFrom,
        DateTime dateTo,
        string company,
        CancellationToken cancellationToken)
    {
        var tickets = await azureIndexConnector.GetNegativeSentimentTicketsAsync(
            dateFrom,
            dateTo,
            company,
            cancellationToken);

        return GenerateExcelFromTickets(tickets);
    }

    private byte[] GenerateExcelFromTickets(List<NegativeSentimentTicket> tickets)
    {
        if (tickets == null || !tickets.Any())
        {
            return [];
        }

        // The graphics surface and font are used to measure cell text for the column widths.
        var graphics = exchangeServerController.GetSimpleGraphics(GraphicsUnit.Pixel);
        var font = exchangeServerController.GetSimpleFont();
        var header = new List<string>
        {
            "Ticket ID", "Summary", "Customer", "Contact Name", 
            "Contact Email", "Owner", "Closed Date", "Sentiment Score", 
            "Positive", "Neutral", "Negative"
        };
        // Row numbers start at 1, so the note is row 1, the header is row 2 and tickets start at
        // row 3.
        uint rowNumber = 1;
        // Has as many cells as the header, with only the first one filled, so the note row spans
        // the same columns.
        var noteRow = new string[header.Count];
        noteRow[0] = Localize(NegativeSentimentReportNoteKey);

        var noteRowDefinition = exchangeServerController.SingleRow(graphics, font, out var columnWidth, rowNumber++, noteRow);
        // The out parameter replaces the widths measured for the note row with the header's
        // widths, so the long note text does not set the width of the first column.
        var headerRowDefinition = exchangeServerController.SingleRow(graphics, font, out columnWidth, rowNumber++, header.ToArray());
        var rows = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();

        foreach (var ticket in tickets)
        {
            var closedDate = "";

            // ClosedDate is a string. When it is empty or cannot be parsed, the cell stays blank.
            if (DateTimeOffset.TryParse(ticket.ClosedDate, out var date))
            {
                closedDate = date.ToString("yyyy-MM-dd HH:mm");
            }

            // Scores use the invariant culture, so the decimal point is the same on any server
            // culture. The sentiment score gets one decimal place and the three class scores get
            // two, so 0.456 becomes "0.46".
            var data = new List<string>
            {
                ticket.TicketId, ticket.Summary ?? "", ticket.CustomerName, 
                ticket.ContactName, ticket.ContactEmail, ticket.OwnerName, 
                closedDate, ticket.SentimentScore.ToString("F1", CultureInfo.InvariantCulture), 
                ticket.PositiveScore.ToString("F2", CultureInfo.InvariantCulture), 
                ticket.NeutralScore.ToString("F2", CultureInfo.InvariantCulture), 
                ticket.NegativeScore.ToString("F2", CultureInfo.InvariantCulture)
            };

            var row = exchangeServerController.SingleRowMultiLineCellValues(graphics, font, out var rowColumnWidth, rowNumber++, data.ToArray());
            // Folds this row's measured widths into the running columnWidth that is passed to the
            // report at the end.
            exchangeServerController.MergeColumnInfo(columnWidth, rowColumnWidth);
            rows.Add(row);
        }

        return exchangeServerController.GenerateExcelReportGeneral("Negative Sentiment Tickets", 
            noteRowDefinition, rows.ToArray(), columnWidth, headerRowDefinition);
    }
    
    /// <summary>
    /// ResourceManager.GetString looks the key up for the current UI culture. If nothing is found,
    /// the raw key is shown.
    /// </summary>
    private static string Localize(string key) => ResourceManager.GetString(key) ?? key;
}
