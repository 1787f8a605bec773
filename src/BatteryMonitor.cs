using System.Windows.Forms;

/// <summary>Power source and battery state via SystemInformation.PowerStatus.</summary>
internal static class BatteryMonitor
{
    public static bool IsPresent;
    public static bool IsCharging;
    public static bool IsFullyCharged;
    public static int LevelPercent;
    /// <summary>
    /// Defaults stand until these fields are first set.
    /// </summary>
    public static int? TimeToFullMinutes;
    public static string ChargeRateText = "—";
    public static string PowerSource = "Unknown";
}
