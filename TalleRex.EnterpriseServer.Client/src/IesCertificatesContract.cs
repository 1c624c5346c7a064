using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace TalleRex.EnterpriseServer {
    
    [ServiceContractAttribute(Namespace="http://elvilio/TalleRex/enterpriseserver", Name="esCertificates")]
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    public interface IesCertificatesContract {
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificatesPaged GetCertificatesPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted);
        
        [OperationContractAttribute]
        int AddCertificate(string description, bool isPrivate, int userId, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagItemModel[] tagTypes, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, System.DateTime createdDate, System.DateTime updatedDate, int createdBy, int updatedBy, byte[] cert, string password);
        
        [OperationContractAttribute]
        void DeleteCertificate(int id);
        
        [OperationContractAttribute]
        void DisableCertificate(int id);
        
        [OperationContractAttribute]
        void EnableCertificate(int id);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.Documentation.Certificates.Certificate GetCertificateById(int id);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificateHistory[] GetCertificatesHistory(int id);
        
        [OperationContractAttribute]
        void UpdateCertificate(int certificateId, string description, bool isPrivate, int userId, System.DateTime createdDate, System.DateTime updatedDate, int updatedBy, byte[] cert, string password);
        
        [OperationContractAttribute]
        void UpdateCertificateWithTags(int certificateId, string description, bool isPrivate, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagItemModel[] selectedTags, int updatedBy, byte[] cert, string password);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificatesLogPaged GetCertificatesLogPaged(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        
        [OperationContractAttribute]
        byte[] GetCertificateValueById(int id);
        
        [OperationContractAttribute]
        string GetPasswordValueById(int id);
        
        [OperationContractAttribute]
        byte[] GetCertificateValueByIdVersion(int id, string version);
        
        [OperationContractAttribute]
        void SetRequiresAuthorization(int[] ids, bool required);
    }
}
