namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class UsersEntity
    {
        /// <summary>The password as stored: a hash when Salt is set, else the reversibly encrypted (or plain) text.</summary>
        public string Password { get; set; }
        public string Salt { get; set; }
    }
}
