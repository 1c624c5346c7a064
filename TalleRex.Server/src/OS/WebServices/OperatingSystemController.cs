using System;
using System.Collections.Generic;
using System.Web.Http;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using TalleRex.Core.Web;
using TalleRex.Core;
using SystemFile = TalleRex.Providers.Base.OS.SystemFile;
using QuotaType = TalleRex.Providers.Base.OS.QuotaType;
using FileLinkType = TalleRex.Providers.Base.Core.FileLinkType;
using SystemServiceStatus = TalleRex.Providers.Base.Common.SystemServiceStatus;

namespace TalleRex.Providers.OS.WebServices
{
  [ToolboxItem( false )]
  [RoutePrefix( "OperatingSystem" )]
  [DesignerCategory( "" )]
  [GeneratedCode( "TalleRex", "2.0.0.2586" )]
  [SecurityPolicy( "ServerPolicy" )]
  [DebuggerStepThrough]
  public class OperatingSystemController : ApiController
  {

    #region Private fields

    private OperatingSystem _service = new OperatingSystem();

    #endregion

    #region Methods

    [HttpPost]
    [Route( "CreatePackageFolder" )]
    public string CreatePackageFolder( [FromBody] string initialPath )
    {
      return _service.CreatePackageFolder( initialPath );
    }

    [HttpPost]
    [Route( "FileExists" )]
    public bool FileExists( [FromBody] string path )
    {
      return _service.FileExists( path );
    }

    [HttpPost]
    [Route( "DirectoryExists" )]
    public bool DirectoryExists( [FromBody] string path )
    {
      return _service.DirectoryExists( path );
    }

    [Route( "GetFile" )]
    [HttpPost]
    public SystemFile GetFile( [FromBody] string path )
    {
      return _service.GetFile( path );
    }

    [Route( "GetFiles" )]
    [HttpPost]
    public SystemFile[] GetFiles( [FromBody] string path )
    {
      return _service.GetFiles( path );
    }

    [FromBody]
    public class GetDirectoriesRecursiveArgs
    {
      public string rootFolder { get; set; }
      public string path { get; set; }
    }
    [HttpPost]
    [Route( "GetDirectoriesRecursive" )]
    public SystemFile[] GetDirectoriesRecursive( [FromBody] GetDirectoriesRecursiveArgs body )
    {
      return _service.GetDirectoriesRecursive( body.rootFolder, body.path );
    }

    [FromBody]
    public class GetFilesRecursiveArgs
    {
      public string rootFolder { get; set; }
      public string path { get; set; }
    }
    [HttpPost]
    [Route( "GetFilesRecursive" )]
    public SystemFile[] GetFilesRecursive( [FromBody] GetFilesRecursiveArgs body )
    {
      return _service.GetFilesRecursive( body.rootFolder, body.path );
    }

    [FromBody]
    public class GetFilesRecursiveByPatternArgs
    {
      public string rootFolder { get; set; }
      public string path { get; set; }
      public string pattern { get; set; }
    }
    [HttpPost]
    [Route( "GetFilesRecursiveByPattern" )]
    public SystemFile[] GetFilesRecursiveByPattern( [FromBody] GetFilesRecursiveByPatternArgs body )
    {
      return _service.GetFilesRecursiveByPattern( body.rootFolder, body.path, body.pattern );
    }

    [HttpPost]
    [Route( "GetFilesAndDirectoriesRecursive" )]
    public FileCheckResult[] GetFilesAndDirectoriesRecursive( [FromBody] string path )
    {
      return _service.GetFilesAndDirectoriesRecursive( path );
    }

    [HttpPost]
    [Route( "GetFileBinaryContent" )]
    public byte[] GetFileBinaryContent( [FromBody] string path )
    {
      return _service.GetFileBinaryContent( path );
    }

    [FromBody]
    public class GetFileBinaryContentUsingEncodingArgs
    {
      public string path { get; set; }
      public string encoding { get; set; }
    }
    [HttpPost]
    [Route( "GetFileBinaryContentUsingEncoding" )]
    public byte[] GetFileBinaryContentUsingEncoding( [FromBody] GetFileBinaryContentUsingEncodingArgs body )
    {
      return _service.GetFileBinaryContentUsingEncoding( body.path, body.encoding );
    }

