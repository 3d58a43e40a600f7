/*
 * Produces readable strings about the OS, RAM and fixed disks, each wrapped in a resource format
 * for logging. The properties recompute their value on every read by calling the private getters.
 * Each getter catches any exception and returns a resource fallback text in its place, so a failed
 * lookup still gives a string.
 */
using Microsoft.VisualBasic.Devices;
using System;
using System.IO;
using System.Text;
using obveza.Tools.Properties;

namespace obveza.Tools
{
    public static class ComputerInformation
    {
        public static string  OsVersion { get { return getOsVersion(); } }
        public static string  PhysicalMemorySpace { get { return getPhysicalMemorySpace(); } }
        public static string  HardMemorySpace { get { return getHardMemorySpace(); } }

        public static string GetPCInfoForLog()
        {
            return string.Format( Resource.spfsPCInfo, OsVersion);
        }
        public static string GetRamInfoForLog()
        {
            return string.Format(Resource.spfsRamInfo, PhysicalMemorySpace);
        }
        public static string GetHDDInfoForLog()
        {
            return string.Format(Resource.spfsHddInfo, HardMemorySpace);
        }


        /// <summary>
        /// Определяет общий размер каждого локального жёсткого диска компьютера
        /// </summary>
        private static string getHardMemorySpace()
        {
            try
            {
                StringBuilder str = new StringBuilder();
                DriveInfo[] drives = DriveInfo.GetDrives();
                // Only Fixed drives are reported, one formatted entry each. Total and free sizes
                // use integer division by 1024^3, so fractions are dropped: a 500,107,862,016-byte
                // disk reports 465.
                foreach (var drive in drives)
                {
                    //если выбранное устройство - локальный жёсткий диск
                    if (drive.DriveType == DriveType.Fixed)
                    {
                        //то сформировать строку с информацией диска
                        str.Append(string.Format( Resource.spfsHardDiscInformation, 
                                                    drive.Name, 
                                                    Convert.ToString(drive.TotalSize / (1024 * 1024 * 1024)),
                                                    Convert.ToString(drive.TotalFreeSpace / (1024 * 1024 * 1024))));
                    }
                }
                // TrimEnd removes any trailing whitespace after the last entry; with no fixed
                // drive the result is an empty string.
                return str.ToString().TrimEnd();
            }
            catch
            {
                return Resource.spfsUnableDetermineHardMemory;
            }
        }

        /// <summary>
        /// Определяет общий размер оперативной памяти компьютера.
        /// </summary>
        private static string getPhysicalMemorySpace()
        {
            try
            {
                //представляем функционал компьюетра
                ComputerInfo CI = new ComputerInfo();

                //получает размер оперативной памяти в байтах
                //переводим в гигабайты
                decimal GBRAM =(decimal)CI.TotalPhysicalMemory /(Convert.ToDecimal(1024*1024*1024));

                // Decimal division keeps the fraction, and "#.##" rounds to at most two places and
                // drops zero decimals. 8,321,499,136 bytes gives 7.75 and exactly 8 GiB gives 8,
                // written with the current culture's decimal separator.
                return GBRAM.ToString("#.##");
            }
            catch
            {
                return Resource.spfsUnableDeterminePhysicalMemory;
            }
        }

        /// <summary>
        /// Определяет версии системного пограммного обеспечения.
        /// </summary>
        private static string getOsVersion()
        {
            try
            {
                //представляем функционал компьюетра
                ComputerInfo CI = new ComputerInfo();
                //возвращаем содержимое, соотствующее версии ОС компьютера
                return CI.OSFullName;
            }
            catch
            {
                return Resource.spfsUnableDetermineOsVersion;
            }
        }
    }
}
