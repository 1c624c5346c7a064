using System;
using System.Web;
using System.Web.Http;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using TalleRex.Providers.FTP;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;
using TalleRex.Core;
using TalleRex.Core.Web;


namespace TalleRex.EnterpriseServer.WebServices
{
	/// <summary>
	/// Summary description for esGallery
	/// </summary>
	[RoutePrefix("esGallery")]
	[ToolboxItem(false)]
	[SecurityPolicy("ServerPolicy")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("")]
	public class esGalleryController : ApiController
	{
        private esGallery _service = new esGallery();

        [Route("GetAlbumsByUserId/{userId}")]
        [HttpPost]
        public TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.GalleryAlbumViewModel[] GetAlbumsByUserId(int userId, [Optional][FromBody] string tagType)
        {
            return this._service.GetAlbumsByUserId(
                userId,
                tagType
            );
        }

        [Route("GetAlbumImages/{galleryAlbumId}")]
        [HttpGet]
        public TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.GalleryAlbumImageViewModel[] GetAlbumImages(long galleryAlbumId)
        {
            return this._service.GetAlbumImages(
                galleryAlbumId
            );
        }

        [Route("GetAlbumWithAvailablePeersById/{id}/{userId}")]
        [HttpGet]
        public TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.GalleryAlbumViewModel GetAlbumWithAvailablePeersById(long id, int userId)
        {
            return this._service.GetAlbumWithAvailablePeersById(
                id,
                userId
            );
        }

        [Route("AddAlbum")]
        [HttpPost]
        public long AddAlbum([FromBody] TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.GalleryAlbumViewModel newAlbum)
        {
            return this._service.AddAlbum(
                newAlbum
            );
        }

        [Route("DeleteAlbum/{id}/{userId}/{itemId}")]
        [HttpDelete]
        public void DeleteAlbum(long id, int userId, int itemId)
        {
            this._service.DeleteAlbum(
                id,
                userId,
                itemId
            );
        }

        [Route("UpdateAlbumName/{id}/{userId}/{newName}")]
        [HttpPatch]
        public void UpdateAlbumName(long id, int userId, string newName)
        {
            this._service.UpdateAlbumName(
                id,
                userId,
                newName
            );
        }

        [Route("UpdateAlbum")]
        [HttpPatch]
        public void UpdateAlbum([FromBody] TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.GalleryAlbumViewModel updateAlbum)
        {
            this._service.UpdateAlbum(
                updateAlbum
            );
        }

        [Route("AddImage")]
        [HttpPost]
        public TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.GalleryAlbumImageViewModel AddImage([FromBody] AddImageArgs body)
        {
            return this._service.AddImage(
                body.albumId,
                body.userId,
                body.fileName,
                body.base64StringContent,
                body.dateOfCreation,
                body.itemId,
                body.tagInfo
            );
        }

        [Route("DeleteImages/{userId}/{itemId}")]
        [HttpDelete]
        public void DeleteImages([FromBody] long[] ids, int userId, int itemId)
        {
            this._service.DeleteImages(
                ids,
                userId,
                itemId
            );
        }

        [Route("UpdateImageTitle/{id}/{userId}")]
        [HttpPatch]
        public void UpdateImageTitle(long id, int userId, [FromBody] string newTitle)
        {
            this._service.UpdateImageTitle(
                id,
                userId,
                newTitle
            );
        }

        [Route("UpdateImageDescription/{id}/{userId}")]
        [HttpPatch]
        public void UpdateImageDescription(long id, int userId, [FromBody] string newDescription)
        {
            this._service.UpdateImageDescription(
                id,
                userId,
                newDescription
            );
        }

        [Route("UpdateImageIsMainFlag")]
        [HttpPost]
        public void UpdateImageIsMainFlag([FromBody] UpdateImageIsMainFlagArgs body)
        {
            this._service.UpdateImageIsMainFlag(
                body.id,
                body.userId,
                body.albumId,
                body.isMainImage
            );
        }

        [Route("UpdateImagesTags/{userId}/{itemId}")]
        [HttpPatch]
        public void UpdateImagesTags(int userId, [FromBody] ImagesTagsViewModel imagesTagsViewModel, int itemId)
        {
            this._service.UpdateImagesTags(
                userId,
                imagesTagsViewModel,
                itemId
            );
        }

        [Route("GetImagesTags/{userId}")]
        [HttpPost]
        public TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.ImagesTagsViewModel GetImagesTags(int userId, [FromBody] System.Collections.Generic.List<long> imageIds)
        {
            return this._service.GetImagesTags(
                userId,
                imageIds
            );
        }

        [Route("GetTagsImages/{userId}/{albumId}")]
        [HttpPost]
        public TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.TaggedImageViewModel[] GetTagsImages(int userId, long albumId, [FromBody] List<ImageTagViewModel> selectedTags)
        {
            return this._service.GetTagsImages(
                userId,
                albumId,
                selectedTags
            );
        }

        [Route("UpdateImagesAlbums")]
        [HttpPost]
        public void UpdateImagesAlbums([FromBody] UpdateImagesAlbumsArgs body)
        {
            this._service.UpdateImagesAlbums(
                body.imagesIds,
                body.albumsIds,
                body.userId,
                body.itemId
            );
        }

        [FromBody]
        public class AddImageArgs
        {
            public long albumId;
            public string fileName { get; set; }
            public string base64StringContent { get; set; }
            public int userId;
            public DateTime dateOfCreation;
            public int itemId;
            [OptionalField]
            public string tagInfo;
        }
        [FromBody]
        public class UpdateImageIsMainFlagArgs
        {
            public long id;
            public int userId;
            public long albumId;
            public bool isMainImage;
        }
        [FromBody]
        public class UpdateImagesAlbumsArgs
        {
            public List<long> imagesIds { get; set; }
            public List<long> albumsIds { get; set; }
            public int userId;
            public int itemId;
        }
	}
}
