/*
 * Holds the shared palette and a font factory for the drawn UI, with threshold helpers that map a
 * reading to a colour.
 */
using System.Drawing;

/// <summary>Shared UI constants — colours and fonts used across all drawn controls.</summary>
internal static class Theme
{
    public static readonly Color BG      = Color.FromArgb(12, 12, 20);
    public static readonly Color Card    = Color.FromArgb(20, 20, 32);
    public static readonly Color Border  = Color.FromArgb(40, 40, 60);
    public static readonly Color Green   = Color.FromArgb(26, 230, 120);
    public static readonly Color Cyan    = Color.FromArgb(0, 210, 255);
    public static readonly Color Orange  = Color.FromArgb(247, 148, 29);
    public static readonly Color Red     = Color.FromArgb(255, 80, 80);
    public static readonly Color Dim     = Color.FromArgb(120, 120, 150);
    public static readonly Color Text    = Color.White;

    /// <summary>
    /// Below 50 gives green, 50 up to 80 gives amber, and 80 or more gives red, so 79.9 is amber.
    /// </summary>
    public static Color Usage(float pct) =>
        pct < 50 ? Green : pct < 80 ? Color.FromArgb(255, 200, 50) : Red;

    /// <summary>
    /// Below 60 gives cyan, 60 up to 80 gives orange, and 80 or more gives red.
    /// </summary>
    public static Color Temp(float t) =>
        t < 60 ? Cyan : t < 80 ? Orange : Red;

    /// <summary>
    /// Each call builds a new Font instance.
    /// </summary>
    public static Font Font(float size, FontStyle style = FontStyle.Regular) =>
        new("Segoe UI", size, style);
}
