/*
 * Board type record: id, name and the board it belongs to.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiBoardType
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public ConnectWiseApiBoardInfo Board { get; set; }
    }
}
