namespace TalleRex.EnterpriseServer.Base.Users
{
	/// <summary>
	/// PIM-eligible group membership of a user.
	/// One user can have many.
	/// </summary>
	public class UserPimEligibleGroup
	{
		public int Id { get; set; }

		public int UserId { get; set; }

		/// <summary>
		/// The group id is kept as a string, unlike Id and UserId.
		/// </summary>
		public string PimEntraGroupId { get; set; }

		public string PimEntraGroupName { get; set; }
	}
}