    [FromBody]
    public class GetFileBinaryChunkArgs
    {
      public string path { get; set; }
      public long offset;
      public int length;
    }
    [HttpPost]
    [Route( "GetFileBinaryChunk" )]
    public byte[] GetFileBinaryChunk( [FromBody] GetFileBinaryChunkArgs body )
    {
      return _service.GetFileBinaryChunk( body.path, body.offset, body.length );
    }

    [HttpPost]
    [Route( "GetFileTextContent" )]
    public string GetFileTextContent( [FromBody] string path )
    {
      return _service.GetFileTextContent( path );
    }

    [HttpPost]
    [Route( "CreateFile" )]
    public void CreateFile( [FromBody] string path )
    {
      _service.CreateFile( path );
    }

    [HttpPost]
    [Route( "CreateDirectory" )]
    public void CreateDirectory( [FromBody] string path )
    {
      _service.CreateDirectory( path );
    }

    [FromBody]
    public class ChangeFileAttributesArgs
    {
      public string path { get; set; }
      public DateTime createdTime;
      public DateTime changedTime;
    }
    [Route( "ChangeFileAttributes" )]
    [HttpPost, HttpPatch]
    public void ChangeFileAttributes( [FromBody] ChangeFileAttributesArgs body )
    {
      _service.ChangeFileAttributes( body.path, body.createdTime, body.changedTime );
    }

    [HttpPost]
    [Route( "DeleteFile" )]
    public void DeleteFile( [FromBody] string path )
    {
      _service.DeleteFile( path );
    }

    [HttpPost]
    [Route( "DeleteFiles" )]
    public void DeleteFiles( [FromBody] string[] files )
    {
      _service.DeleteFiles( files );
    }

    [Route( "DeleteEmptyDirectories" )]
    [HttpPost]
    public void DeleteEmptyDirectories( [FromBody] string[] directories )
    {
      _service.DeleteEmptyDirectories( directories );
    }

    [FromBody]
    public class UpdateFileBinaryContentArgs
    {
      public string path { get; set; }
      public byte[] content { get; set; }
    }
    [HttpPost]
    [Route( "UpdateFileBinaryContent" )]
    public void UpdateFileBinaryContent( [FromBody] UpdateFileBinaryContentArgs body )
    {
      _service.UpdateFileBinaryContent( body.path, body.content );
    }

    [FromBody]
    public class UpdateFileBinaryContentUsingEncodingArgs
    {
      public string path { get; set; }
      public byte[] content { get; set; }
      public string encoding { get; set; }
    }
    [Route( "UpdateFileBinaryContentUsingEncoding" )]
    [HttpPost]
    public void UpdateFileBinaryContentUsingEncoding( [FromBody] UpdateFileBinaryContentUsingEncodingArgs body )
    {
      _service.UpdateFileBinaryContentUsingEncoding( body.path, body.content, body.encoding );
    }

    [FromBody]
    public class AppendFileBinaryContentArgs
    {
      public string path { get; set; }
      public byte[] chunk { get; set; }
    }
    [HttpPost]
    [Route( "AppendFileBinaryContent" )]
    public void AppendFileBinaryContent( [FromBody] AppendFileBinaryContentArgs body )
    {
      _service.AppendFileBinaryContent( body.path, body.chunk );
    }

    [FromBody]
    public class UpdateFileTextContentArgs
    {
      public string path { get; set; }
      public string content { get; set; }
    }
    [Route( "UpdateFileTextContent" )]
    [HttpPost]
    public void UpdateFileTextContent( [FromBody] UpdateFileTextContentArgs body )
    {
      _service.UpdateFileTextContent( body.path, body.content );
    }

    [FromBody]
    public class MoveFileArgs
    {
      public string sourcePath { get; set; }
      public string destinationPath { get; set; }
    }
    [Route( "MoveFile" )]
    [HttpPost]
    public void MoveFile( [FromBody] MoveFileArgs body )
    {
      _service.MoveFile( body.sourcePath, body.destinationPath );
    }

