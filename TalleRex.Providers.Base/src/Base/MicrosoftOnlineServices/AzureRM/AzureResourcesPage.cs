/*
 * One page of resources with its page index and size plus the total count.
 */
#region


#endregion

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

public class AzureResourcesPage
{
    public AzureResource[] Items { get; set; }

    public int TotalCount { get; set; }

    public int PageIndex { get; set; }

    public int PageSize { get; set; }
}
