// Stand-in for the "TwoFactor" library's web helper (namespace TwoFactorWeb): the QR code of an authenticator link
// as an HTML image, for a page to show; the code itself is made by QRCoder.
using System;
using QRCoder;

namespace TwoFactorWeb
{
    public static class QRHelper
    {
        /// <summary>An &lt;img&gt; holding the text's QR code as an inline PNG.</summary>
        public static string QRCode(string text)
        {
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q))
            {
                var png = new PngByteQRCode(data).GetGraphic(5);
                return "<img alt=\"QR code\" src=\"data:image/png;base64," + Convert.ToBase64String(png) + "\" />";
            }
        }
    }
}