    [FromBody]
    public class CopyFileArgs
    {
      public string sourcePath { get; set; }
      public string destinationPath { get; set; }
    }
    [HttpPost]
    [Route( "CopyFile" )]
    public void CopyFile( [FromBody] CopyFileArgs body )
    {
      _service.CopyFile( body.sourcePath, body.destinationPath );
    }

    [FromBody]
    public class ZipFilesArgs
    {
      public string zipFile { get; set; }
      public string rootPath { get; set; }
      public string[] files { get; set; }
    }
    [HttpPost]
    [Route( "ZipFiles" )]
    public void ZipFiles( [FromBody] ZipFilesArgs body )
    {
      _service.ZipFiles( body.zipFile, body.rootPath, body.files );
    }

    [FromBody]
    public class UnzipFilesArgs
    {
      public string zipFile { get; set; }
      public string destFolder { get; set; }
    }
    [Route( "UnzipFiles" )]
    [HttpPost]
    public string[] UnzipFiles( [FromBody] UnzipFilesArgs body )
    {
      return _service.UnzipFiles( body.zipFile, body.destFolder );
    }

    [Route( "CreateAccessDatabase" )]
    [HttpPost]
    public void CreateAccessDatabase( [FromBody] string databasePath )
    {
      _service.CreateAccessDatabase( databasePath );
    }

    [FromBody]
    public class GetGroupPermissionsArgs
    {
      public string path { get; set; }
      public UserPermission[] users { get; set; }
      public string usersOU { get; set; }
    }
    [HttpPost]
    [Route( "GetGroupPermissions" )]
    public UserPermission[] GetGroupPermissions( [FromBody] GetGroupPermissionsArgs body )
    {
      return _service.GetGroupPermissions( body.path, body.users, body.usersOU );
    }

    [FromBody]
    public class GrantGroupPermissionsArgs
    {
      public string path { get; set; }
      public UserPermission[] users { get; set; }
      public string usersOU { get; set; }
      public bool resetChildPermissions;
    }
    [Route( "GrantGroupPermissions" )]
    [HttpPost]
    public void GrantGroupPermissions( [FromBody] GrantGroupPermissionsArgs body )
    {
      _service.GrantGroupPermissions( body.path, body.users, body.usersOU, body.resetChildPermissions );
    }

    [FromBody]
    public class SetQuotaLimitOnFolderArgs
    {
      public string path { get; set; }
      public QuotaType quotaType { get; set; }
      public string quotaLimit { get; set; }
      public int mode;
      public string wmiUserName { get; set; }
      public string wmiPassword { get; set; }
    }
    [HttpPost]
    [Route( "SetQuotaLimitOnFolder" )]
    public void SetQuotaLimitOnFolder( [FromBody] SetQuotaLimitOnFolderArgs body )
    {
      _service.SetQuotaLimitOnFolder( body.path, body.quotaType, body.quotaLimit, body.mode, body.wmiUserName, body.wmiPassword );
    }

    [FromBody]
    public class GetQuotaOnFolderArgs
    {
      public string folderPath { get; set; }
      public string wmiUserName { get; set; }
      public string wmiPassword { get; set; }
    }
    [HttpPost]
    [Route( "GetQuotaOnFolder" )]
    public Quota GetQuotaOnFolder( [FromBody] GetQuotaOnFolderArgs body )
    {
      return _service.GetQuotaOnFolder( body.folderPath, body.wmiUserName, body.wmiPassword );
    }

    [Route( "DeleteDirectoryRecursive" )]
    [HttpPost]
    public void DeleteDirectoryRecursive( [FromBody] string rootPath )
    {
      _service.DeleteDirectoryRecursive( rootPath );
    }

    [Route( "CheckFileServicesInstallation" )]
    [HttpGet]
    public bool CheckFileServicesInstallation()
    {
      return _service.CheckFileServicesInstallation();
    }

    [Route( "InstallFsrmService" )]
    [HttpGet]
    public bool InstallFsrmService()
    {
      return _service.InstallFsrmService();
    }
    [FromBody]
    public class LinkArgs
    {
      public string link { get; set; }
      public string target { get; set; }
      public FileLinkType mode { get; set; }
    }
    [Route( "Link" )]
    [HttpPost]
    public void Link( [FromBody] LinkArgs body )
    {
      _service.Link( body.link, body.target, body.mode );
    }

