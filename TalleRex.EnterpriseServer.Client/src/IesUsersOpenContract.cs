namespace TalleRex.EnterpriseServer {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://smbsaas/TalleRex/enterpriseserver", Name="esUsersOpen")]
    public interface IesUsersOpenContract {
        
        [System.ServiceModel.OperationContractAttribute()]
        UserInfo GetUserByEmail(string email, string key);
        
        [System.ServiceModel.OperationContractAttribute()]
        UserSettings GetUserSettings(int userId, string settingsName);

        [System.ServiceModel.OperationContractAttribute()]
        int AddSelfCreatedUser(UserInfo user, bool sendLetter, string baseApproveUrl);

        [System.ServiceModel.OperationContractAttribute()]
        void InviteUser(string inviteKey);
        
        [System.ServiceModel.OperationContractAttribute()]
        void RemoveNeedApprovingForUser(int userId);
    }
}
