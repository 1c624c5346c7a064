/*
 * Streams a file to the browser as a download. One overload pulls the file in 5 MB pieces from the
 * files service by package and path; the other writes a byte array it is given. Both clear the
 * response, set an attachment header and a cookie, write the bytes, then end the response so no
 * page markup follows.
 */
using System;
using System.Web;
using System.IO;
using TalleRex.Core.Utilities;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
    public static class FileManagerHelper
    {

        public static void DownloadFile(HttpResponse response, int packageId, string filePath, string cookieNameForDetection = "file_manager_helper_downloaded")
        {
            response.Clear();
            // Only the file-name part of the path goes into the header, e.g. "docs/report.pdf"
            // gives filename="report.pdf".
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + System.IO.Path.GetFileName(filePath) + "\"");
            response.ContentType = "application/octet-stream";
            // Sets a cookie, named by the caller or the default, with the value "true" on the same
            // response as the file.
            response.SetCookie(new HttpCookie(cookieNameForDetection, "true"));
            int chunkSize = 5000000; //5MB
            int offset = 0;
            // Requests chunks at offsets 0, 5000000, 10000000 and so on until one comes back
            // shorter than the chunk size; a 12,000,000-byte file takes three calls of 5M, 5M and
            // 2M bytes.
            while (true)
            {
                var fileChunk = new byte[0];
                try
                {
                    fileChunk = ES.Services.Files.GetFileBinaryChunk(packageId, filePath, offset, chunkSize);
                }
                catch (Exception ex)
                {
                    // On a failed chunk the error is logged and a 500 status with the message text
                    // is sent.
                    EventLoggerHelperGeneral.WriteError(ex, "FileManagerHelper. Error on downloading file.");
                    response.StatusCode = 500;
                    response.Status = "500 Internal Server Error";
                    response.Write(ex.Message);
                    response.Flush();
                    response.End();
                    throw ex;
                }
                
                response.BinaryWrite(fileChunk);
                offset += chunkSize;

                // Only a short chunk stops the loop, so a file that is an exact multiple of
                // 5,000,000 bytes needs one more call that returns fewer bytes.
                if (fileChunk.Length != chunkSize)
                {
                    break;
                }
            }
            response.Flush();
            // Suppressing content after the flush keeps anything else the page would render from
            // being appended to the file.
            response.SuppressContent = true;
            response.End();
        }

        public static void DownloadFile(HttpResponse response, string fileName, byte[] fileData, string cookieNameForDetection = "file_manager_helper_downloaded")
        {
            response.Clear();
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
            response.ContentType = "application/octet-stream";
            response.SetCookie(new HttpCookie(cookieNameForDetection, "true"));
            response.BinaryWrite(fileData);
            response.Flush();
            response.SuppressContent = true;
            response.End();
        }
    }
}
