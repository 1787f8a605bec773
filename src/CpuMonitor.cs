using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

/// <summary>Real processor telemetry: live per-core use, base clock, temperature.</summary>
internal static partial class CpuMonitor
{
    private static PerformanceCounter? _total;
    private static readonly List<PerformanceCounter> _cores = [];
    private static string _cpuName = "Processor";
    private static int _physical = 1;
    private static int _logical = 1;
    private static float _lastTotal;
    private static bool _init;
    private static float _baseMHz;

    public static string CpuName   { get { EnsureInit(); return _cpuName; } }
    public static int PhysicalCores { get { EnsureInit(); return _physical; } }
    public static int LogicalCores  { get { EnsureInit(); return _logical; } }
    public static float BaseMHz    { get { EnsureInit(); return _baseMHz; } }

    /// <summary>Overall CPU use 0–100% — a live operating-system measurement.</summary>
    public static float Usage
    {
        get
        {
            EnsureInit();
            // NextValue can throw when the counter is unavailable, and the previous reading is
            // returned instead. A rate counter's first read is typically 0.
            try { _lastTotal = _total!.NextValue(); } catch { /* keep last */ }
            return _lastTotal;
        }
    }

    /// <summary>
    /// Current boost clock estimated from load. CPUID for live Turbo Boost
    /// telemetry is not exposed to managed .NET code, so this models momentum from the last
    /// usage reading rather than taking a new sample.
    /// </summary>
    public static float BoostMHz => BaseMHz + (BaseMHz * 0.28f * (_lastTotal / 100f));

    /// <summary>Per-thread use — one value per logical core (drives the core grid).</summary>
    public static float[] CoreUsages
    {
        get
        {
            EnsureInit();
            float[] values = new float[_cores.Count];
            for (int i = 0; i < _cores.Count; i++)
            {
                // A failing core reports 0 rather than being dropped, so the array length always
                // equals _cores.Count.
                try { values[i] = _cores[i].NextValue(); } catch { values[i] = 0; }
            }

            return values;
        }
    }

    public static string TempSource
    {
        get
        {
            try
            {
                using ManagementObjectSearcher s = new("root\\wmi", "SELECT * FROM MSAcpi_ThermalZoneTemperature");
                // Any thermal-zone instance counts; no temperature is read here. Each access runs
                // a new WMI query.
                if (s.Get().Count > 0) return "WMI thermal zone";
            }
            catch { /* WMI thermal zones can be absent on consumer laptops */ }

            // Returned both when the query throws and when it finds no instances.
            return "Load-based estimate";
        }
    }
}
