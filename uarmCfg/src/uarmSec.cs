/*
 * Lists local and domain Windows user accounts through WinNT directory entries, and checks whether
 * the current process runs as an Administrator.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Principal;
using System.DirectoryServices;

namespace uarm.Cfg
{
	public class uarmSec
	{
		public static string[] ListUser()
		{
			List<string> lst = new List<string>();
			DirectoryEntry d = new DirectoryEntry("WinNT://" + System.Environment.MachineName);
			foreach (DirectoryEntry obj in d.Children)
			{
				if (obj.SchemaClassName == "User") { lst.Add(obj.Name); }
			}
			// The domain is queried only when it differs from the machine name.
			if (System.Environment.MachineName != System.Environment.UserDomainName)
			{
				d = new DirectoryEntry("WinNT://" + System.Environment.UserDomainName);
				foreach (DirectoryEntry obj in d.Children)
				{
					if (obj.SchemaClassName == "User")
					{
						// Domain users are added only if no user of the same name, ignoring case,
						// is already listed.
						if (!lst.Exists(n => string.Equals(n, obj.Name, StringComparison.OrdinalIgnoreCase))) { lst.Add(obj.Name); }
					}
				}
			}
			return lst.ToArray();
		}

		/// <summary>
		/// The result depends only on the current Windows identity: 0 for the Administrator role, 1
		/// otherwise.
		/// </summary>
		public static int CheckUser(string user)
		{
			WindowsIdentity identities = WindowsIdentity.GetCurrent();
			WindowsPrincipal principal = new WindowsPrincipal(identities);

			if (principal.IsInRole(WindowsBuiltInRole.Administrator))
			{
				return 0;
			}
			return 1;
		}
    }
}
