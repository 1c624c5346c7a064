namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// A ConnectWise member with the panel user it is linked to, if any (CheckInService.GetEmployees).
    /// </summary>
    public class Employee
    {
        public string Identifier { get; set; }
        public string Email { get; set; }
        public int? UserId { get; set; }
        public string AccountName { get; set; }
        public string DisplayName { get; set; }
    }
}
