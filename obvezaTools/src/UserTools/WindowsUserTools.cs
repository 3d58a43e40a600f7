/*
 * Lists account names through the WinNT directory provider. It takes the local machine's users
 * first. When the user's domain name differs from the machine name, it then adds the domain's
 * users that are not already listed.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace obveza.Tools.UserTools
{
    public static class WindowsUserTools
    {
        internal static List<string> GetUsers()
        {
            List<string> users = new List<string>();

            DirectoryEntry localMachine = new DirectoryEntry("WinNT://" + Environment.MachineName);
            foreach (DirectoryEntry child in localMachine.Children)
            {
                if (child.SchemaClassName == "User")
                {
                    users.Add(child.Name);
                }
            }

            if (Environment.MachineName != Environment.UserDomainName)
            {
                DirectoryEntry userDomain = new DirectoryEntry($"WinNT://{Environment.UserDomainName}");

                foreach (DirectoryEntry child in userDomain.Children)
                {
                    // The duplicate check ignores case, so a domain account whose name matches an
                    // already listed account is skipped.
                    if (child.SchemaClassName == "User" && !users.Exists(u => string.Equals(u, child.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        users.Add(child.Name);
                    }
                }    
            }

            return users;
        }
    }
}
