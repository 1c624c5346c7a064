namespace TalleRex.Providers.Base.Users
{
    /// <summary>
    /// A deleted peer, as IUserController.GetDeletedPeers returns it: the record UserAsyncWorker keeps
    /// of a peer when it is deleted (DeletedPeers table), names and address decrypted.
    /// </summary>
    public class DeletedPeer
    {
        public int Id { get; set; }
        public int PeerId { get; set; }
        public int AccountId { get; set; }
        public string Identifier { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public global::System.DateTime DeletedDate { get; set; }
    }
}
