using System.Collections.Generic;
using System.Text.Json;

namespace TalleRex.EnterpriseServer.Base.Bot.Policy
{
    /// <summary>
    /// The after-hours ticket feature's business hours, as the bot policy setting
    /// BotPolicyTicketAfterHoursBusinessHours stores them in JSON (BotController.GetBotPolicyOptions). The
    /// server does not read their fields: they are kept as stored, name by name, and handed on to the bot unchanged.
    /// </summary>
    public class BusinessHours : Dictionary<string, JsonElement>
    {
    }
}
