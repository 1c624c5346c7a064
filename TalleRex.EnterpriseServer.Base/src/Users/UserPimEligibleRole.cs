namespace TalleRex.EnterpriseServer.Base.Users
{
	/// <summary>
	/// PIM-eligible directory role of a user.
	/// One user can have many.
	/// </summary>
	public class UserPimEligibleRole
	{
		public int Id { get; set; }

		public int UserId { get; set; }

		/// <summary>
		/// The role id is kept as a string, unlike Id and UserId.
		/// </summary>
		public string PimEntraRoleId { get; set; }

		public string PimEntraRoleName { get; set; }
	}
}
