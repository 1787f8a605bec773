/*
 * Compares the running version with a remote JSON manifest once at launch, and when the remote one
 * is newer it shows a message box and then opens the download page in the default browser. The
 * VERSION_URL environment variable can override the manifest URL. Versions are compared by their
 * numeric parts, with a case-insensitive ordinal string comparison as the tie-breaker. Network,
 * parse and missing-property errors are all swallowed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;

/// <summary>
/// Checks the published version manifest and nudges the user when a
/// newer Windows build is available. Silent no-op when offline.
/// </summary>
internal static class UpdateChecker
{
    public const string CurrentVersion = "v6.0.2-Windows-x64";
    private static readonly string VersionUrl =
        Environment.GetEnvironmentVariable("VERSION_URL") ?? "https://vendor.example/rnitro/version.json";
    private const string DownloadPage = "https://vendor.example/rnitro/windows.html";

    /// <summary>
    /// Parse "v6.0.2-Windows" -> [6,0,2]. Keep only the numeric chunks.
    /// </summary>
    private static List<int> VersionNumbers(string v)
    {
        string s = v.Trim();
        // Strips a leading v and everything from the first dash, so "v6.0.2-Windows-x64" becomes
        // "6.0.2".
        if (s.Length > 0 && (s[0] == 'v' || s[0] == 'V')) s = s.Substring(1);
        int dash = s.IndexOf('-');
        if (dash >= 0) s = s.Substring(0, dash);

        List<int> nums = new List<int>();
        string buf = "";
        foreach (char c in s)
        {
            // Any non-digit closes the current run of digits, so "6.0.2" yields [6, 0, 2] and
            // "6..2" yields [6, 2].
            if (char.IsDigit(c)) buf += c;
            else if (buf.Length > 0) { nums.Add(int.Parse(buf)); buf = ""; }
        }
        if (buf.Length > 0) nums.Add(int.Parse(buf));
        return nums;
    }

    private static bool IsNewer(string remote, string current)
    {
        if (remote == current) return false;
        List<int> r = VersionNumbers(remote);
        List<int> c = VersionNumbers(current);
        int len = Math.Max(r.Count, c.Count);
        for (int i = 0; i < len; i++)
        {
            // A missing part counts as zero, so "6.0" and "6.0.0" tie here and the string
            // comparison decides.
            int rv = i < r.Count ? r[i] : 0;
            int cv = i < c.Count ? c[i] : 0;
            if (rv != cv) return rv > cv;
        }
        // Reached only when every numeric part matches but the strings differ, such as a change in
        // the suffix.
        return string.Compare(remote, current, StringComparison.OrdinalIgnoreCase) > 0;
    }

    public static async Task CheckOnLaunchAsync()
    {
        try
        {
            using HttpClient http = new();
            http.Timeout = TimeSpan.FromSeconds(8);
            http.DefaultRequestHeaders.Add("User-Agent", $"rNitro-Windows/{CurrentVersion}");

            string json = await http.GetStringAsync(VersionUrl);
            using JsonDocument doc = JsonDocument.Parse(json);
            JsonElement root = doc.RootElement;

            // Prefer the Windows channel; fall back to the general `latest`.
            string remote = root.TryGetProperty("windows", out var wVer)
                ? wVer.GetString() ?? ""
                : root.GetProperty("latest").GetString() ?? "";

            // An empty value ends the check quietly, while a missing "latest" property throws and
            // is swallowed below.
            if (string.IsNullOrEmpty(remote) || !IsNewer(remote, CurrentVersion)) return;

            MessageBox.Show(
                $"You're running {CurrentVersion}. The latest version is {remote}.\n\n" +
                "Opening vendor.example so you can update.",
                "rNitro Update Available",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            Process.Start(new ProcessStartInfo(DownloadPage) { UseShellExecute = true });
        }
        catch { /* offline or HTTPS error — stay silent */ }
    }
}
