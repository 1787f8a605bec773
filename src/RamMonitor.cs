/*
 * Reports physical memory in GiB through a P/Invoke call to GlobalMemoryStatusEx, where free is
 * the available physical memory and used is total minus free.
 */
using System.Runtime.InteropServices;

/// <summary>Physical memory via the Windows GlobalMemoryStatusEx API.</summary>
internal static class RamMonitor
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct MEMORYSTATUSEX
    {
        public uint dwLength;
        public uint dwMemoryLoad;
        public ulong ullTotalPhys, ullAvailPhys;
        public ulong ullTotalPageFile, ullAvailPageFile;
        public ulong ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
    }
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX buf);

    public static (float UsedGB, float FreeGB, float TotalGB, float UsedPercent) Get()
    {
        // The API expects dwLength to hold the structure size before the call.
        MEMORYSTATUSEX ms = new() { dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX)) };
        GlobalMemoryStatusEx(ref ms);
        float total = ms.ullTotalPhys / (float)(1024UL * 1024 * 1024);
        float free = ms.ullAvailPhys / (float)(1024UL * 1024 * 1024);
        // UsedPercent is the memory load the OS reports (0–100), not a value worked out from the
        // GB figures.
        return (total - free, free, total, ms.dwMemoryLoad);
    }
}
