namespace TalleRex.EnterpriseServer.Base.Documentation.Passwords
{
    /// <summary>
    /// A password as a shared passwords list shows it: no secret, only what names it.
    /// </summary>
    public class PasswordsAccessTokenViewDbModel
    {
        public int Id { get; set; }

        public string PasswordDescription { get; set; }

        public int PasswordUserId { get; set; }
    }
}
