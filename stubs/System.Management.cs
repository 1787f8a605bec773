// Stand-in for WMI (System.Management), compiled into the program only off Windows, where Mono's
// System.Management answers no query. It serves the two classes that CpuMonitor asks for from
// Linux's /proc and /sys files, and every other class with no instances.
using System.Collections;
using System.Text.RegularExpressions;

namespace System.Management;

public class ManagementBaseObject
{
    private readonly Dictionary<string, object> _properties;

    internal ManagementBaseObject(Dictionary<string, object> properties) => _properties = properties;

    public object this[string propertyName] => _properties[propertyName];
}

public class ManagementObjectCollection : IEnumerable, IDisposable
{
    private readonly List<ManagementBaseObject> _objects;

    internal ManagementObjectCollection(List<ManagementBaseObject> objects) => _objects = objects;

    public int Count => _objects.Count;

    public IEnumerator GetEnumerator() => _objects.GetEnumerator();

    public void Dispose() { }
}

public class ManagementObjectSearcher : IDisposable
{
    private readonly string _className;

    public ManagementObjectSearcher(string queryString) : this("root\\cimv2", queryString) { }

    /// <summary>
    /// This stub ignores the scope argument and keeps only the class name after FROM, so a WHERE
    /// clause or property list filters nothing, unlike WMI. A class it does not know gives an empty
    /// collection.
    /// </summary>
    public ManagementObjectSearcher(string scope, string queryString) =>
        _className = Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;

    public ManagementObjectCollection Get() => new(_className.ToUpperInvariant() switch
    {
        "WIN32_PROCESSOR" => Processors(),
        "MSACPI_THERMALZONETEMPERATURE" => ThermalZones(),
        _ => [],
    });

    public void Dispose() { }

    // One processor for the whole machine, from /proc/cpuinfo's blocks of "key : value" lines.
    private static List<ManagementBaseObject> Processors()
    {
        List<Dictionary<string, string>> cpus = [];
        foreach (string block in File.ReadAllText("/proc/cpuinfo").Split(["\n\n"], StringSplitOptions.RemoveEmptyEntries))
        {
            Dictionary<string, string> cpu = [];
            foreach (string line in block.Split('\n'))
                if (line.IndexOf(':') is int colon and > 0) cpu[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            cpus.Add(cpu);
        }
        string Field(string key) => cpus.Count > 0 && cpus[0].TryGetValue(key, out string? v) ? v : "";
        int cores = cpus.All(c => c.ContainsKey("core id"))
            ? cpus.Select(c => $"{(c.TryGetValue("physical id", out string? p) ? p : "")}/{c["core id"]}").Distinct().Count()
            : cpus.Count;
        string maxKHz = "/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq";
        // When cpuinfo_max_freq is missing, this falls back to the current "cpu MHz" figure, not a
        // maximum as WMI's MaxClockSpeed is.
        double mhz = File.Exists(maxKHz) ? double.Parse(File.ReadAllText(maxKHz)) / 1000
            : Field("cpu MHz") is { Length: > 0 } m ? double.Parse(m, Globalization.CultureInfo.InvariantCulture) : 0;

        return [new(new()
        {
            ["Name"] = Field("model name") is { Length: > 0 } name ? name : "Processor",
            ["NumberOfCores"] = (uint)cores,
            ["NumberOfLogicalProcessors"] = (uint)cpus.Count,
            ["MaxClockSpeed"] = (uint)Math.Round(mhz),
        })];
    }

    // CurrentTemperature is in tenths of a kelvin; the kernel gives millidegrees Celsius.
    private static List<ManagementBaseObject> ThermalZones() =>
        Directory.Exists("/sys/class/thermal")
            ? Directory.GetDirectories("/sys/class/thermal", "thermal_zone*")
                .Where(d => File.Exists(Path.Combine(d, "temp")))
                .Select(d => new ManagementBaseObject(new()
                {
                    ["CurrentTemperature"] = (uint)Math.Round(double.Parse(File.ReadAllText(Path.Combine(d, "temp"))) / 100 + 2731.5),
                }))
                .ToList()
            : [];
}
