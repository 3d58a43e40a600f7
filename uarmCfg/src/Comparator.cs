/*
 * Static helpers compare byte arrays element by element, match two string arrays against each
 * other, and search for a case-insensitive common string.
 */
using System;
using System.Collections;

namespace uarm.Cfg
{
    public class Comparator
    {
        public Comparator()
        {
        }
        #region static members
        /// <summary>
        /// Returns false if either array is null or the lengths differ, and true only when every
        /// byte matches.
        /// </summary>
        public static bool CompareHash(byte[] h1, byte[] h2)
        {
            if (h1 == null || h2 == null)
                return false;
            if (h1.Length != h2.Length)				
                return false;
            for (int i = 0; i < h1.Length; i++)
            {
                if (h1[i] != h2[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Both arrays are changed in place and replaced: afterwards each holds only the strings
        /// that found no exact match in the other. For example, {"a","b"} against {"a"} leaves
        /// {"b"} and {} and returns false.
        /// </summary>
        public static bool CompareStringArrays(ref string[] arr1, ref string[] arr2)
        {
            if (arr1 == null || arr2 == null)
                return false;
            for (int i = 0; i < arr1.Length; i++)
            {
                for (int j = 0; j < arr2.Length; j++)
                {
                    // Nulling both matched entries means each string is used up once, so {"a","a"}
                    // against {"a"} leaves one "a" unmatched.
                    if (arr1[i] == arr2[j])
                        arr1[i] = arr2[j] = null;
                }
            }
            ArrayList al = new ArrayList();
            foreach (string p in arr1)
                if (p != null)
                    al.Add(p);
            arr1 = (string[])al.ToArray(typeof(string));
            ArrayList al1 = new ArrayList();
            foreach (string p in arr2)
                if (p != null)
                    al1.Add(p);
            arr2 = (string[])al1.ToArray(typeof(string));
            // True only when nothing is left unmatched on either side.
            return al.Count == 0 && al1.Count == 0;
        }

        /// <summary>
        /// Returns on the first pair that is equal, ignoring case.
        /// </summary>
        public static bool FindAny(string[] toFind, string[] whereFind)
        {
            foreach (string s1 in toFind)
            {
                foreach (string s2 in whereFind)
                    if (String.Compare(s1, s2, true) == 0)
                        return true;//find
            }
            return false;//not find
        }

        #endregion static members
    }
}
