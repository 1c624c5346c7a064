namespace TalleRex.EnterpriseServer.Base.PasswordFilter
{
	/// <summary>
	/// Same shape as PasswordFilterRequestModel. The two types are kept apart, so changing one does
	/// not change the other.
	/// </summary>
	public class PasswordChangeNotifyRequestModel
    {
        public string Username { get; set; }
        public string Password { get; set; }

        public string Key { get; set; }
    }

	public class PasswordFilterRequestModel
    {
        public string Username { get; set; }
        public string Password { get; set; }

        public string Key { get; set; }
    }
}
