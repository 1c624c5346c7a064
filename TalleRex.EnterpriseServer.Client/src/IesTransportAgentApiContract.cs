namespace TalleRex.EnterpriseServer {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://smbsaas/TalleRex/enterpriseserver", Name="esTransportAgentApi")]
    public interface IesTransportAgentApiContract {
        
        [System.ServiceModel.OperationContractAttribute()]
        string[] GetSbrAddresses();
    }
}
