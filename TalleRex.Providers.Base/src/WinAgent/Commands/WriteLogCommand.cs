/*
 * A plain log entry made of a source, a message and a WriteLogCommandLogType.
 */
namespace TalleRex.Providers.WinAgent.Commands
{
    public class WriteLogCommand
    {
        public string Source { get; set; }
        public string Message { get; set; }
        public WriteLogCommandLogType Type { get; set; }
    }
}
