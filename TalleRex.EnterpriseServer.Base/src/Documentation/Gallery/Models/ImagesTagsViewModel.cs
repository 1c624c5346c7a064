/*
 * Groups image ids with selected tags split into users, locations, devices and assets. No list is
 * initialized, so each one is null until set.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;

public class ImagesTagsViewModel
{
    public List<long> ImagesIds { get; set; }
    public List<ImageTagViewModel> SelectedUsersTags { get; set; }
    public List<ImageTagViewModel> SelectedLocationsTags { get; set; }
    public List<ImageTagViewModel> SelectedDevicesTags { get; set; }
    public List<ImageTagViewModel> SelectedAssetsTags { get; set; }
}
