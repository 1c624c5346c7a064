namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// A customer linked to a check-in point (a time entry link of type 1): the user id, company and user name.
    /// </summary>
    public class CheckInCustomer
    {
        public int Id { get; set; }
        public string CompanyName { get; set; }
        public string UserName { get; set; }
    }
}
