using System.IO;

/// <summary>C: drive totals — free, used, total — via the .NET DriveInfo API.</summary>
internal static class DiskMonitor
{
    public static float UsedGB;
    public static float FreeGB;
    public static float TotalGB;
    public static float UsedPercent;
    public static string VolumeLabel = "C:";

    public static void Poll()
    {
        try
        {
            DriveInfo drive = new("C");
            // A drive that isn't ready leaves every previous value unchanged.
            if (!drive.IsReady) return;
            VolumeLabel = string.IsNullOrWhiteSpace(drive.VolumeLabel) ? "C:" : drive.VolumeLabel;
            TotalGB = drive.TotalSize / (float)(1024L * 1024 * 1024);
            // AvailableFreeSpace honours per-user quotas, so UsedGB can include space free to
            // others.
            FreeGB = drive.AvailableFreeSpace / (float)(1024L * 1024 * 1024);
            UsedGB = TotalGB - FreeGB;
            // Guards against dividing by a reported size of 0.
            UsedPercent = TotalGB > 0 ? UsedGB / TotalGB * 100f : 0f;
        }
        catch { /* drive enumeration can fail without notice */ }
    }
}
