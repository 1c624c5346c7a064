namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esGallerySoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [SecurityPolicyAttribute("ServerPolicy")]
    public class esGallery : TalleRex.Core.Web.ServiceProxy, IesGalleryContract {
        
        public esGallery() {
            this.Url = "http://localhost/esGallery.asmx";
            this.Configure(null);
        }
        
        public esGallery(IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esGallery.asmx";
            this.Configure(config);
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAlbumsByUserId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GalleryAlbumViewModel[] GetAlbumsByUserId(int userId, [System.Runtime.InteropServices.OptionalAttribute()] string tagType) {
            object[] results = this.Invoke("GetAlbumsByUserId", new object[] {
                        userId,
                        tagType});
            return ((GalleryAlbumViewModel[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAlbumImages", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GalleryAlbumImageViewModel[] GetAlbumImages(long galleryAlbumId) {
            object[] results = this.Invoke("GetAlbumImages", new object[] {
                        galleryAlbumId});
            return ((GalleryAlbumImageViewModel[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAlbumWithAvailablePeersById", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GalleryAlbumViewModel GetAlbumWithAvailablePeersById(long id, int userId) {
            object[] results = this.Invoke("GetAlbumWithAvailablePeersById", new object[] {
                        id,
                        userId});
            return ((GalleryAlbumViewModel)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddAlbum", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public long AddAlbum(GalleryAlbumViewModel newAlbum) {
            object[] results = this.Invoke("AddAlbum", new object[] {
                        newAlbum});
            return ((long)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteAlbum", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteAlbum(long id, int userId, int itemId) {
            this.Invoke("DeleteAlbum", new object[] {
                        id,
                        userId,
                        itemId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateAlbumName", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateAlbumName(long id, int userId, string newName) {
            this.Invoke("UpdateAlbumName", new object[] {
                        id,
                        userId,
                        newName});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateAlbum", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateAlbum([System.Xml.Serialization.XmlElementAttribute("updateAlbum")] GalleryAlbumViewModel updateAlbum1) {
            this.Invoke("UpdateAlbum", new object[] {
                        updateAlbum1});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddImage", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GalleryAlbumImageViewModel AddImage(long albumId, int userId, string fileName, string base64StringContent, System.DateTime dateOfCreation, int itemId, [System.Runtime.InteropServices.OptionalAttribute()] string tagInfo) {
            object[] results = this.Invoke("AddImage", new object[] {
                        albumId,
                        userId,
                        fileName,
                        base64StringContent,
                        dateOfCreation,
                        itemId,
                        tagInfo});
            return ((GalleryAlbumImageViewModel)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteImages", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteImages(long[] ids, int userId, int itemId) {
            this.Invoke("DeleteImages", new object[] {
                        ids,
                        userId,
                        itemId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateImageTitle", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateImageTitle(long id, int userId, string newTitle) {
            this.Invoke("UpdateImageTitle", new object[] {
                        id,
                        userId,
                        newTitle});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateImageDescription", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateImageDescription(long id, int userId, string newDescription) {
            this.Invoke("UpdateImageDescription", new object[] {
                        id,
                        userId,
                        newDescription});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateImageIsMainFlag", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateImageIsMainFlag(long id, int userId, long albumId, bool isMainImage) {
            this.Invoke("UpdateImageIsMainFlag", new object[] {
                        id,
                        userId,
                        albumId,
                        isMainImage});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateImagesTags", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateImagesTags(int userId, ImagesTagsViewModel imagesTagsViewModel, int itemId) {
            this.Invoke("UpdateImagesTags", new object[] {
                        userId,
                        imagesTagsViewModel,
                        itemId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetImagesTags", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ImagesTagsViewModel GetImagesTags(int userId, long[] imageIds) {
            object[] results = this.Invoke("GetImagesTags", new object[] {
                        userId,
                        imageIds});
            return ((ImagesTagsViewModel)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetTagsImages", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TaggedImageViewModel[] GetTagsImages(int userId, long albumId, ImageTagViewModel[] selectedTags) {
            object[] results = this.Invoke("GetTagsImages", new object[] {
                        userId,
                        albumId,
                        selectedTags});
            return ((TaggedImageViewModel[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateImagesAlbums", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateImagesAlbums(long[] imagesIds, long[] albumsIds, int userId, int itemId) {
            this.Invoke("UpdateImagesAlbums", new object[] {
                        imagesIds,
                        albumsIds,
                        userId,
                        itemId});
        }
        
        public async System.Threading.Tasks.Task<GalleryAlbumViewModel[]> GetAlbumsByUserIdAsync(int userId, [System.Runtime.InteropServices.OptionalAttribute()] string tagType) {
            object[] args = new object[] {
                    userId,
                    tagType};
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetAlbumsByUserId", args)));
            return ((GalleryAlbumViewModel[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<GalleryAlbumImageViewModel[]> GetAlbumImagesAsync(long galleryAlbumId) {
            object[] args = new object[] {
                    galleryAlbumId};
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetAlbumImages", args)));
            return ((GalleryAlbumImageViewModel[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<GalleryAlbumViewModel> GetAlbumWithAvailablePeersByIdAsync(long id, int userId) {
            object[] args = new object[] {
                    id,
                    userId};
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetAlbumWithAvailablePeersById", args)));
            return ((GalleryAlbumViewModel)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<long> AddAlbumAsync(GalleryAlbumViewModel newAlbum) {
            object[] args = new object[] {
                    newAlbum};
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("AddAlbum", args)));
            return ((long)(results[0]));
        }
        
        public async System.Threading.Tasks.Task DeleteAlbumAsync(long id, int userId, int itemId) {
            object[] args = new object[] {
                    id,
                    userId,
                    itemId};
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("DeleteAlbum", args)));
        }
        
        public async System.Threading.Tasks.Task UpdateAlbumNameAsync(long id, int userId, string newName) {
            object[] args = new object[] {
                    id,
                    userId,
                    newName};
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("UpdateAlbumName", args)));
        }
        
        public async System.Threading.Tasks.Task UpdateAlbumAsync([System.Xml.Serialization.XmlElementAttribute("updateAlbum")] GalleryAlbumViewModel updateAlbum1) {
            object[] args = new object[] {
                    updateAlbum1};
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("UpdateAlbum", args)));
        }
        
        public async System.Threading.Tasks.Task<GalleryAlbumImageViewModel> AddImageAsync(long albumId, int userId, string fileName, string base64StringContent, System.DateTime dateOfCreation, int itemId, [System.Runtime.InteropServices.OptionalAttribute()] string tagInfo) {
            object[] args = new object[] {
                    albumId,
                    userId,
                    fileName,
                    base64StringContent,
                    dateOfCreation,
                    itemId,
                    tagInfo};
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("AddImage", args)));
            return ((GalleryAlbumImageViewModel)(results[0]));
        }
        
        public async System.Threading.Tasks.Task DeleteImagesAsync(long[] ids, int userId, int itemId) {
            object[] args = new object[] {
                    ids,
                    userId,
                    itemId};
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("DeleteImages", args)));
        }
        
        public async System.Threading.Tasks.Task UpdateImageTitleAsync(long id, int userId, string newTitle) {
            object[] args = new object[] {
                    id,
                    userId,
                    newTitle};
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("UpdateImageTitle", args)));
        }
        
        public async System.Threading.Tasks.Task UpdateImageDescriptionAsync(long id, int userId, string newDescription) {
            object[] args = new object[] {
                    id,
                    userId,
                    newDescription};
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("UpdateImageDescription", args)));
        }
        
        public async System.Threading.Tasks.Task UpdateImageIsMainFlagAsync(long id, int userId, long albumId, bool isMainImage) {
            object[] args = new object[] {
                    id,
                    userId,
                    albumId,
                    isMainImage};
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("UpdateImageIsMainFlag", args)));
        }
        
        public async System.Threading.Tasks.Task UpdateImagesTagsAsync(int userId, ImagesTagsViewModel imagesTagsViewModel, int itemId) {
            object[] args = new object[] {
                    userId,
                    imagesTagsViewModel,
                    itemId};
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("UpdateImagesTags", args)));
        }
        
        public async System.Threading.Tasks.Task<ImagesTagsViewModel> GetImagesTagsAsync(int userId, long[] imageIds) {
            object[] args = new object[] {
                    userId,
                    imageIds};
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetImagesTags", args)));
            return ((ImagesTagsViewModel)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TaggedImageViewModel[]> GetTagsImagesAsync(int userId, long albumId, ImageTagViewModel[] selectedTags) {
            object[] args = new object[] {
                    userId,
                    albumId,
                    selectedTags};
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetTagsImages", args)));
            return ((TaggedImageViewModel[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task UpdateImagesAlbumsAsync(long[] imagesIds, long[] albumsIds, int userId, int itemId) {
            object[] args = new object[] {
                    imagesIds,
                    albumsIds,
                    userId,
                    itemId};
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("UpdateImagesAlbums", args)));
        }
    }
}
