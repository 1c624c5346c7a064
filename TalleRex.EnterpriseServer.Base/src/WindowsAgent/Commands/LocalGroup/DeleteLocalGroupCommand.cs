/*
 * Identifies a local group by both Name and SID, through ILocalGroupCommand.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalGroup
{
    public class DeleteLocalGroupCommand : ILocalGroupCommand
    {
        public string Name { get; set; }
        public string SID { get; set; }
    }
}
