/*
 * Board item record: its id and name, plus the board it belongs to.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiBoardItem
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public ConnectWiseApiBoardInfo Board { get; set; }
    }
}
