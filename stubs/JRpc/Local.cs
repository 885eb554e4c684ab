// Stand-in agent's live figures for a loopback host: CPU, memory, network, disks, files and users read
// from this machine (/proc and /etc/passwd on Linux, Win32 calls on Windows, .NET APIs on both).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;

namespace JRpc
{
    internal static class Local
    {
        public static bool IsWindows { get { return Environment.OSVersion.Platform == PlatformID.Win32NT; } }

        /// <summary>CPU use in percent over a short sample.</summary>
        public static uint Cpu()
        {
            long idle1, total1, idle2, total2;
            CpuTimes(out idle1, out total1);
            Thread.Sleep(250);
            CpuTimes(out idle2, out total2);
            long total = total2 - total1;
            return total <= 0 ? 0 : (uint)Math.Round(100.0 * (total - (idle2 - idle1)) / total);
        }

        private static void CpuTimes(out long idle, out long total)
        {
            if (IsWindows) { WinCpuTimes(out idle, out total); return; }
            long[] v = File.ReadAllLines("/proc/stat")[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(long.Parse).ToArray();
            idle = v[3] + (v.Length > 4 ? v[4] : 0);
            total = v.Take(8).Sum();
        }

        [DllImport("kernel32.dll")] private static extern bool GetSystemTimes(out long idle, out long kernel, out long user);
        private static void WinCpuTimes(out long idle, out long total)
        {
            long kernel, user;
            GetSystemTimes(out idle, out kernel, out user);
            total = kernel + user; // kernel time includes idle time
        }

        /// <summary>Total and free physical memory in bytes.</summary>
        public static void Memory(out long total, out long free)
        {
            if (IsWindows) { WinMemory(out total, out free); return; }
            var m = File.ReadAllLines("/proc/meminfo").Select(l => l.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(p => p.Length >= 2).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => long.Parse(g.First()[1]) * 1024);
            total = m["MemTotal"];
            free = m.ContainsKey("MemAvailable") ? m["MemAvailable"] : m["MemFree"];
        }

        [StructLayout(LayoutKind.Sequential)]
        private class MEMORYSTATUSEX
        {
            public uint dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            public uint dwMemoryLoad;
            public ulong ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile, ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
        }
        [DllImport("kernel32.dll")] private static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX m);
        private static void WinMemory(out long total, out long free)
        {
            var m = new MEMORYSTATUSEX();
            GlobalMemoryStatusEx(m);
            total = (long)m.ullTotalPhys;
            free = (long)m.ullAvailPhys;
        }

        /// <summary>Bytes per second sent and received by all network interfaces over a short sample.</summary>
        public static void Network(out long up, out long down)
        {
            long s1, r1, s2, r2;
            NetBytes(out s1, out r1);
            Thread.Sleep(500);
            NetBytes(out s2, out r2);
            up = Math.Max(0, (s2 - s1) * 2);
            down = Math.Max(0, (r2 - r1) * 2);
        }

        private static void NetBytes(out long sent, out long received)
        {
            sent = received = 0;
            foreach (var n in NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
            {
                var s = n.GetIPStatistics();
                sent += s.BytesSent;
                received += s.BytesReceived;
            }
        }

        /// <summary>Fixed, ready drives: name, label, file system, total, free.</summary>
        public static IEnumerable<DriveInfo> Drives()
        {
            return DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady);
        }

        /// <summary>Local path for a path the client sends ("/C:/x", "\C:\x", "/home/x").</summary>
        public static string LocalPath(string path)
        {
            path = (path ?? "").Replace('\\', '/');
            if (IsWindows)
            {
                path = path.TrimStart('/');
                if (path.Length == 2 && path[1] == ':') path += "/";
                return path.Replace('/', '\\');
            }
            return "/" + path.TrimStart('/');
        }

        /// <summary>Roots shown at the top of a file tree: drives on Windows, entries of "/" elsewhere.</summary>
        public static IEnumerable<string> Roots()
        {
            return IsWindows ? Drives().Select(d => d.Name.TrimEnd('\\')) : Directory.GetDirectories("/").Select(Path.GetFileName);
        }

        /// <summary>The directories (and files when asked) of a local directory: name, is directory,
        /// has-children bits (1 subdirectories, 2 files).</summary>
        public static List<Tuple<string, bool, byte>> Entries(string dir, bool files)
        {
            var result = new List<Tuple<string, bool, byte>>();
            var info = new DirectoryInfo(dir);
            if (!info.Exists) throw Rpc.Fail(ECR.NOT_FOUND);
            foreach (var d in info.GetDirectories().OrderBy(d => d.Name)) result.Add(Tuple.Create(d.Name, true, Children(d)));
            if (files) foreach (var f in info.GetFiles().OrderBy(f => f.Name)) result.Add(Tuple.Create(f.Name, false, (byte)0));
            return result;
        }

        public static byte Children(DirectoryInfo d)
        {
            byte bits = 0;
            try
            {
                foreach (var e in d.EnumerateFileSystemInfos().Take(256))
                {
                    bits |= (byte)(e is DirectoryInfo ? 1 : 2);
                    if (bits == 3) break;
                }
            }
            catch (Exception) { }
            return bits;
        }

        /// <summary>Local user accounts: id, name, description, shell.</summary>
        public static List<string[]> Users()
        {
            if (IsWindows) return WinUsers();
            return File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).Where(p => p.Length >= 7)
                .Select(p => new[] { p[2], p[0], p[4], p[6] }).ToList();
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetUserEnum(string server, int level, int filter, out IntPtr buf, int max, out int read, out int total, ref int resume);
        [DllImport("netapi32.dll")] private static extern int NetApiBufferFree(IntPtr buf);
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct USER_INFO_20 { public string name, full_name, comment; public uint flags, user_id; }

        private static List<string[]> WinUsers()
        {
            var users = new List<string[]>();
            IntPtr buf;
            int read, total, resume = 0;
            if (NetUserEnum(null, 20, 2, out buf, -1, out read, out total, ref resume) != 0) throw Rpc.Fail(ECR.FAIL);
            try
            {
                int size = Marshal.SizeOf(typeof(USER_INFO_20));
                for (int i = 0; i < read; i++)
                {
                    var u = (USER_INFO_20)Marshal.PtrToStructure(new IntPtr(buf.ToInt64() + i * size), typeof(USER_INFO_20));
                    users.Add(new[] { u.user_id.ToString(), u.name, u.comment, "" });
                }
            }
            finally { NetApiBufferFree(buf); }
            return users;
        }
    }
}
