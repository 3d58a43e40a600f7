/*
 * Writes a plain-text diagnostic report about the application, runtime, processes, CPU and memory
 * to a StreamWriter supplied by the caller; none of these methods close it. ASystemInformation
 * holds the shared writer and the sections that work on every platform. LinuxSystemInformation
 * fills the platform sections with shell command output, while WindowsSystemInformation calls
 * Kernel32 functions through P/Invoke. Each method writes one section, so the caller picks which
 * ones to call and in what order.
 */
using System;

using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using obveza.Tools.Properties;

namespace obveza.Tools
{
    public abstract class ASystemInformation
    {
        protected readonly StreamWriter _streamWriter;
        protected ASystemInformation(StreamWriter streamWriter)
        {
            _streamWriter = streamWriter;
        }

        public abstract void GetSystemInfo();
        public abstract void GetWoW64();
        public abstract void GetMemoryStatus();

        public void GetCommonInfo()
        {

            // Writes the product version with the executable's last write time, then the CLR
            // version and the runtime directory.
            _streamWriter.WriteLine(Resource.aboutSoftwareVersionARM, Application.ProductVersion, File.GetLastWriteTime(Application.ExecutablePath));
            _streamWriter.WriteLine(Resource.aboutSoftwareVersionCLR, RuntimeEnvironment.GetSystemVersion());
            _streamWriter.WriteLine(Resource.aboutCLRDirectory, RuntimeEnvironment.GetRuntimeDirectory());
        }

