/*
 * A state or region with a display name and code; it holds no link to its country.
 */
namespace TalleRex.EnterpriseServer.Base.RegionalData
{
    public class State
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
