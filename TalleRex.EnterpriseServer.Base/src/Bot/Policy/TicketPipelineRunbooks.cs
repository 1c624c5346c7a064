namespace TalleRex.EnterpriseServer.Base.Bot.Policy
{
    /// <summary>
    /// The names of the ticket pipeline's runbooks, whose texts the bot policy keeps under
    /// UserSettings.BotPolicyTicketRunbook(name) (BotController.GetBotPolicyOptions hands those that are set to the
    /// bot as BotPolicyOptions.TicketRunbooks). The list is
    /// empty: a runbook is added by its name here.
    /// </summary>
    public static class TicketPipelineRunbooks
    {
        public static readonly string[] Names = [];
    }
}