        public void GetFrameworkInfo()
        {
            _streamWriter.WriteLine(Resource.aboutFrameworkDirsCaption);
            // Lists every subdirectory of the runtime directory's parent, that is, the runtime
            // directory and its siblings.
            string[] dirs = Directory.GetDirectories(Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), ".."));
            foreach (string dir in dirs)
            {
                _streamWriter.WriteLine(dir);
            }
        }

        public void GetProcessInfo()
        {
            // Shifting right by 10 divides by 1024, turning bytes into kilobytes: 8,388,608 bytes
            // becomes 8192.
            const int _PSAPI_KB_BITS = 10;
            _streamWriter.WriteLine("\r\nprocess list:\r\nname\t\tmem\tprv\tVM\tstart");
            var currentProcesses = Process.GetProcesses();
            // Sorts by process name so the rows appear alphabetically.
            Array.Sort(currentProcesses, delegate (Process p1, Process p2) { return string.Compare(p1.ProcessName, p2.ProcessName); });

            _streamWriter.WriteLine();
            foreach (Process p in currentProcesses)
            {
                _streamWriter.Write("{0}\t\t{1}\t{2}\t{3}\t", p.ProcessName, (p.WorkingSet64 >> _PSAPI_KB_BITS), (p.PrivateMemorySize64 >> _PSAPI_KB_BITS), (p.VirtualMemorySize64 >> _PSAPI_KB_BITS));
                // StartTime throws for processes the current user may not query, so those rows get
                // a dash in its place.
                try
                {
                    _streamWriter.WriteLine("{0}\t{1}", p.StartTime, p.MainWindowTitle);
                }
                catch (Exception)
                {
                    _streamWriter.WriteLine("-\t{0}", p.MainWindowTitle);
                }
            }
        }
    }

    public class LinuxSystemInformation : ASystemInformation
    {
        public LinuxSystemInformation(StreamWriter streamWriter)
            : base(streamWriter)
        { }

        public override void GetSystemInfo()
        {
            _streamWriter.WriteLine("\r\n" + Resource.aboutSystemInfo);
            _streamWriter.WriteLine("Platform <{0}>\r\nVersion <{1}>", Environment.OSVersion.Platform, Environment.OSVersion.Version);

            // The lscpu output is written as-is after the platform line.
            _streamWriter.WriteLine(LinuxShellExecutor.ExecuteCommand("lscpu"));
        }
        /// <summary>
        /// Writes nothing on this platform.
        /// </summary>
        public override void GetWoW64()
        {
        }
        public override void GetMemoryStatus()
        {
            // Dumps the kernel's memory counters from /proc/meminfo unchanged.
            _streamWriter.WriteLine(LinuxShellExecutor.ExecuteCommand("cat /proc/meminfo"));
        }
    }

    public class WindowsSystemInformation : ASystemInformation
    {

        public WindowsSystemInformation(StreamWriter streamWriter)
            : base(streamWriter)
        { }

        [DllImport("Kernel32.dll")]
        static extern void GetSystemInfo(out SystemInfo sysInfo);

        /// <summary>
        /// Field order and types follow the native SYSTEM_INFO layout, because the marshaller
        /// copies the structure field by field in declaration order.
        /// </summary>
        public struct SystemInfo
        {
            internal ushort wProcessorArchitecture;
            internal ushort wReserved;
            internal uint dwPageSize;
            internal IntPtr lpMinimumApplicationAddress;
            internal IntPtr lpMaximumApplicationAddress;
            internal UIntPtr dwActiveProcessorMask;
            internal uint dwNumberOfProcessors;
            internal uint dwProcessorType;
            internal uint dwAllocationGranularity;
            internal ushort wProcessorLevel;
            internal ushort wProcessorRevision;
        };


        [DllImport("Kernel32.dll")]
        static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx memInfo);
        /// <summary>
        /// Mirrors the native MEMORYSTATUSEX layout; dwLength must hold the structure size before
        /// the call.
        /// </summary>
        public struct MemoryStatusEx
        {
            internal uint dwLength;
            internal uint dwMemoryLoad;
            internal ulong ullTotalPhys;
            internal ulong ullAvailPhys;
            internal ulong ullTotalPageFile;
            internal ulong ullAvailPageFile;
            internal ulong ullTotalVirtual;
            internal ulong ullAvailVirtual;
            internal ulong ullAvailExtendedVirtual;
        }

        [DllImport("Kernel32.dll")]
        static extern int IsWow64Process(IntPtr hProcess, out bool Wow64Process);
        [DllImport("Kernel32.dll")]
        static extern int GetLastError();


        public override void GetSystemInfo()
        {
            _streamWriter.WriteLine("\r\n" + Resource.aboutSystemInfo);
            _streamWriter.WriteLine("Platform <{0}>\r\nVersion <{1}>", Environment.OSVersion.Platform, Environment.OSVersion.Version);

            SystemInfo sysInfo;
            GetSystemInfo(out sysInfo);
            _streamWriter.WriteLine("\r\ndwProcessorType: {0}\r\nwProcessorLevel: {1}\r\nwProcessorRevision: {2}\r\nwProcessorArchitecture: {3}\r\n", sysInfo.dwProcessorType, sysInfo.wProcessorLevel, sysInfo.wProcessorRevision, sysInfo.wProcessorArchitecture);
        }
        public override void GetWoW64()
        {
            // Any exception, including the function being absent from Kernel32, is reported as
            // "not found".
            try
            {
                bool isWow64 = false;
                var hProcess = Process.GetCurrentProcess().Handle;
                // A nonzero return means the call succeeded and isWow64 is valid; zero means
                // failure, reported with the last error code.
                if (IsWow64Process(hProcess, out isWow64) != 0)
                {
                    _streamWriter.WriteLine("IsWow64Process:" + isWow64.ToString());
                }
                else
                {
                    _streamWriter.WriteLine("IsWow64Process() error " + GetLastError().ToString());
                }
            }
            catch (Exception)
            {
                _streamWriter.WriteLine("IsWow64Process() not found");
            }
        }
        public override void GetMemoryStatus()
        {
            const int _PSAPI_KB_BITS = 10;
            MemoryStatusEx memInfo = new MemoryStatusEx();
            // GlobalMemoryStatusEx fails unless dwLength holds the structure size, so it is set
            // before the call.
            memInfo.dwLength = (uint)Marshal.SizeOf(memInfo);
            if (GlobalMemoryStatusEx(ref memInfo))
            {
                // Each pair is total/available in kilobytes; for example, 17,179,869,184 bytes of
                // RAM prints as 16777216.
                _streamWriter.WriteLine("\r\nPhis mem (Kb): {0}/{1}", (memInfo.ullTotalPhys >> _PSAPI_KB_BITS), (memInfo.ullAvailPhys >> _PSAPI_KB_BITS));
                _streamWriter.WriteLine("Paging file (Kb): {0}/{1}", (memInfo.ullTotalPageFile >> _PSAPI_KB_BITS), (memInfo.ullAvailPageFile >> _PSAPI_KB_BITS));
                _streamWriter.WriteLine("Virtual mem (Kb): {0}/{1}", (memInfo.ullTotalVirtual >> _PSAPI_KB_BITS), (memInfo.ullAvailVirtual >> _PSAPI_KB_BITS));
                _streamWriter.WriteLine("Mem load (%): {0}", memInfo.dwMemoryLoad);
            }
            else
            {
                _streamWriter.WriteLine("GlobalMemoryStatusEx() error " + GetLastError().ToString());
            }
        }
    }

}
