/*
 * One flattened row for exporting a template to CSV: company, board and priority names in place of
 * nested objects, text fields, budget hours, update stamps, and a task count alongside the task
 * notes.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiTemplateCsvRowModel
    {
        public string CompanyName { get; set; }

        public string Name { get; set; }

        public string BoardName { get; set; }

        public string PriorityName { get; set; }

        public string Summary { get; set; }

        public string Problem { get; set; }

        public double? HoursBudget { get; set; }

        public string InternalAnalysis { get; set; }

        public string LastUpdated { get; set; }

        public string UpdatedBy { get; set; }

        /// <summary>
        /// Stored separately from TaskNotes.Count; nothing here keeps the two equal.
        /// </summary>
        public int TaskCount { get; set; }

        /// <summary>
        /// Starts empty, so a template with no tasks yields an empty list rather than null.
        /// </summary>
        public List<string> TaskNotes { get; set; } = [];
    }
}
