using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding.Metadata;
using Microsoft.Extensions.Options;

namespace TalleRex.EnterpriseServer.Helpers;

/// <summary>
/// The model metadata provider Startup registers in place of MVC's. Nothing in the code asks more of
/// it than MVC's default metadata (from the details providers MvcOptions configures).
/// </summary>
public class CustomModelMetadataProvider : DefaultModelMetadataProvider
{
    public CustomModelMetadataProvider(ICompositeMetadataDetailsProvider detailsProvider, IOptions<MvcOptions> optionsAccessor)
        : base(detailsProvider, optionsAccessor)
    {
    }
}
