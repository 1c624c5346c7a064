using System.CodeDom.Compiler;
using System.ServiceModel;

namespace TalleRex.EnterpriseServer {
    [ServiceContractAttribute(Namespace="http://elvilio/TalleRex/enterpriseserver", Name="esComments")]
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    public interface IesCommentsContract {
        
        [OperationContractAttribute]
        System.Data.DataSet GetComments(int userId, string itemTypeId, int itemId);
        
        [OperationContractAttribute]
        int AddComment(string itemTypeId, int itemId, string commentText, int severityId);
        
        [OperationContractAttribute]
        int DeleteComment(int commentId);
    }
}
