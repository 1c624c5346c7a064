namespace TalleRex.Portal.ExchangeServer.UserControls
{
    /// <summary>
    /// A separate delegate type from the one in TalleRex.Portal.ExchangeOnline.UserControls, so the
    /// two cannot be assigned to each other.
    /// </summary>
    public delegate void MessageEventHandler(object sender, MessageEventArgs e);
}
