using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

// Dieser Quellcode wurde automatisch generiert von wsdl, Version=2.0.50727.42.

namespace TalleRex.Providers.Statistics {

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="SiteAdminSoap", Namespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx")]
public class SiteAdmin : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    private System.Threading.SendOrPostCallback AddSiteOperationCompleted;
    
    private System.Threading.SendOrPostCallback AddSiteWithFTPOperationCompleted;
    
    private System.Threading.SendOrPostCallback UpdateSiteOperationCompleted;
    
    private System.Threading.SendOrPostCallback DeleteSiteOperationCompleted;
    
    private System.Threading.SendOrPostCallback DeleteSiteByNameOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetAllSitesOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetSitesForServerOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetSiteOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetSiteStatusOperationCompleted;
    
    private System.Threading.SendOrPostCallback MoveSiteOperationCompleted;
    
    public SiteAdmin() {
        this.Url = "http://127.0.0.1:9999/services/siteadmin.asmx";
    }
    
    public event AddSiteCompletedEventHandler AddSiteCompleted;
    
    public event AddSiteWithFTPCompletedEventHandler AddSiteWithFTPCompleted;
    
    public event UpdateSiteCompletedEventHandler UpdateSiteCompleted;
    
    public event DeleteSiteCompletedEventHandler DeleteSiteCompleted;
    
    public event DeleteSiteByNameCompletedEventHandler DeleteSiteByNameCompleted;
    
    public event GetAllSitesCompletedEventHandler GetAllSitesCompleted;
    
    public event GetSitesForServerCompletedEventHandler GetSitesForServerCompleted;
    
    public event GetSiteCompletedEventHandler GetSiteCompleted;
    
    public event GetSiteStatusCompletedEventHandler GetSiteStatusCompleted;
    
    public event MoveSiteCompletedEventHandler MoveSiteCompleted;
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.smartertools.com/smarterstats/SiteAdmin.asmx/AddSite", RequestNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", ResponseNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public GenericResult1 AddSite(string authUserName, string authPassword, string soUserName, string soPassword, string soFirstName, string soLastName, int ServerID, int SiteID, string DomainName, string LogDirectory, string LogFormat, string LogWildcard, int LogDaysBeforeDelete, string SmarterLogDirectory, int SmarterLogMonthsBeforeDelete, string ExportPath, string ExportPathURL, int TimeZoneID) {
        object[] results = this.Invoke("AddSite", new object[] {
                    authUserName,
                    authPassword,
                    soUserName,
                    soPassword,
                    soFirstName,
                    soLastName,
                    ServerID,
                    SiteID,
                    DomainName,
                    LogDirectory,
                    LogFormat,
                    LogWildcard,
                    LogDaysBeforeDelete,
                    SmarterLogDirectory,
                    SmarterLogMonthsBeforeDelete,
                    ExportPath,
                    ExportPathURL,
                    TimeZoneID});
        return ((GenericResult1)(results[0]));
    }
    
    public System.IAsyncResult BeginAddSite(string authUserName, string authPassword, string soUserName, string soPassword, string soFirstName, string soLastName, int ServerID, int SiteID, string DomainName, string LogDirectory, string LogFormat, string LogWildcard, int LogDaysBeforeDelete, string SmarterLogDirectory, int SmarterLogMonthsBeforeDelete, string ExportPath, string ExportPathURL, int TimeZoneID, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("AddSite", new object[] {
                    authUserName,
                    authPassword,
                    soUserName,
                    soPassword,
                    soFirstName,
                    soLastName,
                    ServerID,
                    SiteID,
                    DomainName,
                    LogDirectory,
                    LogFormat,
                    LogWildcard,
                    LogDaysBeforeDelete,
                    SmarterLogDirectory,
                    SmarterLogMonthsBeforeDelete,
                    ExportPath,
                    ExportPathURL,
                    TimeZoneID}, callback, asyncState);
    }
    
    public GenericResult1 EndAddSite(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((GenericResult1)(results[0]));
    }
    
