namespace TalleRex.Portal
{
    public partial class TalleRexModuleBase
    {
        /// <summary>The message box the module shows its outcome in (MessageBox: the module's own, else the page's).</summary>
        protected IMessageBoxControl MessageHelper => MessageBox;
    }

    public static class MessageBoxControlExtensions
    {
        /// <summary>A message with no description or exception.</summary>
        public static void RenderMessage(this IMessageBoxControl messageBox, MessageBoxType messageType, string message)
        {
            messageBox.RenderMessage(messageType, message, null, null);
        }
    }
}
