/*
 * Converts between RoleDefinition values and their SharePoint display names. GetName and
 * GetRoleDefinition are inverses for the six named levels.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline
{
    public static class PermissionsHelper
    {
        /// <summary>
        /// Design, Edit, Contribute and Read use the enum name as is. The two-word levels get a
        /// space. Any other value, including Undefined, gives an empty string.
        /// </summary>
        public static string GetName(this RoleDefinition permission)
        {
            switch (permission)
            {                
                case RoleDefinition.Design:
                case RoleDefinition.Edit:
                case RoleDefinition.Contribute:
                case RoleDefinition.Read:
                    return permission.ToString();
                case RoleDefinition.FullControl:
                    return "Full Control";
                case RoleDefinition.ViewOnly:
                    return "View Only";                
            }
            return String.Empty;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "read", "FullControl" or null all return
        /// Undefined.
        /// </summary>
        public static RoleDefinition GetRoleDefinition(this string name)
        {
            switch (name)
            {
                case "Contribute":                   
                case "Design":                    
                case "Edit":                    
                case "Read":
                    {
                        // Safe to parse here only because each case label is also an exact enum
                        // member name.
                        return (RoleDefinition)Enum.Parse(typeof(RoleDefinition), name);
                    }
                case "Full Control":
                    return RoleDefinition.FullControl;
                case "View Only":
                    return RoleDefinition.ViewOnly;
            }

            return RoleDefinition.Undefined;
        }
    }
}
