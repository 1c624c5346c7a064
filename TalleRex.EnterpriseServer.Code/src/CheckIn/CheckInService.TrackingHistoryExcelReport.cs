using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using Polly;
using Azure.AI.OpenAI;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInService : ICheckInService
    {
        #region Utilities

        /// <summary>
        /// Retrieves the lunch time from the list of time entries, if available.
        /// </summary>
        /// <remarks>If there are multiple lunch break entries, only the first one is returned. The time
        /// is formatted as a 12-hour clock with AM/PM designation.</remarks>
        /// <param name="timeEntries">A list of time entries to search for a lunch break. If null or empty, returns an empty string.</param>
        /// <returns>A string representing the lunch break time in 12-hour format (for example, "12:30 PM") if a lunch break is
        /// found; otherwise, an empty string.</returns>
        public string GetLunchTime(IList<TimeEntry> timeEntries)
        {
            // Find the first lunch break entry
            if (timeEntries == null || !timeEntries.Any())
            {
                return string.Empty;
            }
            // Only the first LunchBreak point across all entries, in list order, is used; later
            // breaks are ignored even if they are more recent.
            var entryPoint = timeEntries.SelectMany(x => x.TimeEntryPoints).FirstOrDefault(x => x.Type == TimeEntryPointType.LunchBreak);
            if (entryPoint != null)
            {
                // InvariantCulture keeps the "AM"/"PM" designator fixed regardless of server
                // culture, e.g. 12:30 becomes "12:30 PM".
                return entryPoint.Date.ToString("h:mm tt", global::System.Globalization.CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        /// <summary>
        /// Retrieves an array of ticket identifiers associated with the specified time entries.
        /// </summary>
        /// <remarks>If the specified collection is null, empty, or the last entry is associated with a
        /// lunch break, the method returns an empty array. This method is useful for extracting open ticket
        /// information from a set of time entries.</remarks>
        /// <param name="timeEntries">A list of time entries from which to extract associated ticket identifiers. If null or empty, or if the last
        /// entry is a lunch break, the result is an empty array.</param>
        /// <returns>An array of strings containing the ticket identifiers for the last non-lunch-break time entry. Returns an
        /// empty array if the input is null, empty, or if the last entry is a lunch break.</returns>
        public string[] GetTickets(IList<TimeEntry> timeEntries)
        {
            if (timeEntries == null || !timeEntries.Any())
            {
                return Array.Empty<string>();
            }
            var lastTimeEntry = timeEntries.LastOrDefault();
            if (lastTimeEntry != null)
            {
                // Only the last point of the last entry decides; a lunch break earlier in that
                // entry does not suppress the tickets.
                var type = lastTimeEntry.TimeEntryPoints.LastOrDefault()?.Type;
                if (type == TimeEntryPointType.LunchBreak)
                {
                    return Array.Empty<string>();
                }
            }
            // Tickets come from every point of the last entry, so an Id listed on several points
            // appears more than once in the result.
            return lastTimeEntry?.TimeEntryPoints.SelectMany(x => x.Tickets).Select(x => x.Id).ToArray() ?? Array.Empty<string>();
        }

        #endregion

        #region Check In History

        /// <summary>
        /// Generates an Excel report containing check-in tracking history data as a byte array.
        /// </summary>
        /// <remarks>The report includes headers for each data column and formats values for readability.
        /// Multi-line cell values are used for Customers and Tickets columns. This method is suitable for exporting or
        /// archiving check-in history data in a standard Excel format.</remarks>
        /// <returns>A byte array containing the generated Excel file with check-in tracking history.</returns>
        public async Task<byte[]> GetCheckInTrackingHistoryExcelReport()
        {
            var data = await GetCheckInTrackingHistory(new DataQueryOptions());
            var graphics = _exchangeServerController.GetSimpleGraphics();
            var font = _exchangeServerController.GetSimpleFont();
            List<string> listValues = new List<string>
            {
                "Check In User",
                "Type",
                "Check In Date",
                "Duration Before",
                "Duration After",
                "Customers Before",
                "Customers After",
                "Tickets Before",
                "Tickets After",
                "Site Before",
                "Site After",
                "Date",
                "Editor"
            };
            uint number = 1;
            // The header takes row index 1, so data rows start at 2; the post-increment keeps each
            // row index unique and in order.
            var headerRow = _exchangeServerController.SingleRow(graphics, font, out List<double> lengths, number++, listValues.ToArray());
            List<Row> rows = new();
            foreach (var item in data.Data)
            {
                var checkInUser = item.CheckInUser ?? string.Empty;
                var type = item.Type?.ToString() ?? string.Empty;
                // CheckInDate may be null, leaving a null cell value, unlike the other columns,
                // which fall back to an empty string.
                var checkInDate = item.CheckInDate?.ToString("yyyy-MM-dd HH:mm");
                // The null check decides between an empty cell and a formatted span; the Zero
                // fallback only unwraps the nullable and is never reached with a null.
                var durationBefore = item.DurationBefore != null ? TimeSpanToLongString(item.DurationBefore ?? TimeSpan.Zero) : string.Empty;
                var durationAfter = item.DurationAfter != null ? TimeSpanToLongString(item.DurationAfter ?? TimeSpan.Zero) : string.Empty;
                // Customers are joined with a bare comma, while tickets below use ", " and gain a
                // "#" prefix, e.g. ids 12 and 34 become "#12, #34".
                var customersBefore = item.CustomersBefore != null ? string.Join(",", item.CustomersBefore) : string.Empty;
                var customersAfter = item.CustomersAfter != null ? string.Join(",", item.CustomersAfter) : string.Empty;
                var ticketsBefore = item.TicketsBefore != null ? string.Join(", ", item.TicketsBefore.Select(t => $"#{t}")) : string.Empty;
                var ticketsAfter = item.TicketsAfter != null ? string.Join(", ", item.TicketsAfter.Select(t => $"#{t}")) : string.Empty;
                var siteBefore = item.SiteBefore?.ToString() ?? string.Empty;
                var siteAfter = item.SiteAfter?.ToString() ?? string.Empty;
                // Date is not nullable, so every row carries an edit timestamp even when
                // CheckInDate is missing.
                var date = item.Date.ToString("yyyy-MM-dd HH:mm");
                var editor = item.Editor ?? string.Empty;
                // The order here must match the header list one to one; adding a column means
                // adding it in both lists at the same position.
                List<string> listValues2 = new List<string>
                {
                    checkInUser,
                    type,
                    checkInDate,
                    durationBefore,
                    durationAfter,
                    customersBefore,
                    customersAfter,
                    ticketsBefore,
                    ticketsAfter,
                    siteBefore,
                    siteAfter,
                    date,
                    editor
                };
                var row = _exchangeServerController.SingleRowMultiLineCellValues(graphics, font, out List<double> lengths2, number++, listValues2.ToArray());
                // Merging after each row lets the final widths fit the widest value seen in any
                // row, header included.
                _exchangeServerController.MergeColumnInfo(lengths, lengths2);
                rows.Add(row);
            }
            // The same lengths list passed to the header is passed here, so it must hold the
            // merged widths of all rows by this point.
            return _exchangeServerController.GenerateExcelReportGeneral("Check In History", headerRow, rows.ToArray(), lengths);
        }
        #endregion
    }

}
