/*
 * Reads the Unix account files line by line to answer two questions: whether the current user is
 * in the group named by KBRADM_GROUP_NAME, and which accounts have home directories under
 * HOME_DIR_PATH. Both methods catch every exception and return false or an empty list. Reading
 * stops at the first empty line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace obveza.Tools
{
    public static class LinuxUserTools
    {
        private const string KBRADM_GROUP_NAME = "kbradm";
        private const string HOME_DIR_PATH = "/home";

        /// <summary>
        /// Takes the first line that starts with the group name and splits its fourth
        /// colon-separated field, the comma-separated member list. It compares the members exactly
        /// with Environment.UserName. Example: "kbradm:x:1001:user1,user2" gives true only for
        /// user1 or user2.
        /// </summary>
        public static bool IsUserInObvezaAdmGroup(string pathToGroupFile = "/etc/group")
        {
            try
            {
                using (FileStream fileStream = new FileStream(pathToGroupFile, FileMode.Open, FileAccess.Read))
                {
                    StreamReader reader = new StreamReader(fileStream);
                    string line = reader.ReadLine();
                    while (!string.IsNullOrEmpty(line))
                    {
                        if (line.StartsWith(KBRADM_GROUP_NAME))
                        {
                            var usersAccountInObvezaAdm = line.Split(':')[3].Split(',').ToList();
                            return usersAccountInObvezaAdm.Contains(Environment.UserName);
                        }

                        line = reader.ReadLine();
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps the first field, the account name, of each passwd line whose sixth field, the home
        /// directory, starts with HOME_DIR_PATH.
        /// </summary>
        internal static List<string> GetUsers(string pathToUsersFile = "/etc/passwd")
        {
            try
            {
                using (FileStream fileStream = new FileStream(pathToUsersFile, FileMode.Open, FileAccess.Read))
                {
                    List<string> usersList = new List<string>();

                    StreamReader reader = new StreamReader(fileStream);
                    string line = reader.ReadLine();
                    while (!string.IsNullOrEmpty(line))
                    {
                        var strings = line.Split(':');

                        if (strings[5].StartsWith(HOME_DIR_PATH))
                        {
                            usersList.Add(strings[0]);
                        }

                        line = reader.ReadLine();
                    }

                    return usersList;
                }
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }
    }
}
