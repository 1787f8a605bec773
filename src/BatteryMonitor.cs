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

    public static void Poll()
    {
        try
        {
            PowerStatus ps = SystemInformation.PowerStatus;
            PowerSource = ps.PowerLineStatus switch
            {
                PowerLineStatus.Online => "AC",
                PowerLineStatus.Offline => "Battery",
                _ => "Unknown",
            };
            // Unknown (255) includes the NoSystemBattery bit, so one test rules out both.
            IsPresent = (ps.BatteryChargeStatus & BatteryChargeStatus.NoSystemBattery) == 0;
            IsCharging = (ps.BatteryChargeStatus & BatteryChargeStatus.Charging) != 0;
            LevelPercent = (int)Math.Round(ps.BatteryLifePercent * 100);
            IsFullyCharged = ps.PowerLineStatus == PowerLineStatus.Online && LevelPercent >= 100;
        }
        catch { /* PowerStatus can be unavailable; every field keeps its value */ }
    }
}
