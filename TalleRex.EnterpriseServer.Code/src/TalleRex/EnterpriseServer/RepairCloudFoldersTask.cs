/*
 * Checks every enterprise and personal cloud folder in the package's organizations, and repairs
 * their WebDAV permission lists unless FIND_ERRORS_ONLY is set. For each folder, DoWork finds the
 * storage space service and caches it by storage space ID. CheckFolder then tests each WebDAV rule
 * against the NTFS permissions on the folder path. It keeps the rules that pass and, when any rule
 * fails, rewrites the folder with only the kept rules. Findings build up into a text report
 * grouped by organization, which SendMessage mails to EMAIL when that parameter is not empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.OS;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.StorageSpaces;

namespace TalleRex.EnterpriseServer
{
    public class RepairCloudFoldersTask : SchedulerTask
    {
        private static readonly string EMAIL = "EMAIL";
        private static readonly string FIND_ERRORS_ONLY = "FIND_ERRORS_ONLY";

        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start RepairCloudFoldersTask");

                BackgroundTask topTask = TaskManager.TopTask;
                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);
                string email = (topTask.GetParamValue(EMAIL)).ToString();
                bool findErrorsOnly = Utils.ParseBool(topTask.GetParamValue(FIND_ERRORS_ONLY), false);

                TaskManager.WriteParameter("email", email);
                TaskManager.WriteParameter("findErrorsOnly", findErrorsOnly);

                string res = "";
                // The cache is shared across all organizations in this run, so a storage space ID
                // seen again reuses its service instead of being looked up again.
                var ssServices = new Dictionary<int, StorageSpaceServices>();
                foreach (var org in OrganizationController.GetOrganizations(topTask.PackageId, true))
                {
                    var folderList = EnterpriseStorageController.GetEnterpriseFolders(org.Id, false, false).ToList();
                    // Enterprise folders and personal folders are checked together in one list.
                    folderList.AddRange(EnterpriseStorageController.GetPersonalFolders(org.Id, false).ToList());

                    if (folderList.Any())
                    {
                        TaskManager.Write(string.Format("Org {0} (Id: {1}) has {2} cloud folders.", org.Name, org.Id, folderList.Count));
                        string result = "";

                        foreach (var folder in folderList)
                        {
                            try
                            {
                                if (!ssServices.ContainsKey(folder.StorageSpaceId))
                                {
                                    var ss = StorageSpacesController.GetStorageSpaceById(folder.StorageSpaceId);
                                    // A storage space that cannot be found throws into this
                                    // folder's catch block. The folder is reported and the loop
                                    // moves on. Nothing is cached, so the next folder with the
                                    // same ID repeats the lookup.
                                    if (ss == null)
                                        throw new Exception(string.Format("Storage space with id={0} not found", folder.StorageSpaceId));
                                    var ssServ = StorageSpacesController.GetStorageSpaceService(ss.ServiceId);
                                    ssServices.Add(folder.StorageSpaceId, ssServ);
                                }
                                var ssService = ssServices[folder.StorageSpaceId];

                                var r = CheckFolder(ssService, org, findErrorsOnly, folder);
                                if (r != "")
                                {
                                    result += "Folder: " + folder.Name + " (" + folder.FullName + ").\r\n " + r;
                                }
                            }
                            catch(Exception ex)
                            {
                                TaskManager.WriteError(ex);
                                // A failure on one folder becomes report text that includes the
                                // message and stack trace. The remaining folders are still
                                // checked.
                                result += "Folder error: " + folder.Name + " (" + folder.FullName + "), domain " + folder.Domain + ".\r\n " + ex.Message + ". " + ex.StackTrace;
                            }
                        }
                        if (result != "")
                        {
                            // Organizations with no findings are left out of the report.
                            res += "Organization: " + org.Name + "\r\n" + result + "\n\n";
                        }
                    }
                }
                if (!String.IsNullOrEmpty(email))
                {
                    // A report is always mailed when an address is given, with "No issues found."
                    // standing in for an empty report.
                    if (String.IsNullOrEmpty(res))
                    {
                        res = "No issues found.\n";
                    }
                    else
                    {
                        if (findErrorsOnly) res += "Find errors only mode. Issues were not fixed.\n";
                    }
                    res += "See Audit Log for more detail.\n";
                    SendMessage(user, email, res);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            TaskManager.Write("End RepairCloudFoldersTask");
        }

        /// <summary>
        /// The result is the text describing the findings for this folder, or "" when there are
        /// none. Note that NTFS warnings for the whole folder can add text even when every rule
        /// passed.
        /// </summary>
        private string CheckFolder(StorageSpaceServices ss, Organization org, bool findErrorsOnly, SystemFile folder)
        {
            string res = "";
            try
            {
                TaskManager.WriteParameter("Folder", folder.Name);
                TaskManager.WriteParameter("UncPath", folder.UncPath);

                ESPermission[] permissions = EnterpriseStorageController.GetAllWebDavRules(org.Id, folder.Name);
                List<ESPermission> goodPermissions = new List<ESPermission>();

                bool allIsGood = true;

                foreach (ESPermission perm in permissions)
                {
                    // A rule with neither a user ID nor a group ID (absent or -1) is reported and
                    // left out of goodPermissions, so a rewrite drops it. The "*" account only
                    // gets an extra note; it is still dropped.
                    if ((!perm.UserAccointId.HasValue || perm.UserAccointId.Value == -1) &&
                        (!perm.GroupAccountId.HasValue || perm.GroupAccountId.Value == -1))
                    {
                        allIsGood = false;
                        var deleted = perm.IsAccountDeleted ? " - account deleted" : "";
                        res += "WebDAV Permission is wrong: " + perm.Account + deleted + ".\r\n";
                        TaskManager.WriteWarning("WebDAV Permission account " + perm.Account + " is not exists " + deleted);
                        if (perm.Account == "*")
                        {
                            res += "Skip it if you really allow access to all.\r\n";
                            TaskManager.Write("Skip it if you really allow access to all.");
                        }
                        continue;
                    }
                    // Group rules are not checked against NTFS. They are kept whenever they carry
                    // a group ID.
                    bool permissionsGood = true;
                    if (perm.UserAccointId.HasValue && perm.UserAccointId.Value != -1)
                    {
                        try
                        {
                            var user = OrganizationController.GetAccount(org.Id, perm.UserAccointId.Value, false);
                            // The NTFS check looks up the user's principal name on the folder's
                            // UNC path.
                            permissionsGood = ss.IsUserHasNtfsPermissionsOnFolder(folder.UncPath, user.UserPrincipalName);
                        }
                        catch (Exception ex)
                        {
                            // If the account lookup or the NTFS check throws, the user's general
                            // settings decide what happens. A disabled user is skipped without
                            // being kept, so repair mode removes that rule. Any other user's rule
                            // is counted as bad.
                            var user = OrganizationController.GetUserGeneralSettings(org.Id, perm.UserAccointId.Value);
                            if (user.Disabled)
                            {
                                TaskManager.Write(perm.Account + " (" + user.UserPrincipalName + ") is disabled, skipping it.");
                                continue;
                            }
                            else
                            {
                                permissionsGood = false;
                                res += perm.Account + " has problems - probably disabled.\r\n";
                                TaskManager.Write(perm.Account + " has problems - probably disabled.");
                                res += "Error in " + folder.FullName + " folder:\n " + ex.Message + ", " + ex.StackTrace + ".\n\n";
                                TaskManager.WriteError(ex);
                            }
                        }
                    }
                    if (permissionsGood)
                    {
                        goodPermissions.Add(perm);
                    }
                    else
                    {
                        res += "NTFS Permission is absent: " + perm.Account + ".\r\n";
                        TaskManager.WriteWarning("NTFS Permission is absent - " + perm.Account + ".");
                    }
                }
                // This check for the whole folder only adds report text. It never triggers a
                // rewrite on its own.
                if (ss.IsNtfsPermissionsHasIssues(folder.UncPath))
                {
                    res += "Folder has also wrong NTFS permission, please check\r\n";
                    TaskManager.WriteWarning("Folder " + folder.FullName + " (" + folder.UncPath + ") has also wrong NTFS permission, probably deleted user record");
                }

                // Nothing is rewritten when every rule has a valid account and passed its check.
                if (allIsGood && permissions.Length == goodPermissions.Count)
                {
                    return res;
                }
                // For example, 5 rules with 3 kept logs "There are 2 wrong permissions. (5 / 3)".
                TaskManager.Write(string.Format("There are {0} wrong permissions. ({1} / {2})", permissions.Length - goodPermissions.Count,
                    permissions.Length, goodPermissions.Count));

                if (!findErrorsOnly)
                {
                    // The folder's WebDAV rules are replaced with the kept ones only. In find-only
                    // mode the folder is left untouched and just the findings are returned.
                    EnterpriseStorageController.SetESFolderPermissionSettings(org.Id, folder.Name, goodPermissions.ToArray());
                    res += folder.FullName + " folder were successfully fixed.\r\n";

                    TaskManager.Write("Fixed successfully");
                }
                return res;
            }
            catch (Exception ex)
            {
                // Any failure in the check returns the text gathered so far plus the error. If the
                // failure came before the rewrite, no rewrite happens.
                res += "Error in " + folder.FullName + " folder:\n " + ex.Message + ", " + ex.StackTrace + ".\n\n";
                TaskManager.WriteWarning("Error in folder " + folder.FullName + ". Skip. " + ex.Message + ", " + ex.StackTrace);
                return res;
            }
        }

        /// <summary>
        /// The report is sent as plain text, unless the template's HTML body contains "#Result#".
        /// In that case the report is put in place of that token and sent as HTML. The sender and
        /// subject always come from the template.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string body)
        {
            TaskManager.Write("SendMessage");

            bool isHtml = false;
            MailPriority priority = MailPriority.Normal;

            var customMessage = UserController.GetMailTemplate(user.Id, "RepairCloudFoldersLetter");
            if (customMessage.HtmlBody != "" && customMessage.HtmlBody.Contains("#Result#"))
            {
                body = customMessage.HtmlBody.Replace("#Result#", body);
                isHtml = true;
            }
            TaskManager.WriteParameter("body", body);
            int res = MailHelper.SendMessage(customMessage.From, email, null, customMessage.Subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);
            if (res == 0)
            {
                TaskManager.Write("SendMessage OK");
            }
            else
            {
                TaskManager.WriteError("SendMessage error ", new string[] { "error code", res.ToString() });
            }

            TaskManager.WriteParameter("res", res);
            TaskManager.Write("End SendMessage");
        }
    }

}