    [Route( "Unlink" )]
    [HttpPost]
    public void Unlink( [FromBody] string link )
    {
      _service.Unlink( link );
    }

    [HttpPost]
    [Route( "GetFolderGraph" )]
    public FolderGraph GetFolderGraph( [FromBody] string path )
    {
      return _service.GetFolderGraph( path );
    }

    [Route( "ExecuteSyncActions" )]
    [HttpPost]
    public void ExecuteSyncActions( [FromBody] FileSyncAction[] actions )
    {
      _service.ExecuteSyncActions( actions );
    }

    [HttpGet]
    [Route( "GetInstalledOdbcDrivers" )]
    public string[] GetInstalledOdbcDrivers()
    {
      return _service.GetInstalledOdbcDrivers();
    }

    [HttpGet]
    [Route( "GetDSNNames" )]
    public string[] GetDSNNames()
    {
      return _service.GetDSNNames();
    }

    [HttpGet]
    [Route( "GetDSN/{dsnName}" )]
    public SystemDSN GetDSN( string dsnName )
    {
      return _service.GetDSN( dsnName );
    }

    [HttpPost]
    [Route( "CreateDSN" )]
    public void CreateDSN( [FromBody] SystemDSN dsn )
    {
      _service.CreateDSN( dsn );
    }

    [Route( "UpdateDSN" )]
    [HttpPost]
    public void UpdateDSN( [FromBody] SystemDSN dsn )
    {
      _service.UpdateDSN( dsn );
    }

    [Route( "DeleteDSN/{dsnName}" )]
    [HttpDelete]
    public void DeleteDSN( string dsnName )
    {
      _service.DeleteDSN( dsnName );
    }

    [HttpGet]
    [Route( "GetTerminalServicesSessions" )]
    public TerminalSession[] GetTerminalServicesSessions()
    {
      return _service.GetTerminalServicesSessions();
    }

    [Route( "CloseTerminalServicesSession/{sessionId}" )]
    [HttpGet]
    public void CloseTerminalServicesSession( int sessionId )
    {
      _service.CloseTerminalServicesSession( sessionId );
    }

    [Route( "GetSystemProcesses" )]
    [HttpGet]
    public SystemProcess[] GetSystemProcesses()
    {
      return _service.GetSystemProcesses();
    }

    [HttpGet]
    [Route( "TerminateSystemProcess/{pid}" )]
    public void TerminateSystemProcess( int pid )
    {
      _service.TerminateSystemProcess( pid );
    }

    [Route( "GetSystemServices" )]
    [HttpGet]
    public SystemService[] GetSystemServices()
    {
      return _service.GetSystemServices();
    }

    [Route( "ChangeSystemServiceStatus/{id}/{status}" )]
    [HttpPatch]
    public void ChangeSystemServiceStatus( string id, SystemServiceStatus status )
    {
      _service.ChangeSystemServiceStatus( id, status );
    }

    [HttpGet]
    [Route( "GetWPIProducts/{tabId}/{keywordId}" )]
    public WPIProduct[] GetWPIProducts( string tabId, string keywordId )
    {
      return _service.GetWPIProducts( tabId, keywordId );
    }

    [HttpPost]
    [Route( "GetWPIProductsFiltered" )]
    public WPIProduct[] GetWPIProductsFiltered( [FromBody] string filter )
    {
      return _service.GetWPIProductsFiltered( filter );
    }

    [HttpGet]
    [Route( "GetWPIProductById/{productdId}" )]
    public WPIProduct GetWPIProductById( string productdId )
    {
      return _service.GetWPIProductById( productdId );
    }

    [Route( "GetWPITabs" )]
    [HttpGet]
    public WPITab[] GetWPITabs()
    {
      return _service.GetWPITabs();
    }

    [HttpPost]
    [Route( "InitWPIFeeds" )]
    public void InitWPIFeeds( [FromBody] string feedUrls )
    {
      _service.InitWPIFeeds( feedUrls );
    }

    [Route( "GetWPIKeywords" )]
    [HttpGet]
    public WPIKeyword[] GetWPIKeywords()
    {
      return _service.GetWPIKeywords();
    }

