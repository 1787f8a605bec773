using System.Diagnostics;
using System.Management;

/// <summary>CpuMonitor's counters and WMI readings: set up once, then temperature per read.</summary>
internal static partial class CpuMonitor
{
    private static void EnsureInit()
    {
        if (_init) return;
        _init = true;

        try
        {
            _total = new PerformanceCounter("Processor", "% Processor Time", "_Total");
            for (int i = 0; i < Environment.ProcessorCount; i++)
                _cores.Add(new PerformanceCounter("Processor", "% Processor Time", i.ToString()));
        }
        catch { /* a missing counter leaves Usage and CoreUsages at their fallbacks */ }

        try
        {
            using ManagementObjectSearcher s = new("SELECT * FROM Win32_Processor");
            foreach (ManagementBaseObject cpu in s.Get())
            {
                _cpuName = cpu["Name"]?.ToString()?.Trim() ?? _cpuName;
                _physical = Convert.ToInt32(cpu["NumberOfCores"]);
                _logical = Convert.ToInt32(cpu["NumberOfLogicalProcessors"]);
                _baseMHz = Convert.ToSingle(cpu["MaxClockSpeed"]);
                break;
            }
        }
        catch { /* WMI can be unavailable; the defaults stand */ }
    }

    /// <summary>
    /// Degrees Celsius from the first WMI thermal zone, else estimated from the last usage
    /// reading: 40 °C at idle, rising 0.45 °C per percent to 85 °C at full load.
    /// </summary>
    public static float Temp
    {
        get
        {
            try
            {
                using ManagementObjectSearcher s = new("root\\wmi", "SELECT * FROM MSAcpi_ThermalZoneTemperature");
                // CurrentTemperature is in tenths of a kelvin.
                foreach (ManagementBaseObject zone in s.Get())
                    return Convert.ToSingle(zone["CurrentTemperature"]) / 10f - 273.15f;
            }
            catch { /* WMI thermal zones can be absent on consumer laptops */ }

            return 40f + _lastTotal * 0.45f;
        }
    }
}
