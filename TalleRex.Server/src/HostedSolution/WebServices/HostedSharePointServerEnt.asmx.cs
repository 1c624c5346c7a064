namespace TalleRex.Providers.HostedSolution.WebServices
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using TalleRex.Server;
    using TalleRex.Providers.SharePoint;
    using System.Web.Http;
    using TalleRex.Core.Web;

    [ToolboxItem(false)]
    [RoutePrefix("HostedSharePointServerEnt")]
    [SecurityPolicy("ServerPolicy")]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [DebuggerStepThrough]
    [DesignerCategory("")]
    public class HostedSharePointServerEntController : ApiController
    {
        private HostedSharePointServerEnt _service = new HostedSharePointServerEnt();

        [Route("Enterprise_GetSupportedLanguages")]
        [HttpGet]
        public Int32[] Enterprise_GetSupportedLanguages()
        {
            return _service.Enterprise_GetSupportedLanguages();
        }

        [Route("Enterprise_GetSiteCollections")]
        [HttpGet]
        public SharePointEnterpriseSiteCollection[] Enterprise_GetSiteCollections()
        {
            return _service.Enterprise_GetSiteCollections();
        }

        [Route("Enterprise_GetSiteCollection")]
        [HttpPost]
        public SharePointEnterpriseSiteCollection Enterprise_GetSiteCollection([FromBody] String url)
        {
            return _service.Enterprise_GetSiteCollection(url);
        }

        [Route("Enterprise_CreateSiteCollection")]
        [HttpPost]
        public void Enterprise_CreateSiteCollection([FromBody] SharePointEnterpriseSiteCollection siteCollection)
        {
            _service.Enterprise_CreateSiteCollection(siteCollection);
        }

        [FromBody]
        public class Enterprise_UpdateQuotasArgs
        {
            public String url { get; set; }
            public Int64 maxSize;
            public Int64 warningSize;
        }

        [Route("Enterprise_UpdateQuotas")]
        [HttpPost]
        public void Enterprise_UpdateQuotas([FromBody] Enterprise_UpdateQuotasArgs body)
        {
            _service.Enterprise_UpdateQuotas(body.url, body.maxSize, body.warningSize);
        }

        [Route("Enterprise_CalculateSiteCollectionsDiskSpace")]
        [HttpPost]
        public SharePointSiteDiskSpace[] Enterprise_CalculateSiteCollectionsDiskSpace([FromBody] String[] urls)
        {
            return _service.Enterprise_CalculateSiteCollectionsDiskSpace(urls);
        }

        [Route("Enterprise_DeleteSiteCollection")]
        [HttpPost]
        public void Enterprise_DeleteSiteCollection([FromBody] SharePointEnterpriseSiteCollection siteCollection)
        {
            _service.Enterprise_DeleteSiteCollection(siteCollection);
        }

        [FromBody]
        public class Enterprise_BackupSiteCollectionArgs
        {
            public String url { get; set; }
            public String filename { get; set; }
            public Boolean zip = false;
        }

        [Route("Enterprise_BackupSiteCollection")]
        [HttpPost]
        public String Enterprise_BackupSiteCollection([FromBody] Enterprise_BackupSiteCollectionArgs body)
        {
            return _service.Enterprise_BackupSiteCollection(body.url, body.filename, body.zip);
        }

        [FromBody]
        public class Enterprise_RestoreSiteCollectionArgs
        {
            public SharePointEnterpriseSiteCollection siteCollection;
            public String filename { get; set; }
        }

        [Route("Enterprise_RestoreSiteCollection")]
        [HttpPost]
        public void Enterprise_RestoreSiteCollection([FromBody] Enterprise_RestoreSiteCollectionArgs body)
        {
            _service.Enterprise_RestoreSiteCollection(body.siteCollection, body.filename);
        }

        [FromBody]
        public class Enterprise_GetTempFileBinaryChunkArgs
        {
            public String path { get; set; }
            public Int64 offset = 0;
            public Int32 length = 0;
        }

        [Route("Enterprise_GetTempFileBinaryChunk")]
        [HttpPost]
        public byte[] Enterprise_GetTempFileBinaryChunk([FromBody] Enterprise_GetTempFileBinaryChunkArgs body)
        {
            return _service.Enterprise_GetTempFileBinaryChunk(body.path, body.offset, body.length);
        }

        [FromBody]
        public class Enterprise_AppendTempFileBinaryChunkArgs
        {
            public String fileName { get; set; }
            public String path { get; set; }
            public byte[] chunk { get; set; }
        }

        [Route("Enterprise_AppendTempFileBinaryChunk")]
        [HttpPost]
        public String Enterprise_AppendTempFileBinaryChunk([FromBody] Enterprise_AppendTempFileBinaryChunkArgs body)
        {
            return _service.Enterprise_AppendTempFileBinaryChunk(body.fileName, body.path, body.chunk);
        }

        [Route("Enterprise_GetSiteCollectionSize")]
        [HttpPost]
        public Int64 Enterprise_GetSiteCollectionSize([FromBody] String url)
        {
            return _service.Enterprise_GetSiteCollectionSize(url);
        }

        [FromBody]
        public class Enterprise_SetPeoplePickerOuArgs
        {
            public String site { get; set; }
            public String ou { get; set; }
        }

        [Route("Enterprise_SetPeoplePickerOu")]
        [HttpPost]
        public void Enterprise_SetPeoplePickerOu([FromBody] Enterprise_SetPeoplePickerOuArgs body)
        {
            _service.Enterprise_SetPeoplePickerOu(body.site, body.ou);
        }
    }
}
