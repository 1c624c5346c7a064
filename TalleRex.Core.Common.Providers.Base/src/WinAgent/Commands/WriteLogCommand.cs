/*
 * One log entry: its source, message text and a WriteLogCommandLogType value.
 */
namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    public class WriteLogCommand
    {
        public string Source { get; set; }

        public string Message { get; set; }

        public WriteLogCommandLogType Type { get; set; }
    }
}
