namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    /// <summary>
    /// A separate delegate type from the one in TalleRex.Portal.ExchangeServer.UserControls.
    /// </summary>
    public delegate void MessageEventHandler(object sender, MessageEventArgs e);
}
