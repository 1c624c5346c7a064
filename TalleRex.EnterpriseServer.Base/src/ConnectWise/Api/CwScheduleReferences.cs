/*
 * Small id-plus-label references that schedule entries use for their status and their type.
 */
using TalleRex.EnterpriseServer.Base.Common;


namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class CwScheduleStatusReference
    {
        public int? Id { get; set; }
        public string Name { get; set; }
    }

    public class CwScheduleTypeReference
    {
        public int? Id { get; set; }
        public string Identifier { get; set; }
    }
}
