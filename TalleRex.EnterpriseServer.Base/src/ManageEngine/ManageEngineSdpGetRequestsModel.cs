/*
 * Two settable criteria: a technician email and an in-progress status flag.
 */
namespace TalleRex.EnterpriseServer.Base.ManageEngine
{
    public class ManageEngineSdpGetRequestsModel
    {
        public string TechnicianEmailId { get;set;}
        public bool StatusInProgress { get;set;}
    }
}
