/*
 * Minimal board reference (id, name, project-board flag) that other board, template and ticket
 * models embed.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiBoardInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsProjectBoard { get; set; }
    }
}