    [Route( "GetWPIProductsWithDependencies" )]
    [HttpPost]
    public WPIProduct[] GetWPIProductsWithDependencies( [FromBody] string[] products )
    {
      return _service.GetWPIProductsWithDependencies( products );
    }

    [Route( "InstallWPIProducts" )]
    [HttpPost]
    public void InstallWPIProducts( [FromBody] string[] products )
    {
      _service.InstallWPIProducts( products );
    }

    [HttpGet]
    [Route( "CancelInstallWPIProducts" )]
    public void CancelInstallWPIProducts()
    {
      _service.CancelInstallWPIProducts();
    }

    [Route( "GetWPIStatus" )]
    [HttpGet]
    public string GetWPIStatus()
    {
      return _service.GetWPIStatus();
    }

    [Route( "WpiGetLogFileDirectory" )]
    [HttpGet]
    public string WpiGetLogFileDirectory()
    {
      return _service.WpiGetLogFileDirectory();
    }

    [Route( "WpiGetLogsInDirectory" )]
    [HttpPost]
    public SettingPair[] WpiGetLogsInDirectory( [FromBody] string Path )
    {
      return _service.WpiGetLogsInDirectory( Path );
    }

    [Route( "GetLogNames" )]
    [HttpGet]
    public List<string> GetLogNames()
    {
      return _service.GetLogNames();
    }

    [HttpGet]
    [Route( "GetLogEntries/{logName}" )]
    public List<SystemLogEntry> GetLogEntries( string logName )
    {
      return _service.GetLogEntries( logName );
    }

    [HttpGet]
    [Route( "GetLogEntriesPaged/{logName}/{startRow}/{maximumRows}" )]
    public SystemLogEntriesPaged GetLogEntriesPaged( string logName, int startRow, int maximumRows )
    {
      return _service.GetLogEntriesPaged( logName, startRow, maximumRows );
    }

    [HttpGet]
    [Route( "ClearLog/{logName}" )]
    public void ClearLog( string logName )
    {
      _service.ClearLog( logName );
    }

    [Route( "RebootSystem" )]
    [HttpGet]
    public void RebootSystem()
    {
      _service.RebootSystem();
    }

    [FromBody]
    public class ExecuteArgs
    {
      public string path { get; set; }
      public string args { get; set; }
      [OptionalField]
      public string outputFile;
      [OptionalField]
      [DefaultFieldValueAttribute( false )]
      public bool append;
    }
    [HttpPost]
    [Route( "Execute" )]
    public string Execute( [FromBody] ExecuteArgs body )
    {
      return _service.Execute( body.path, body.args, body.outputFile, body.append );
    }

    [HttpPost]
    [Route( "TraceRoute" )]
    public TraceRouteResult TraceRoute( [FromBody] string host )
    {
      return _service.TraceRoute( host );
    }

    [FromBody]
    public class SetProxyArgs
    {
      public TalleRex.Providers.Common.ProxySettings httpProxy;
      public TalleRex.Providers.Common.ProxySettings httpsProxy;
      public TalleRex.Providers.Common.ProxySettings ftpProxy;
      public TalleRex.Providers.Common.ProxySettings socksProxy;
      public string bypassList { get; set; }
    }
    [HttpPost]
    [Route( "SetProxy" )]
    public void SetProxy( [FromBody] SetProxyArgs body )
    {
      _service.SetProxy( body.httpProxy, body.httpsProxy, body.ftpProxy, body.socksProxy, body.bypassList );
    }

    public struct GetProxyResult
    {
      public TalleRex.Providers.Common.ProxySettings httpProxy;
      public TalleRex.Providers.Common.ProxySettings httpsProxy;
      public TalleRex.Providers.Common.ProxySettings ftpProxy;
      public TalleRex.Providers.Common.ProxySettings socksProxy;
      public string bypassList;
    };
    [Route( "GetProxy" )]
    [HttpGet]
    public GetProxyResult GetProxy()
    {
      var result = new GetProxyResult();
      _service.GetProxy( out result.httpProxy, out result.httpsProxy, out result.ftpProxy, out result.socksProxy, out result.bypassList );
      return result;
    }

    [Route( "AuthenticationCheck" )]
    [HttpGet]
    public void AuthenticationCheck()
    {
      _service.AuthenticationCheck();
    }

    #endregion

  }
}
