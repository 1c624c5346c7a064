/*
 * Publishes a single read-only endpoint that returns the string array from
 * TransportAgentApiController.GetSbrAddresses. It is bound to the CommonPolicy WSE policy instead
 * of the ServerPolicy used by the administrative services.
 */
namespace TalleRex.EnterpriseServer.WebServices
{
    using System.ComponentModel;
    using Microsoft.Web.Services3;
    using Code.TransportAgentApi;
    using System.ServiceModel.Activation;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using System.Web.Services;
    using ServiceModel = System.ServiceModel;

    [WebService(Namespace = "http://smbsaas/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [ServiceContract(Namespace = "http://smbsaas/TalleRex/enterpriseserver")]
    [ToolboxItem(false)]
    [PolicyAttribute("CommonPolicy")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class esTransportAgentApi : WebService
    {
        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public string[] GetSbrAddresses()
        {
            // The array is returned exactly as the controller builds it, with no filtering or
            // ordering added here.
            return TransportAgentApiController.GetSbrAddresses();
        }
    }
}
