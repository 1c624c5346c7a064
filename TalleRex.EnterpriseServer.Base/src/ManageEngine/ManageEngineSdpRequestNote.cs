/*
 * A settable note record tied to a request by RequestId, with three boolean flags.
 */
namespace TalleRex.EnterpriseServer.Base.ManageEngine
{
    public class ManageEngineSdpRequestNote
    {
        public long Id { get;set;}
        public string Description { get;set;}
        public long RequestId { get;set;}
        public bool ShowToRequester { get;set;}
        public bool NotifyTechnician { get;set;}
        public bool AddToLinkedRequests { get;set;}
    }
}
