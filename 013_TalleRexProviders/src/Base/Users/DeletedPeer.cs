namespace TalleRex.Providers.Base.Users
{
    /// <summary>
    /// A deleted peer, as IUserController.GetDeletedPeers returns it; no line of the tree reads a member of it.
    /// </summary>
    public class DeletedPeer
    {
    }
}
