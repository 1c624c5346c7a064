/*
 * Carries the inputs of a restore-user task: ids, who restored it, a billable seats confirmation,
 * a link and selected license offer ids.
 */
namespace TalleRex.EnterpriseServer.Base.Scheduling.Models
{
    public class RestoreUserTaskExecuteDataModel
    {
        public int AccountId { get; set; }
        public int ItemId { get; set; }
        public int RestoredBy { get; set; }
        public bool ConfirmBillableSeats { get; set; }
        public string RestoredAccountLink { get; set; }
        /// <summary>
        /// Starts as an empty array, not null.
        /// </summary>
        public string[] SelectedLicenseOfferIds { get; set; } = new string[0];
    }
}
