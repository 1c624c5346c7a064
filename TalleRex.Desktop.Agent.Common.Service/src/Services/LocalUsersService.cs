using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalGroup;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalUser;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Changes this machine's local users and groups as the portal's commands ask. A user or group
    /// that does not exist is reported as an error.
    /// </summary>
    public class LocalUsersService : Singleton<LocalUsersService>
    {
        private LocalUsersService()
        {
        }

        private static PrincipalContext Machine() => new PrincipalContext(ContextType.Machine);

        public void AddUserToLocalGroup(AddUserToLocalGroupCommand command)
        {
            using (var context = Machine())
            using (var group = FindGroup(context, command.GroupName))
            {
                if (!group.Members.Contains(context, IdentityType.SamAccountName, command.UserName))
                {
                    group.Members.Add(context, IdentityType.SamAccountName, command.UserName);
                    group.Save();
                }
            }
        }

        public void DeleteUserFromGroup(DeleteUserFromGroupCommand command)
        {
            using (var context = Machine())
            using (var group = FindGroup(context, command.GroupName))
            {
                if (group.Members.Remove(context, IdentityType.SamAccountName, command.UserName))
                    group.Save();
            }
        }

        public void DeleteLocalGroup(string name)
        {
            using (var context = Machine())
            using (var group = FindGroup(context, name))
                group.Delete();
        }

        public void UpdateLocalGroup(UpdateLocalGroupCommand command)
        {
            using (var context = Machine())
            using (var group = FindGroup(context, command.Name))
            {
                group.Description = command.Description;
                group.Save();
            }
        }

        public void DeleteLocalUser(string name)
        {
            using (var context = Machine())
            using (var user = FindUser(context, name))
                user.Delete();
        }

        public void ResetPasswordLocalUser(string name, string newPassword)
        {
            using (var context = Machine())
            using (var user = FindUser(context, name))
            {
                user.SetPassword(newPassword);
                user.Save();
            }
        }

        public void UpdateLocalUser(UpdateLocalUserCommand command)
        {
            using (var context = Machine())
            using (var user = FindUser(context, command.Name))
            {
                user.DisplayName = command.FullName;
                user.Description = command.Description;
                user.UserCannotChangePassword = !command.PasswordChangeable;
                user.PasswordNeverExpires = !command.PasswordExpires;
                user.Enabled = !command.Disabled;
                if (command.PasswordExpired)
                    user.ExpirePasswordNow();
                user.Save();
            }
        }

        private GroupPrincipal FindGroup(PrincipalContext context, string name)
        {
            return GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, name)
                ?? throw new ArgumentException($"Local group {name} not found.");
        }

        private UserPrincipal FindUser(PrincipalContext context, string name)
        {
            return UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, name)
                ?? throw new ArgumentException($"Local user {name} not found.");
        }
    
        private const string AdministratorsSid = "S-1-5-32-544";
        private const string ProfileListPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";

        /// <summary>
        /// True when the user (by SID) is a member, also through nested groups, of the local
        /// Administrators group.
        /// </summary>
        public bool IsUserLocalAdmin(string userSid)
        {
            using (var context = Machine())
            using (var group = GroupPrincipal.FindByIdentity(context, IdentityType.Sid, AdministratorsSid))
            {
                return group != null && group.GetMembers(true).Any(m => string.Equals(m.Sid?.Value, userSid, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// True when Windows holds a profile for the user (a ProfileList entry under the SID).
        /// </summary>
        public bool ProfileExists(string userSid)
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ProfileListPath + "\\" + userSid, false))
                return key != null;
        }

        /// <summary>
        /// The machine's local users, groups and group memberships, as WMI lists them.
        /// </summary>
        public LocalUsersInfo GetLocalUsersInfo()
        {
            var users = Query("SELECT * FROM Win32_UserAccount WHERE LocalAccount = True").Select(u => new LocalUsersInfo_User
            {
                AccountType = Convert.ToInt32(u["AccountType"]),
                Caption = u["Caption"]?.ToString(),
                Description = u["Description"]?.ToString(),
                Disabled = u["Disabled"] as bool? ?? false,
                Domain = u["Domain"]?.ToString(),
                FullName = u["FullName"]?.ToString(),
                Lockout = u["Lockout"] as bool? ?? false,
                Name = u["Name"]?.ToString(),
                PasswordChangeable = u["PasswordChangeable"] as bool? ?? false,
                PasswordExpires = u["PasswordExpires"] as bool? ?? false,
                PasswordRequired = u["PasswordRequired"] as bool? ?? false,
                SID = u["SID"]?.ToString(),
                SIDType = Convert.ToInt32(u["SIDType"]),
                Status = u["Status"]?.ToString()
            }).ToArray();
            var groups = Query("SELECT * FROM Win32_Group WHERE LocalAccount = True").Select(g => new LocalUsersInfo_Group
            {
                Caption = g["Caption"]?.ToString(),
                Description = g["Description"]?.ToString(),
                Domain = g["Domain"]?.ToString(),
                LocalAccount = true,
                Name = g["Name"]?.ToString(),
                SID = g["SID"]?.ToString(),
                SIDType = Convert.ToInt32(g["SIDType"]),
                Status = g["Status"]?.ToString()
            }).ToArray();
            var members = new List<LocalUsersInfo_MemberOfGroup>();
            using (var context = Machine())
            {
                foreach (var group in groups)
                {
                    using (var principal = GroupPrincipal.FindByIdentity(context, IdentityType.Sid, group.SID))
                    {
                        if (principal == null)
                            continue;
                        foreach (var member in principal.GetMembers())
                        {
                            members.Add(new LocalUsersInfo_MemberOfGroup
                            {
                                GroupDomain = group.Domain,
                                GroupName = group.Name,
                                GroupSID = group.SID,
                                UserDomain = member.Context?.Name,
                                UserName = member.SamAccountName,
                                UserSID = member.Sid?.Value
                            });
                        }
                    }
                }
            }
            return new LocalUsersInfo { Users = users, Groups = groups, MembersOfGroups = members.ToArray() };
        }

        /// <summary>
        /// Keeps the organization's device local administrator: when enabled, the named local
        /// user exists, is enabled and is in Administrators (a new one gets a random password);
        /// when disabled, the user this agent created before is removed.
        /// </summary>
        public void ApplyDeviceLocalAdminSetting(OrganizationDeviceSettings settings)
        {
            var previous = DeviceSettings.Inst[DeviceSettingKeys.DeviceLocalAdmin];
            if (!settings.DeviceLocalAdminEnabled || string.IsNullOrEmpty(settings.DeviceLocalAdmin))
            {
                if (!string.IsNullOrEmpty(previous))
                {
                    Log.Info($"ApplyDeviceLocalAdminSetting: removing {previous}");
                    using (var context = Machine())
                    using (var user = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, previous))
                        user?.Delete();
                    DeviceSettings.Inst[DeviceSettingKeys.DeviceLocalAdmin] = null;
                }
                return;
            }

            using (var context = Machine())
            {
                var user = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, settings.DeviceLocalAdmin);
                if (user == null)
                {
                    Log.Info($"ApplyDeviceLocalAdminSetting: creating {settings.DeviceLocalAdmin}");
                    user = new UserPrincipal(context, settings.DeviceLocalAdmin, NewPassword(), true);
                    user.Save();
                }
                else if (user.Enabled != true)
                {
                    user.Enabled = true;
                    user.Save();
                }
                using (user)
                using (var admins = GroupPrincipal.FindByIdentity(context, IdentityType.Sid, AdministratorsSid))
                {
                    if (!admins.Members.Contains(user))
                    {
                        admins.Members.Add(user);
                        admins.Save();
                    }
                }
            }
            DeviceSettings.Inst[DeviceSettingKeys.DeviceLocalAdmin] = settings.DeviceLocalAdmin;
        }

        /// <summary>
        /// 20 random characters from upper, lower, digit and symbol sets (one of each at least).
        /// </summary>
        private static string NewPassword()
        {
            const string sets = "ABCDEFGHJKLMNPQRSTUVWXYZ|abcdefghijkmnopqrstuvwxyz|23456789|!@#$%*-_+=?";
            var groups = sets.Split('|');
            var bytes = new byte[20];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return new string(bytes.Select((b, i) => { var set = groups[i < groups.Length ? i : b % groups.Length]; return set[b % set.Length]; }).ToArray());
        }

        private static IEnumerable<System.Management.ManagementBaseObject> Query(string wql)
        {
            using (var searcher = new System.Management.ManagementObjectSearcher(wql))
                return searcher.Get().Cast<System.Management.ManagementBaseObject>().ToList();
        }
    }
}
