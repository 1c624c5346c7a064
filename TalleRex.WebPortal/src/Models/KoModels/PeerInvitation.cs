namespace TalleRex.WebPortal.Models.KoModels
{
    /// <summary>
    /// A row of the peer invitations grid as the page's script model names its columns (the grid hides the
    /// CustomerName column from users who may not see customers).
    /// </summary>
    public class PeerInvitation
    {
        public string CustomerName { get; set; }
    }
}
