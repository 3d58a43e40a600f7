/*
 * Splits record data files into subdirectories named by one attribute of each record, PACKETID by
 * default, with "0" used when that attribute is absent. GetDataFileName builds a record's path and
 * creates its subdirectory on demand. clear runs the base clearing and then deletes every
 * subdirectory under the storage directory.
 */
using System;
using System.IO;
using System.Linq;


using uarm;
using uarm.Common.Tools;
using uarm.Stg;

namespace uarm.Stg.File
{
    /// <summary>
    /// 根据每一记录属性，以某个属性值作为子目录拆分记录数据
    /// </summary>
    internal class StorageSubDir:StorageFile
    {
        /// <summary>
        /// If this is null or empty, or a record lacks this attribute, the record goes into
        /// subdirectory "0".
        /// </summary>
        public string SubDirField = "PACKETID";

        protected StorageSubDir(string strName)
            : base(strName)
        {
        }

        protected StorageSubDir(string strName, params string[] strAttrNames)
            : base(strName, strAttrNames)
        {
        }

        public StorageSubDir(StorageDescription sd)
            : base(sd)
        {
            
        }

        /// <summary>
        /// 根据属性得到记录文件名称
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        protected override string GetDataFileName(Attributes attr)
        {
            // RECID must be a base-10 integer string that fits in an int, or the conversion
            // throws.
            int iID = Convert.ToInt32(attr["RECID"], 10);

            string strSubDir = "0";
            if (SubDirField != null && SubDirField != "" && attr.Contains(SubDirField))
            {
                strSubDir = attr[SubDirField];
            }
            string strDir = Path.Combine(strStorageDir, strSubDir);
            // The directory is created here so later writes to the returned path find it present.
            if (!Directory.Exists(strDir))
            {
                Directory.CreateDirectory(strDir);
            }

            // For example, RECID "42" and PACKETID "7" give strStorageDir/7/ followed by NickName,
            // 00000042 and .dat.
            return Path.Combine(strDir, string.Format("{0}{1}.dat", NickName, iID.ToString("D8")));
        }



        public override void clear()
        {
            base.clear();

            // Every subdirectory is deleted recursively with its files, under lockThis.
            lock (lockThis)
            {
                string[] strDirs = Directory.GetDirectories(strStorageDir);
                if (null != strDirs)
                    foreach (string strDir in strDirs)
                    {
                        Directory.Delete(Path.Combine(strStorageDir, strDir), true);
                    }
            }
        }
    }
}
