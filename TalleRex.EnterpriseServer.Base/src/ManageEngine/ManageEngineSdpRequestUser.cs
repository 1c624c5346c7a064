/*
 * A user record whose Id is a string, unlike the long ids on requests and notes.
 */
namespace TalleRex.EnterpriseServer.Base.ManageEngine
{
    public class ManageEngineSdpRequestUser
    {
        public string Id { get;set;}
        public string FirstName { get;set;}
        public string LastName { get;set; }
        public string EmailId { get;set; }
    }
}
