namespace TalleRex.EnterpriseServer.WebServices
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    using TalleRex.EnterpriseServer;
    using TalleRex.Providers.ResultObjects;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.Belnetia;
    using TalleRex.Providers.WebAppGallery;
    using System.Web.Http;

    [RoutePrefix("esWebApplicationGallery")]
    [ToolboxItem(false)]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [DesignerCategory("")]
    [Core.Web.SecurityPolicy("ServerPolicy")]
    [DebuggerStepThrough]
    public class esWebApplicationGalleryController : ApiController
    {
        private esWebApplicationGallery _service = new esWebApplicationGallery();
        [HttpGet, Route("InitFeeds/{packageId}")]
        public void InitFeeds(int packageId)
         {
            _service.InitFeeds(packageId);
        }
        [HttpPatch, Route("SetResourceLanguage/{packageId}")]
        public void SetResourceLanguage(int packageId, [FromBody] string resourceLanguage)
         {
            _service.SetResourceLanguage(packageId, resourceLanguage);
        }
        [HttpGet, Route("GetGalleryLanguages/{packageId}")]
        public GalleryLanguagesResult GetGalleryLanguages(int packageId)
         {
            return _service.GetGalleryLanguages(packageId);
        }
        [HttpGet, Route("GetGalleryApplicationsByServiceId/{serviceId}")]
        public GalleryApplicationsResult GetGalleryApplicationsByServiceId(int serviceId)
         {
            return _service.GetGalleryApplicationsByServiceId(serviceId);
        }
        [HttpGet, Route("GetGalleryApplications/{packageId}/{categoryId}")]
        public GalleryApplicationsResult GetGalleryApplications(int packageId, string categoryId)
         {
            return _service.GetGalleryApplications(packageId, categoryId);
        }
        [HttpGet, Route("GetInstaledApplications/{packageId}/{categoryId}")]
        public GalleryApplicationsResult GetInstaledApplications(int packageId, string categoryId)
         {
            return _service.GetInstaledApplications(packageId, categoryId);
        }

        [FromBody]
        public class InstallArgs
        {
            public int packageId;

            public string webAppId { get; set; }
            public string siteName { get; set; }
            public string virtualDir { get; set; }
            public List<DeploymentParameter> parameters { get; set; }
            public string languageId { get; set; }
        }


        [HttpPost, Route("GetGalleryApplicationsFiltered/{packageId}")]
        public GalleryApplicationsResult GetGalleryApplicationsFiltered(int packageId, [FromBody] string pattern)
         {
            return _service.GetGalleryApplicationsFiltered(packageId, pattern);
        }
        [HttpGet, Route("GetGalleryCategories/{packageId}")]
        public GalleryCategoriesResult GetGalleryCategories(int packageId)
         {
            return _service.GetGalleryCategories(packageId);
        }
        [MethodAccess("SpaceWebApplicationsGallery", RoleAccessType.View)]
        [HttpGet, Route("GetGalleryApplicationDetails/{packageId}/{applicationId}")]
        public GalleryApplicationResult GetGalleryApplicationDetails(int packageId, string applicationId)
         {
            return _service.GetGalleryApplicationDetails(packageId, applicationId);
        }
        [HttpGet, Route("GetGalleryApplicationParams/{packageId}/{applicationId}")]
        public DeploymentParametersResult GetGalleryApplicationParams(int packageId, string applicationId)
         {
            return _service.GetGalleryApplicationParams(packageId, applicationId);
        }
        [MethodAccess("SpaceWebApplicationsGallery", RoleAccessType.Full)]
        [HttpPost, Route("Install")]
        public StringResultObject Install([FromBody] InstallArgs body)
         {
            return _service.Install(body.packageId, body.webAppId, body.siteName, body.virtualDir, body.parameters, body.languageId);
        }
        [HttpGet, Route("GetGalleryApplicationStatus/{packageId}/{webAppId}")]
        public GalleryWebAppStatus GetGalleryApplicationStatus(int packageId, string webAppId)
         {
            return _service.GetGalleryApplicationStatus(packageId, webAppId);
        }
    }
}
