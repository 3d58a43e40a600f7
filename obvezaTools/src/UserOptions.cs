/*
 * Holds user settings as strings in a tree addressed by slash-separated paths; Get and Set build
 * the path from a section and a parameter. Save and Load pass the tree and a stream to a
 * DataSerializer built with a HashCalculator. MergeParamString and ParseParamString turn integer
 * lists into comma-separated text and back.
 */
using System;
using System.IO;
using System.Text;

namespace obveza.Tools
{
    public class UserOptions
    {
        private readonly HashCalculator HashCalculator = new HashCalculator();

        private readonly DataTreeObject data = new DataTreeObject("UserOptions");

        public UserOptions()
        {
        }

        public string this[string path]
        {
            get
            {
                return data[path];
            }
            set
            {
                data[path] = value;
            }
        }

        /// <summary>
        /// Null and empty stored values both fall back to strDefault.
        /// </summary>
        public string Get(string strSection, string strParam, string strDefault)
        {
            string strBuf = this[strSection + "/" + strParam];
            return (strBuf != null && strBuf != "") ? strBuf : strDefault;
        }

        public void Set(string strSection, string strParam, string strValue)
        {
            this[strSection + "/" + strParam] = strValue;
        }

        public void Save(Stream s)
        {
            DataSerializer ds = new DataSerializer(this.HashCalculator);
            ds.Save(s, data);
        }

        public void Load(Stream s)
        {
            DataSerializer ds = new DataSerializer(this.HashCalculator);
            ds.Load(s, data);
        }

        /// <summary>
        /// Example: 1, 20, 3 gives "1,20,3"; no arguments give an empty string.
        /// </summary>
        public static string MergeParamString(params int[] arrParam)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < arrParam.Length; i++)
            {
                if (i > 0)
                    builder.Append(",");
                builder.Append(Convert.ToString(arrParam[i], 10));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Accepts ',', ':' and ';' as separators and trims each piece before parsing it in base
        /// 10. Example: "1, 2;3" gives 1, 2, 3.
        /// </summary>
        public static int[] ParseParamString(string strParam)
        {
            char[] chBuf = { ',', ':', ';' };
            string[] sBuf = strParam.Split(chBuf);
            int[] iBuf = new int[sBuf.Length];
            for (int i = 0; i < iBuf.Length; i++)
            {
                iBuf[i] = Convert.ToInt32(sBuf[i].Trim(), 10);
            }
            return iBuf;
        }
    }
}
