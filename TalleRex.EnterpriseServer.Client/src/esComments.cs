namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esCommentsSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public class esComments : TalleRex.Core.Web.ServiceProxy, IesCommentsContract {
        
        /// <remarks/>
        public esComments() {
            this.Url = "http://localhost/esComments.asmx";
            this.Configure(null);
        }
        
        public esComments(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esComments.asmx";
            this.Configure(config);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetComments", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetComments(int userId, string itemTypeId, int itemId) {
            object[] results = this.Invoke("GetComments", new object[] {
                        userId,
                        itemTypeId,
                        itemId});
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddComment", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddComment(string itemTypeId, int itemId, string commentText, int severityId) {
            object[] results = this.Invoke("AddComment", new object[] {
                        itemTypeId,
                        itemId,
                        commentText,
                        severityId});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteComment", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteComment(int commentId) {
            object[] results = this.Invoke("DeleteComment", new object[] {
                        commentId});
            return ((int)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<System.Data.DataSet> GetCommentsAsync(int userId, string itemTypeId, int itemId) {
            object[] results = await this.InvokeTaskAsync("GetComments", new object[] {
                        userId,
                        itemTypeId,
                        itemId});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<int> AddCommentAsync(string itemTypeId, int itemId, string commentText, int severityId) {
            object[] results = await this.InvokeTaskAsync("AddComment", new object[] {
                        itemTypeId,
                        itemId,
                        commentText,
                        severityId});
            return ((int)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<int> DeleteCommentAsync(int commentId) {
            object[] results = await this.InvokeTaskAsync("DeleteComment", new object[] {
                        commentId});
            return ((int)(results[0]));
        }
    }
}
