/*
 * Builds the antivirus mail model from scan results, keeping them as ScanResultItem entries and as
 * one text block in Site.Name. For each site the text gets a "site: " line, one "file : virus"
 * line per infected file and a blank line, so site A with file f infected by v adds "A: ", "f : v"
 * and an empty line. With no user the results are not read and Site keeps no name.
 */
using TalleRex.Providers.Web;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class AntiVirusLetterExtension
    {
        public static Models.AntiVirusLetter GetModel(int userId, List<ClamScanResult> result)
        {
            var model = new Models.AntiVirusLetter { UserId = userId, Site= new Models.SiteName() };
            var user = UserController.GetUser(userId);
            if (user == null)
                return model;

            model.User = user;
            var scanresult = string.Empty;
            foreach (var r in result)
            {
                scanresult = scanresult + $"{r.siteName}: {System.Environment.NewLine}";
                foreach (var file in r.InfectedFiles.ToArray())
                {
                    scanresult = scanresult + file.FileName + " : " + file.VirusName + System.Environment.NewLine;
                }
                scanresult = scanresult + System.Environment.NewLine;
                Models.ScanResultItem item = new Models.ScanResultItem
                {
                    SiteName = r.siteName,
                    InfectedFiles = r.InfectedFiles
                };

                model.ScanResults.Add(item);
            }

            model.Site.Name = scanresult;

            return model;
        }
    }
}
