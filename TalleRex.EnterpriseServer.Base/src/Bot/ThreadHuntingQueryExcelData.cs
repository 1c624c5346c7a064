using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// The result of a threat-hunting query, uploaded to a ticket as an Excel sheet: one header row,
    /// then rows that must each have as many cells as there are headers.
    /// </summary>
    public class ThreadHuntingQueryExcelData
    {
        public string QueryName { get; set; }
        public List<string> Headers { get; set; }
        public List<List<string>> Rows { get; set; }
    }
}
