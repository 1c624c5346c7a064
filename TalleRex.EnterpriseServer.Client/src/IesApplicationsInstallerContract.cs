namespace TalleRex.EnterpriseServer {
    using TalleRex.Core.Web;
    using System.Xml.Serialization;
    using System.Runtime.CompilerServices;
    using System.Web.Services;
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using TalleRex.Providers.WebAppGallery;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://elvilio/TalleRex/enterpriseserver", Name="esApplicationsInstal" +
        "ler")]
    public interface IesApplicationsInstallerContract {
        [System.ServiceModel.OperationContractAttribute()]
        int InstallApplication(InstallationInfo inst);

        [System.ServiceModel.OperationContractAttribute()]
        ApplicationInfo[] GetApplications(int packageId, string categoryId);

        [System.ServiceModel.OperationContractAttribute()]
        ApplicationCategory[] GetCategories();

        [System.ServiceModel.OperationContractAttribute()]
        ApplicationInfo GetApplication(int packageId, string applicationId);

        [System.ServiceModel.OperationContractAttribute()]
        GalleryWebAppStatus RequestGalleryWebAppInstall(int packageId, string webAppId);
    }
}
