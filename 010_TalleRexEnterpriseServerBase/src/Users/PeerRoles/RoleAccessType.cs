namespace TalleRex.EnterpriseServer.Base.Users.PeerRoles
{
    /// <summary>
    /// The numbers are not consecutive: 0, 1, 2, 22 and 50. They are not bit flags, so Add is not
    /// View combined with Edit.
    /// </summary>
    public enum RoleAccessType
    {
        DeniedAll = 0,
        View = 1,
        Edit = 2,
        Add = 22,
        Delete = 50,

    }
}