    public void AddSiteAsync(string authUserName, string authPassword, string soUserName, string soPassword, string soFirstName, string soLastName, int ServerID, int SiteID, string DomainName, string LogDirectory, string LogFormat, string LogWildcard, int LogDaysBeforeDelete, string SmarterLogDirectory, int SmarterLogMonthsBeforeDelete, string ExportPath, string ExportPathURL, int TimeZoneID) {
        this.AddSiteAsync(authUserName, authPassword, soUserName, soPassword, soFirstName, soLastName, ServerID, SiteID, DomainName, LogDirectory, LogFormat, LogWildcard, LogDaysBeforeDelete, SmarterLogDirectory, SmarterLogMonthsBeforeDelete, ExportPath, ExportPathURL, TimeZoneID, null);
    }
    
    public void AddSiteAsync(string authUserName, string authPassword, string soUserName, string soPassword, string soFirstName, string soLastName, int ServerID, int SiteID, string DomainName, string LogDirectory, string LogFormat, string LogWildcard, int LogDaysBeforeDelete, string SmarterLogDirectory, int SmarterLogMonthsBeforeDelete, string ExportPath, string ExportPathURL, int TimeZoneID, object userState) {
        if ((this.AddSiteOperationCompleted == null)) {
            this.AddSiteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddSiteOperationCompleted);
        }
        this.InvokeAsync("AddSite", new object[] {
                    authUserName,
                    authPassword,
                    soUserName,
                    soPassword,
                    soFirstName,
                    soLastName,
                    ServerID,
                    SiteID,
                    DomainName,
                    LogDirectory,
                    LogFormat,
                    LogWildcard,
                    LogDaysBeforeDelete,
                    SmarterLogDirectory,
                    SmarterLogMonthsBeforeDelete,
                    ExportPath,
                    ExportPathURL,
                    TimeZoneID}, this.AddSiteOperationCompleted, userState);
    }
    
    private void OnAddSiteOperationCompleted(object arg) {
        if ((this.AddSiteCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.AddSiteCompleted(this, new AddSiteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.smartertools.com/smarterstats/SiteAdmin.asmx/AddSiteWithFTP", RequestNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", ResponseNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public GenericResult1 AddSiteWithFTP(string authUserName, string authPassword, string soUserName, string soPassword, string soFirstName, string soLastName, int ServerID, int SiteID, string DomainName, string LogFormat, string LogWildcard, int LogDaysBeforeDelete, string SmarterLogDirectory, int SmarterLogMonthsBeforeDelete, string ExportPath, string ExportPathURL, int TimeZoneID, string Directory, string ProxyType, string ProxyAddress, int ProxyPort, string ProxyUserName, string ProxyPassword, string Server, int Port, string Username, string Password, int IntervalHours) {
        object[] results = this.Invoke("AddSiteWithFTP", new object[] {
                    authUserName,
                    authPassword,
                    soUserName,
                    soPassword,
                    soFirstName,
                    soLastName,
                    ServerID,
                    SiteID,
                    DomainName,
                    LogFormat,
                    LogWildcard,
                    LogDaysBeforeDelete,
                    SmarterLogDirectory,
                    SmarterLogMonthsBeforeDelete,
                    ExportPath,
                    ExportPathURL,
                    TimeZoneID,
                    Directory,
                    ProxyType,
                    ProxyAddress,
                    ProxyPort,
                    ProxyUserName,
                    ProxyPassword,
                    Server,
                    Port,
                    Username,
                    Password,
                    IntervalHours});
        return ((GenericResult1)(results[0]));
    }
    
    public System.IAsyncResult BeginAddSiteWithFTP(string authUserName, string authPassword, string soUserName, string soPassword, string soFirstName, string soLastName, int ServerID, int SiteID, string DomainName, string LogFormat, string LogWildcard, int LogDaysBeforeDelete, string SmarterLogDirectory, int SmarterLogMonthsBeforeDelete, string ExportPath, string ExportPathURL, int TimeZoneID, string Directory, string ProxyType, string ProxyAddress, int ProxyPort, string ProxyUserName, string ProxyPassword, string Server, int Port, string Username, string Password, int IntervalHours, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("AddSiteWithFTP", new object[] {
                    authUserName,
                    authPassword,
                    soUserName,
                    soPassword,
                    soFirstName,
                    soLastName,
                    ServerID,
                    SiteID,
                    DomainName,
                    LogFormat,
                    LogWildcard,
                    LogDaysBeforeDelete,
                    SmarterLogDirectory,
                    SmarterLogMonthsBeforeDelete,
                    ExportPath,
                    ExportPathURL,
                    TimeZoneID,
                    Directory,
                    ProxyType,
                    ProxyAddress,
                    ProxyPort,
                    ProxyUserName,
                    ProxyPassword,
                    Server,
                    Port,
                    Username,
                    Password,
                    IntervalHours}, callback, asyncState);
    }
    
    public GenericResult1 EndAddSiteWithFTP(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((GenericResult1)(results[0]));
    }
    
    public void AddSiteWithFTPAsync(string authUserName, string authPassword, string soUserName, string soPassword, string soFirstName, string soLastName, int ServerID, int SiteID, string DomainName, string LogFormat, string LogWildcard, int LogDaysBeforeDelete, string SmarterLogDirectory, int SmarterLogMonthsBeforeDelete, string ExportPath, string ExportPathURL, int TimeZoneID, string Directory, string ProxyType, string ProxyAddress, int ProxyPort, string ProxyUserName, string ProxyPassword, string Server, int Port, string Username, string Password, int IntervalHours) {
        this.AddSiteWithFTPAsync(authUserName, authPassword, soUserName, soPassword, soFirstName, soLastName, ServerID, SiteID, DomainName, LogFormat, LogWildcard, LogDaysBeforeDelete, SmarterLogDirectory, SmarterLogMonthsBeforeDelete, ExportPath, ExportPathURL, TimeZoneID, Directory, ProxyType, ProxyAddress, ProxyPort, ProxyUserName, ProxyPassword, Server, Port, Username, Password, IntervalHours, null);
    }
    
    public void AddSiteWithFTPAsync(string authUserName, string authPassword, string soUserName, string soPassword, string soFirstName, string soLastName, int ServerID, int SiteID, string DomainName, string LogFormat, string LogWildcard, int LogDaysBeforeDelete, string SmarterLogDirectory, int SmarterLogMonthsBeforeDelete, string ExportPath, string ExportPathURL, int TimeZoneID, string Directory, string ProxyType, string ProxyAddress, int ProxyPort, string ProxyUserName, string ProxyPassword, string Server, int Port, string Username, string Password, int IntervalHours, object userState) {
        if ((this.AddSiteWithFTPOperationCompleted == null)) {
            this.AddSiteWithFTPOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddSiteWithFTPOperationCompleted);
        }
        this.InvokeAsync("AddSiteWithFTP", new object[] {
                    authUserName,
                    authPassword,
                    soUserName,
                    soPassword,
                    soFirstName,
                    soLastName,
                    ServerID,
                    SiteID,
                    DomainName,
                    LogFormat,
                    LogWildcard,
                    LogDaysBeforeDelete,
                    SmarterLogDirectory,
                    SmarterLogMonthsBeforeDelete,
                    ExportPath,
                    ExportPathURL,
                    TimeZoneID,
                    Directory,
                    ProxyType,
                    ProxyAddress,
                    ProxyPort,
                    ProxyUserName,
                    ProxyPassword,
                    Server,
                    Port,
                    Username,
                    Password,
                    IntervalHours}, this.AddSiteWithFTPOperationCompleted, userState);
    }
    
    private void OnAddSiteWithFTPOperationCompleted(object arg) {
        if ((this.AddSiteWithFTPCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.AddSiteWithFTPCompleted(this, new AddSiteWithFTPCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.smartertools.com/smarterstats/SiteAdmin.asmx/UpdateSite", RequestNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", ResponseNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public GenericResult1 UpdateSite(string authUserName, string authPassword, int SiteID, string DomainName, string LogDirectory, string LogFormat, string LogWildcard, int LogDaysBeforeDelete, string SmarterLogDirectory, int SmarterLogMonthsBeforeDelete, string ExportPath, string ExportPathURL, int TimeZoneID) {
        object[] results = this.Invoke("UpdateSite", new object[] {
                    authUserName,
                    authPassword,
                    SiteID,
                    DomainName,
                    LogDirectory,
                    LogFormat,
                    LogWildcard,
                    LogDaysBeforeDelete,
                    SmarterLogDirectory,
                    SmarterLogMonthsBeforeDelete,
                    ExportPath,
                    ExportPathURL,
                    TimeZoneID});
        return ((GenericResult1)(results[0]));
    }
    
    public System.IAsyncResult BeginUpdateSite(string authUserName, string authPassword, int SiteID, string DomainName, string LogDirectory, string LogFormat, string LogWildcard, int LogDaysBeforeDelete, string SmarterLogDirectory, int SmarterLogMonthsBeforeDelete, string ExportPath, string ExportPathURL, int TimeZoneID, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("UpdateSite", new object[] {
                    authUserName,
                    authPassword,
                    SiteID,
                    DomainName,
                    LogDirectory,
                    LogFormat,
                    LogWildcard,
                    LogDaysBeforeDelete,
                    SmarterLogDirectory,
                    SmarterLogMonthsBeforeDelete,
                    ExportPath,
                    ExportPathURL,
                    TimeZoneID}, callback, asyncState);
    }
    
    public GenericResult1 EndUpdateSite(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((GenericResult1)(results[0]));
    }
    
    public void UpdateSiteAsync(string authUserName, string authPassword, int SiteID, string DomainName, string LogDirectory, string LogFormat, string LogWildcard, int LogDaysBeforeDelete, string SmarterLogDirectory, int SmarterLogMonthsBeforeDelete, string ExportPath, string ExportPathURL, int TimeZoneID) {
        this.UpdateSiteAsync(authUserName, authPassword, SiteID, DomainName, LogDirectory, LogFormat, LogWildcard, LogDaysBeforeDelete, SmarterLogDirectory, SmarterLogMonthsBeforeDelete, ExportPath, ExportPathURL, TimeZoneID, null);
    }
    
    public void UpdateSiteAsync(string authUserName, string authPassword, int SiteID, string DomainName, string LogDirectory, string LogFormat, string LogWildcard, int LogDaysBeforeDelete, string SmarterLogDirectory, int SmarterLogMonthsBeforeDelete, string ExportPath, string ExportPathURL, int TimeZoneID, object userState) {
        if ((this.UpdateSiteOperationCompleted == null)) {
            this.UpdateSiteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateSiteOperationCompleted);
        }
        this.InvokeAsync("UpdateSite", new object[] {
                    authUserName,
                    authPassword,
                    SiteID,
                    DomainName,
                    LogDirectory,
                    LogFormat,
                    LogWildcard,
                    LogDaysBeforeDelete,
                    SmarterLogDirectory,
                    SmarterLogMonthsBeforeDelete,
                    ExportPath,
                    ExportPathURL,
                    TimeZoneID}, this.UpdateSiteOperationCompleted, userState);
    }
    
    private void OnUpdateSiteOperationCompleted(object arg) {
        if ((this.UpdateSiteCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.UpdateSiteCompleted(this, new UpdateSiteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.smartertools.com/smarterstats/SiteAdmin.asmx/DeleteSite", RequestNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", ResponseNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public GenericResult1 DeleteSite(string authUserName, string authPassword, int SiteID, bool DeleteFiles) {
        object[] results = this.Invoke("DeleteSite", new object[] {
                    authUserName,
                    authPassword,
                    SiteID,
                    DeleteFiles});
        return ((GenericResult1)(results[0]));
    }
    
    public System.IAsyncResult BeginDeleteSite(string authUserName, string authPassword, int SiteID, bool DeleteFiles, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("DeleteSite", new object[] {
                    authUserName,
                    authPassword,
                    SiteID,
                    DeleteFiles}, callback, asyncState);
    }
    
    public GenericResult1 EndDeleteSite(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((GenericResult1)(results[0]));
    }
    
    public void DeleteSiteAsync(string authUserName, string authPassword, int SiteID, bool DeleteFiles) {
        this.DeleteSiteAsync(authUserName, authPassword, SiteID, DeleteFiles, null);
    }
    
    public void DeleteSiteAsync(string authUserName, string authPassword, int SiteID, bool DeleteFiles, object userState) {
        if ((this.DeleteSiteOperationCompleted == null)) {
            this.DeleteSiteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteSiteOperationCompleted);
        }
        this.InvokeAsync("DeleteSite", new object[] {
                    authUserName,
                    authPassword,
                    SiteID,
                    DeleteFiles}, this.DeleteSiteOperationCompleted, userState);
    }
    
    private void OnDeleteSiteOperationCompleted(object arg) {
        if ((this.DeleteSiteCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.DeleteSiteCompleted(this, new DeleteSiteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.smartertools.com/smarterstats/SiteAdmin.asmx/DeleteSiteByName", RequestNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", ResponseNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public GenericResult1 DeleteSiteByName(string authUserName, string authPassword, string SiteName, bool DeleteFiles) {
        object[] results = this.Invoke("DeleteSiteByName", new object[] {
                    authUserName,
                    authPassword,
                    SiteName,
                    DeleteFiles});
        return ((GenericResult1)(results[0]));
    }
    
    public System.IAsyncResult BeginDeleteSiteByName(string authUserName, string authPassword, string SiteName, bool DeleteFiles, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("DeleteSiteByName", new object[] {
                    authUserName,
                    authPassword,
                    SiteName,
                    DeleteFiles}, callback, asyncState);
    }
    
    public GenericResult1 EndDeleteSiteByName(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((GenericResult1)(results[0]));
    }
    
    public void DeleteSiteByNameAsync(string authUserName, string authPassword, string SiteName, bool DeleteFiles) {
        this.DeleteSiteByNameAsync(authUserName, authPassword, SiteName, DeleteFiles, null);
    }
    
    public void DeleteSiteByNameAsync(string authUserName, string authPassword, string SiteName, bool DeleteFiles, object userState) {
        if ((this.DeleteSiteByNameOperationCompleted == null)) {
            this.DeleteSiteByNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteSiteByNameOperationCompleted);
        }
        this.InvokeAsync("DeleteSiteByName", new object[] {
                    authUserName,
                    authPassword,
                    SiteName,
                    DeleteFiles}, this.DeleteSiteByNameOperationCompleted, userState);
    }
    
    private void OnDeleteSiteByNameOperationCompleted(object arg) {
        if ((this.DeleteSiteByNameCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.DeleteSiteByNameCompleted(this, new DeleteSiteByNameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.smartertools.com/smarterstats/SiteAdmin.asmx/GetAllSites", RequestNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", ResponseNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public SiteInfoArrayResult GetAllSites(string authUserName, string authPassword, bool IncludeDetails) {
        object[] results = this.Invoke("GetAllSites", new object[] {
                    authUserName,
                    authPassword,
                    IncludeDetails});
        return ((SiteInfoArrayResult)(results[0]));
    }
    
    public System.IAsyncResult BeginGetAllSites(string authUserName, string authPassword, bool IncludeDetails, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("GetAllSites", new object[] {
                    authUserName,
                    authPassword,
                    IncludeDetails}, callback, asyncState);
    }
    
    public SiteInfoArrayResult EndGetAllSites(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((SiteInfoArrayResult)(results[0]));
    }
    
    public void GetAllSitesAsync(string authUserName, string authPassword, bool IncludeDetails) {
        this.GetAllSitesAsync(authUserName, authPassword, IncludeDetails, null);
    }
    
    public void GetAllSitesAsync(string authUserName, string authPassword, bool IncludeDetails, object userState) {
        if ((this.GetAllSitesOperationCompleted == null)) {
            this.GetAllSitesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllSitesOperationCompleted);
        }
        this.InvokeAsync("GetAllSites", new object[] {
                    authUserName,
                    authPassword,
                    IncludeDetails}, this.GetAllSitesOperationCompleted, userState);
    }
    
    private void OnGetAllSitesOperationCompleted(object arg) {
        if ((this.GetAllSitesCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetAllSitesCompleted(this, new GetAllSitesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.smartertools.com/smarterstats/SiteAdmin.asmx/GetSitesForServer", RequestNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", ResponseNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public SiteInfoArrayResult GetSitesForServer(string authUserName, string authPassword, int ServerID, bool IncludeDetails) {
        object[] results = this.Invoke("GetSitesForServer", new object[] {
                    authUserName,
                    authPassword,
                    ServerID,
                    IncludeDetails});
        return ((SiteInfoArrayResult)(results[0]));
    }
    
    public System.IAsyncResult BeginGetSitesForServer(string authUserName, string authPassword, int ServerID, bool IncludeDetails, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("GetSitesForServer", new object[] {
                    authUserName,
                    authPassword,
                    ServerID,
                    IncludeDetails}, callback, asyncState);
    }
    
    public SiteInfoArrayResult EndGetSitesForServer(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((SiteInfoArrayResult)(results[0]));
    }
    
    public void GetSitesForServerAsync(string authUserName, string authPassword, int ServerID, bool IncludeDetails) {
        this.GetSitesForServerAsync(authUserName, authPassword, ServerID, IncludeDetails, null);
    }
    
    public void GetSitesForServerAsync(string authUserName, string authPassword, int ServerID, bool IncludeDetails, object userState) {
        if ((this.GetSitesForServerOperationCompleted == null)) {
            this.GetSitesForServerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSitesForServerOperationCompleted);
        }
        this.InvokeAsync("GetSitesForServer", new object[] {
                    authUserName,
                    authPassword,
                    ServerID,
                    IncludeDetails}, this.GetSitesForServerOperationCompleted, userState);
    }
    
    private void OnGetSitesForServerOperationCompleted(object arg) {
        if ((this.GetSitesForServerCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetSitesForServerCompleted(this, new GetSitesForServerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.smartertools.com/smarterstats/SiteAdmin.asmx/GetSite", RequestNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", ResponseNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public SiteInfoResult GetSite(string authUserName, string authPassword, int SiteID) {
        object[] results = this.Invoke("GetSite", new object[] {
                    authUserName,
                    authPassword,
                    SiteID});
        return ((SiteInfoResult)(results[0]));
    }
    
    public System.IAsyncResult BeginGetSite(string authUserName, string authPassword, int SiteID, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("GetSite", new object[] {
                    authUserName,
                    authPassword,
                    SiteID}, callback, asyncState);
    }
    
    public SiteInfoResult EndGetSite(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((SiteInfoResult)(results[0]));
    }
    
    public void GetSiteAsync(string authUserName, string authPassword, int SiteID) {
        this.GetSiteAsync(authUserName, authPassword, SiteID, null);
    }
    
    public void GetSiteAsync(string authUserName, string authPassword, int SiteID, object userState) {
        if ((this.GetSiteOperationCompleted == null)) {
            this.GetSiteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSiteOperationCompleted);
        }
        this.InvokeAsync("GetSite", new object[] {
                    authUserName,
                    authPassword,
                    SiteID}, this.GetSiteOperationCompleted, userState);
    }
    
    private void OnGetSiteOperationCompleted(object arg) {
        if ((this.GetSiteCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetSiteCompleted(this, new GetSiteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.smartertools.com/smarterstats/SiteAdmin.asmx/GetSiteStatus", RequestNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", ResponseNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public SiteInfoResult GetSiteStatus(string authUserName, string authPassword, int SiteID) {
        object[] results = this.Invoke("GetSiteStatus", new object[] {
                    authUserName,
                    authPassword,
                    SiteID});
        return ((SiteInfoResult)(results[0]));
    }
    
    public System.IAsyncResult BeginGetSiteStatus(string authUserName, string authPassword, int SiteID, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("GetSiteStatus", new object[] {
                    authUserName,
                    authPassword,
                    SiteID}, callback, asyncState);
    }
    
    public SiteInfoResult EndGetSiteStatus(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((SiteInfoResult)(results[0]));
    }
    
    public void GetSiteStatusAsync(string authUserName, string authPassword, int SiteID) {
        this.GetSiteStatusAsync(authUserName, authPassword, SiteID, null);
    }
    
    public void GetSiteStatusAsync(string authUserName, string authPassword, int SiteID, object userState) {
        if ((this.GetSiteStatusOperationCompleted == null)) {
            this.GetSiteStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSiteStatusOperationCompleted);
        }
        this.InvokeAsync("GetSiteStatus", new object[] {
                    authUserName,
                    authPassword,
                    SiteID}, this.GetSiteStatusOperationCompleted, userState);
    }
    
    private void OnGetSiteStatusOperationCompleted(object arg) {
        if ((this.GetSiteStatusCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetSiteStatusCompleted(this, new GetSiteStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.smartertools.com/smarterstats/SiteAdmin.asmx/MoveSite", RequestNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", ResponseNamespace="http://www.smartertools.com/smarterstats/SiteAdmin.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public GenericResult1 MoveSite(string authUserName, string authPassword, int SiteID, int DestServerID, string DestSmarterLogPath, string DestLogFilePath, string DestExportPath, string DestExportPathURL, bool CopyFiles) {
        object[] results = this.Invoke("MoveSite", new object[] {
                    authUserName,
                    authPassword,
                    SiteID,
                    DestServerID,
                    DestSmarterLogPath,
                    DestLogFilePath,
                    DestExportPath,
                    DestExportPathURL,
                    CopyFiles});
        return ((GenericResult1)(results[0]));
    }
    
    public System.IAsyncResult BeginMoveSite(string authUserName, string authPassword, int SiteID, int DestServerID, string DestSmarterLogPath, string DestLogFilePath, string DestExportPath, string DestExportPathURL, bool CopyFiles, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("MoveSite", new object[] {
                    authUserName,
                    authPassword,
                    SiteID,
                    DestServerID,
                    DestSmarterLogPath,
                    DestLogFilePath,
                    DestExportPath,
                    DestExportPathURL,
                    CopyFiles}, callback, asyncState);
    }
    
    public GenericResult1 EndMoveSite(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((GenericResult1)(results[0]));
    }
    
    public void MoveSiteAsync(string authUserName, string authPassword, int SiteID, int DestServerID, string DestSmarterLogPath, string DestLogFilePath, string DestExportPath, string DestExportPathURL, bool CopyFiles) {
        this.MoveSiteAsync(authUserName, authPassword, SiteID, DestServerID, DestSmarterLogPath, DestLogFilePath, DestExportPath, DestExportPathURL, CopyFiles, null);
    }
    
    public void MoveSiteAsync(string authUserName, string authPassword, int SiteID, int DestServerID, string DestSmarterLogPath, string DestLogFilePath, string DestExportPath, string DestExportPathURL, bool CopyFiles, object userState) {
        if ((this.MoveSiteOperationCompleted == null)) {
            this.MoveSiteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMoveSiteOperationCompleted);
        }
        this.InvokeAsync("MoveSite", new object[] {
                    authUserName,
                    authPassword,
                    SiteID,
                    DestServerID,
                    DestSmarterLogPath,
                    DestLogFilePath,
                    DestExportPath,
                    DestExportPathURL,
                    CopyFiles}, this.MoveSiteOperationCompleted, userState);
    }
    
    private void OnMoveSiteOperationCompleted(object arg) {
        if ((this.MoveSiteCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.MoveSiteCompleted(this, new MoveSiteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    public new void CancelAsync(object userState) {
        base.CancelAsync(userState);
    }
}

}
