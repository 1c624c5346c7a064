/*
 * Sends data to the browser as a file attachment, either pulled in chunks from a callback or
 * written from a string, and then ends the response.
 */
using System.Web;

namespace TalleRex.Portal.Code.Helpers
{
    public static class ResponseExtensions
    {
        /// <summary>
        /// func receives the start offset and the chunk size and returns bytes; each chunk is
        /// flushed as soon as it is written.
        /// </summary>
        public static void Download(this HttpResponse response, string fileName, System.Func<long, int, byte[]> func)
        {
            response.Clear();
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
            response.ContentType = "application/octet-stream";

            var bufferSize = 5000000;
            byte[] buffer = null;
            long startIndex = 0L;

            do
            {
                buffer = func(startIndex, bufferSize);

                response.BinaryWrite(buffer);

                // A chunk shorter than 5,000,000 bytes ends the loop. For 12,000,000 bytes, calls
                // start at 0, 5,000,000 and 10,000,000, and the last returns 2,000,000. An exact
                // multiple needs one more call that returns fewer bytes.
                startIndex += bufferSize;

                response.Flush();
            }
            while (buffer.Length == bufferSize);

            // End stops any further page output after the file, and none is sent even where the end is caught.
            response.SuppressContent = true;
            response.End();
        }

        /// <summary>
        /// Writes the whole string at once with the given content type.
        /// </summary>
        public static void Download(this HttpResponse response, string fileName, string contentType, string content)
        {
            response.Clear();
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
            response.ContentType = contentType;
            response.Write(content);
            response.Flush();
            response.SuppressContent = true;
            response.End();
        }
    }
}
