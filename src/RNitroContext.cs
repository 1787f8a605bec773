/*
 * Runs a tray-only app in which a 900 ms WinForms timer polls the CPU, RAM, disk and battery
 * monitors, redraws the tray icon as a usage ring and rewrites the tooltip. A queue holds the
 * latest 67 CPU readings, and a copy goes to the popup on each tick while it is visible and when a
 * left click opens it. The constructor runs one tick at once so the tray starts filled, then
 * starts the price loop and update check on the thread pool. Exit cancels the shared token, hides
 * the icon and ends the message loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

/// <summary>Owns the NotifyIcon, the telemetry refresh loop, and the popup.</summary>
internal class RNitroContext : ApplicationContext
{
    private NotifyIcon _tray;
    private MainPopupForm _popup;
    private readonly System.Windows.Forms.Timer _timer;
    private const int HISTORY = 67;
    private readonly Queue<float> _cpuHistory = new(HISTORY);
    private CancellationTokenSource _cts = new();

    public RNitroContext()
    {
        // Pre-filled so the popup graph always gets exactly HISTORY points, even before 67 ticks
        // have passed.
        for (int i = 0; i < HISTORY; i++) _cpuHistory.Enqueue(0f);

        // Popup is created once up front (on the message-pump thread).
        _popup = new MainPopupForm();

        _tray = new NotifyIcon { Visible = true, Text = "rNitro", Icon = MakeIcon(0) };
        _tray.MouseClick += OnTrayClick;

        ContextMenuStrip m = new();
        m.Items.Add($"rNitro {UpdateChecker.CurrentVersion}").Enabled = false;
        m.Items.Add(new ToolStripSeparator());
        m.Items.Add("Exit", null, (s, e) => { _cts.Cancel(); _tray.Visible = false; Application.Exit(); });
        _tray.ContextMenuStrip = m;

        _timer = new System.Windows.Forms.Timer { Interval = 900 };
        _timer.Tick += OnTick;
        _timer.Start();
        OnTick(null, EventArgs.Empty);

        _ = Task.Run(() => BtcMonitor.FetchLoop(_cts.Token));
        _ = Task.Run(UpdateChecker.CheckOnLaunchAsync);
    }

    private void OnTick(object? s, EventArgs e)
    {
        float cpu = CpuMonitor.Usage;
        float temp = CpuMonitor.Temp;
        var (ramUsed, _, ramTotal, _) = RamMonitor.Get();
        DiskMonitor.Poll();
        BatteryMonitor.Poll();

        Push(_cpuHistory, cpu);

        // The cast truncates, so 99.9% draws as 99. The icon it replaces is released.
        Icon old = _tray.Icon;
        _tray.Icon = MakeIcon((int)cpu);
        old.Dispose();
        string tempStr = $"{temp:F0}°C";
        string btcStr = BtcMonitor.HasData ? $"₿ ${BtcMonitor.Price:N0}" : "₿ …";
        _tray.Text = $"{btcStr}  CPU: {cpu:F0}%  {tempStr}  RAM: {ramUsed:F1}/{ramTotal:F1}GB";

        if (_popup.Visible)
            _popup.RefreshData(_cpuHistory.ToArray());
    }

    private void OnTrayClick(object? s, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left) return;

        if (_popup.Visible) { _popup.Hide(); return; }

        // centre on the cursor horizontally, just above the taskbar with a margin
        Rectangle work = Screen.PrimaryScreen!.WorkingArea;
        Point cursor = Cursor.Position;
        // Clamped to the working area: with a 300 px popup, a cursor at x=10 and an area starting
        // at 0, Left is max(0, 10-150) = 0.
        _popup.Left = Math.Max(work.Left, Math.Min(cursor.X - _popup.Width / 2, work.Right - _popup.Width));
        // Leaves a 12 px gap above the working area's bottom, and Max keeps the top on screen if
        // the popup is taller than the area.
        _popup.Top = Math.Max(work.Top, work.Bottom - _popup.Height - 12);

        _popup.Show();
        _popup.BringToFront();
        _popup.RefreshData(_cpuHistory.ToArray());
    }

    /// <summary>
    /// Drops the oldest reading once the queue is full, so it stays a rolling window of the last
    /// HISTORY values.
    /// </summary>
    private static void Push(Queue<float> q, float v) { if (q.Count >= HISTORY) q.Dequeue(); q.Enqueue(v); }

    private static Icon MakeIcon(int pct)
    {
        using Bitmap b = new(16, 16);
        using Graphics g = Graphics.FromImage(b);
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.Clear(Color.Transparent);
        using SolidBrush bg = new(Color.FromArgb(30, 30, 45));
        g.FillEllipse(bg, 1, 1, 14, 14);
        using Pen pen = new(Theme.Usage(pct), 3f);
        // The arc starts at 12 o'clock (-90°) and sweeps clockwise in proportion to pct, so 25
        // draws a 90° arc.
        g.DrawArc(pen, 2, 2, 12, 12, -90f, 360f * pct / 100f);
        using Pen border = new(Color.FromArgb(60, 255, 255, 255), 0.5f);
        g.DrawEllipse(border, 1, 1, 14, 14);
        // The returned copy owns its handle, so GetHicon's handle is destroyed here.
        IntPtr hicon = b.GetHicon();
        using Icon drawn = Icon.FromHandle(hicon);
        Icon icon = (Icon)drawn.Clone();
        DestroyIcon(hicon);
        return icon;
    }

    [DllImport("user32.dll")]
    private static extern bool DestroyIcon(IntPtr hIcon);
}
