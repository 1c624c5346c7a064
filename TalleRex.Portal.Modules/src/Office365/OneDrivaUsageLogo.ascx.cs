/*
 * Shows a one-user OneDrive status icon. On load it points the loading, blank and three coloured
 * OneDrive images at themed files. At pre-render it registers a startup script. For Office 365
 * accounts the script calls the portal's oneDriveInfo API for OrganizationItemId and
 * UserPrincipalName, then shows the normal, warning or error icon according to the percentage
 * used, with a usage tooltip. For any other account it shows only the blank icon. The host sets
 * the three properties before pre-render.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Office365
{
    public partial class OneDrivaUsageLogo : WebPortalControlBase
    {
        public int OrganizationItemId { get; set; }
        public string UserPrincipalName { get; set; }
        public bool IsO365Account { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The loading image is a server Image control and uses ImageUrl, while the others are
            // HtmlImage controls and use Src.
            imageLoading.ImageUrl = GetThemedImage("loading.gif");

            imageBlank.Src = GetThemedImage("Exchange/blank16.gif");
            imageOneDrive.Src = GetThemedImage("Exchange/onedrive_black_16.png");
            imageOneDriveWarning.Src = GetThemedImage("Exchange/onedrive_orange_16.png");
            imageOneDriveError.Src = GetThemedImage("Exchange/onedrive_red_16.png");
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            ClientScriptManager cs = Page.ClientScript;
            if (IsO365Account)
            {
                // The principal name is URI-escaped for the query string, and a null name becomes
                // an empty value.
                string url = ResolveUrl(string.Format("~/api/oneDriveInfo/{0}?userPrincipalName={1}",
                                                                                          OrganizationItemId, Uri.EscapeDataString(UserPrincipalName ?? string.Empty)));
                // The key includes the image's client id, so each instance on a page registers its
                // own script. Usage above 90% shows the error icon and above 50% the warning icon.
                // Example: 600 MB used of a 1024 MB quota is 58.6%, which shows the warning icon
                // with the tooltip "OneDrive (used 600MB of 1GB, 59%)". A quota of zero or less
                // shows the blank icon.
                cs.RegisterStartupScript(GetType(), "OneDriveInfoScript_" + imageOneDrive.ClientID,
                                                    @"<script type='text/javascript'>
                    $('#_OneDrive').hide();
                    $.get('_ApiUrl',
                        function(data) {
                            $('#_Loading').hide();
                            if (data.StorageQuotaMB > 0) {
                                var percentDiskUsage = data.StorageUsageCurrentMB*100 / data.StorageQuotaMB;
                                var title = 'OneDrive (used '+data.StorageUsageCurrentMB.toFixed(0) + 'MB of ' 
                                    + (data.StorageQuotaMB/1024).toFixed(0) + 'GB, ' 
                                    + percentDiskUsage.toFixed(0) + '%)';
                                if (percentDiskUsage > 90) {
                                    $('#_OneDriveError').attr('title', title);
                                    $('#_OneDriveError').show();
                                }
                                else if (percentDiskUsage > 50) {
                                    $('#_OneDriveWarning').attr('title', title);
                                    $('#_OneDriveWarning').show();
                                }
                                else {
                                    $('#_OneDrive').attr('title', title);
                                    $('#_OneDrive').show();
                                }
                            }
                            else {
                                $('#_Blank').show();
                            }
                        });
                    </script>".Replace("_OneDrive", imageOneDrive.ClientID).
                            Replace("_OneDriveWarning", imageOneDriveWarning.ClientID).
                            Replace("_OneDriveError", imageOneDriveError.ClientID).
                            Replace("_Blank", imageBlank.ClientID).
                            Replace("_ApiUrl", url).
                            Replace("_Loading", imageLoading.ClientID));
            }
            else
            {
                // Registered under the same key as the Office 365 branch, so each control emits
                // exactly one of the two scripts.
                cs.RegisterStartupScript(GetType(), "OneDriveInfoScript_" + imageOneDrive.ClientID,
                                                    @"<script type='text/javascript'>
                        $('#_OneDrive').hide();
                        $('#_Loading').hide();
                        $('#_Blank').show();
                    </script>".
                    Replace("_OneDrive", imageOneDrive.ClientID).
                    Replace("_Blank", imageBlank.ClientID).
                    Replace("_Loading", imageLoading.ClientID));
            }
        }
    }
}
