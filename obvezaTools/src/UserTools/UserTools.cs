/*
 * Answers account questions for the current machine: whether the current Windows identity has the
 * Administrator role, which user accounts exist, and what display text each UserRole has. GetUsers
 * chooses the Linux or the Windows lister by platform.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using obveza.Tools.Properties;

namespace obveza.Tools.UserTools
{
    public static class UserTools
    {
        public static bool IsAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static List<string> GetUsers()
        {
            // Linux has no WinNT:// directory; its accounts come from /etc/passwd.
            return Environment.OSVersion.Platform == PlatformID.Unix ? LinuxUserTools.GetUsers() : WindowsUserTools.GetUsers();
        }

        /// <summary>
        /// Role names come from resources; any value other than the four named roles maps to the
        /// undefined text.
        /// </summary>
        public static string GetUserRoleName(UserRole userRole)
        {
            switch (userRole)
            {
                case UserRole.Admin: return Resource.userRoleAdmin;
                case UserRole.AIB: return Resource.userRoleAib;
                case UserRole.Controler: return Resource.userRoleController;
                case UserRole.Operator: return Resource.userRoleOperator;
                default: return Resource.userRoleUndefined;
            }
        }
    }
}
