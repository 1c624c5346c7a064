namespace TalleRex.EnterpriseServer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esNotesLogSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [System.ComponentModel.ToolboxItem(false)]
    public class esNotesLog : TalleRex.Core.Web.ServiceProxy, IesNotesLogContract {
        public esNotesLog() {
            this.Url = "http://localhost/esNotesLog.asmx";
            this.Configure(null);
        }
        
        public esNotesLog(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esNotesLog.asmx";
            this.Configure(config);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetNotesLogPaged", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Documentation.Notes.NotesLogPaged GetNotesLogPaged(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetNotesLogPaged", new object[] {
                        noteId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Notes.NotesLogPaged)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Documentation.Notes.NotesLogPaged> GetNotesLogPagedAsync(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetNotesLogPaged", new object[] {
                        noteId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows})));
            return ((TalleRex.EnterpriseServer.Base.Documentation.Notes.NotesLogPaged)(results[0]));
        }
    }
}
