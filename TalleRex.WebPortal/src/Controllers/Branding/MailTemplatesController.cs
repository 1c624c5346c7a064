/*
 * Two controllers serve generated branding content to users who pass the TwoFactorAuthManager
 * check; other users get a thrown exception. The first returns the global mail-template stylesheet
 * from user settings. The second draws a small PNG dot in a requested color and caches its bytes
 * in the session. Both responses carry a public Cache-Control header, one minute for the CSS and
 * ten minutes for the image.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;

namespace TalleRex.WebPortal.Controllers.Branding
{    
    public class MailTemplatesController : ApiController
    {
        [HttpGet]
        public HttpResponseMessage GetGlobalCSS()
        {
            var auth = new TwoFactorAuthManager();

            if (!auth.IsAuthenticated())
            {
                throw new Exception("You are not Authorized");
            }

            var esUsers = new esUsers();

            PortalUtils.ConfigureEnterpriseServerProxy(esUsers);

            // The user id comes from the session key MailTemplatesUserId and falls back to 1 when
            // the key is absent or does not hold an int.
            int userId = HttpContext.Current.Session["MailTemplatesUserId"] as int? ?? 1;
            string css = esUsers.GetUserSettings(userId, "GlobalMailTemplateCSS")["CSS"];

            HttpResponseMessage retVal = new HttpResponseMessage(HttpStatusCode.OK);
            retVal.Content = new StringContent(css);
            retVal.Content.Headers.ContentType = new MediaTypeHeaderValue("text/css");
            retVal.Headers.CacheControl = new CacheControlHeaderValue
            {
                MaxAge = new TimeSpan(0, 1, 0),
                Public = true
            };
            return retVal;
        }
    }

    public class ColorMarkerController : ApiController
    {
        public HttpResponseMessage Get(string colorHex)
        {
            // A null colorHex becomes "FFFFFF", and for that exact value the ellipse is skipped,
            // so the image stays blank.
            colorHex = colorHex ?? "FFFFFF";
            var auth = new TwoFactorAuthManager();

            if (!auth.IsAuthenticated())
            {
                throw new Exception("You are not Authorized");
            }

            HttpResponseMessage retVal = new HttpResponseMessage(HttpStatusCode.OK);

            // The cache key is colorHex exactly as received, so "ff0000" and "FF0000" are stored
            // as separate entries.
            var data = HttpContext.Current.Session[colorHex] as byte[];
            if (data == null)
            {
                var b = new System.Drawing.Bitmap(12, 12);                
                // Only the text before the first '.' is parsed, with "FF" prefixed for full alpha.
                // Example: "00FF00.png" becomes "FF00FF00", which is opaque green. Text that is
                // not hex makes int.Parse throw.
                var brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(int.Parse("FF" + colorHex.Split('.')[0], System.Globalization.NumberStyles.HexNumber)));             

                using (System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(b))
                {
                    graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    if (colorHex != "FFFFFF")
                    {
                        // A 10x10 ellipse at (1,1) inside the 12x12 bitmap leaves a 1-pixel
                        // unpainted margin on every side.
                        graph.FillEllipse(brush, new System.Drawing.Rectangle(1, 1, 10, 10));
                    }

                    using (System.IO.MemoryStream imageStream = new System.IO.MemoryStream())
                    {
                        b.Save(imageStream, System.Drawing.Imaging.ImageFormat.Png);
                        data = imageStream.ToArray();
                        HttpContext.Current.Session[colorHex] = data;                       
                    }
                }
            }
            retVal.Content = new ByteArrayContent(data);
            retVal.Content.Headers.ContentType = new MediaTypeHeaderValue("image/png");
            retVal.Headers.CacheControl = new CacheControlHeaderValue
            {
                MaxAge = new TimeSpan(0, 10, 0),
                Public = true
            };
            return retVal;
        }

    }


}
