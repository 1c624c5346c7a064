/*
 * String constants naming the channels a guarded action can arrive through.
 */
namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    public static class GuardedActionChannels
    {
        public const string AiKey = "ai-key";
        public const string Mcp = "mcp";
        public const string Api = "api";
    }
}
