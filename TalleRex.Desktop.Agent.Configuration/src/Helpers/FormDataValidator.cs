/*
 * Checks a form's upload-size text: it must be a non-empty string of digits that fits in a long
 * and does not exceed MaxUploadSize, with the failure message passed back through errorMessage.
 */
using System;
using System.Text.RegularExpressions;
using TalleRex.Desktop.Agent.Configuration.Properties;

namespace TalleRex.Desktop.Agent.Configuration.Helpers
{
    public static class FormDataValidator
    {
        private const string UploadFileSizeRegEx = @"^[0-9]+$";

        public static bool IsUploadSizeValid(string size, out string errorMessage)
        {
            errorMessage = String.Empty;

            if (String.IsNullOrEmpty(size) || !Regex.IsMatch(size, UploadFileSizeRegEx))
            {
                errorMessage = "Invalid file size";
                return false;
            }

            long parsedSize;
            // A digit string too long for a long, such as twenty nines, fails TryParse and gets
            // the same max-size message as an oversized value.
            if (!Int64.TryParse(size, out parsedSize) || parsedSize > Int64.Parse(Resources.MaxUploadSize))
            {
                errorMessage = $"Max size {Resources.MaxUploadSize} MB";
                return false;
            }

            return true;
        }
    }
}
