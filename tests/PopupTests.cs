/*
 * Drives the popup, its controls and the tray context on the test thread with no message loop.
 * Buttons are clicked with PerformClick, static job state is polled with WaitFor, and controls are
 * rendered to bitmaps so bar fills can be checked by pixel colour. All walks the whole control
 * tree, giving each control before its children, so labels and buttons can be found by text at any
 * depth.
 */
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using rNitro.Gui;

public class PopupTests
{
    private static IEnumerable<Control> All(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => All(c).Prepend(c));

    private static void WaitFor(Func<bool> done, int seconds)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done() && DateTime.UtcNow < end) Thread.Sleep(50);
        // Checking done() once more after the loop makes a timeout fail the test instead of
        // returning quietly.
        Assert.True(done());
    }

    public PopupTests()
    {
        // The invariant culture keeps formatted numbers such as "1.3 / 4.0 GB" the same on any
        // machine locale.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        // Mono's controls would otherwise put Windows Forms' context in place of the runner's, and
        // nothing pumps it here, so the runner's next await never resumes.
        WindowsFormsSynchronizationContext.AutoInstall = false;
    }

    [Fact]
    public void RefreshData_FillsThePopupFromTheMonitors()
    {
        using MainPopupForm popup = new();
        // Only the last entry is the current reading, so 37 at index 66 must appear as the "37%"
        // label; the other 66 zeros only feed the graph.
        float[] history = new float[67];
        history[66] = 37f;

        popup.RefreshData(history);

        Assert.Equal(CpuMonitor.CoreUsages.Length, All(popup).OfType<CoreRowControl>().Count());
        Assert.Contains(All(popup), c => c is Label && c.Text == "37%");
        Assert.Contains(All(popup), c => c is Label && c.Text == CpuMonitor.CpuName);
        // Used memory moves between readings; the total doesn't.
        float total = RamMonitor.Get().TotalGB;
        UsageBarControl memory = All(popup).OfType<UsageBarControl>().Single(b => b.Label == "Memory");
        // Only " / total GB  (" is matched, because the used figure before it may have changed
        // since RefreshData.
        Assert.Contains(memory.Controls.Cast<Control>(), c => c.Text.Contains($" / {total:F1} GB  ("));
    }

    [Fact]
    public void BenchmarkButton_RunsTheBenchmarkToTwoScores()
    {
        using MainPopupForm popup = new();
        popup.Show();

        All(popup).OfType<Button>().Single(b => b.Text == "Run benchmark").PerformClick();

        // Waits up to 30 s until the job reports a multi-core score and is no longer running.
        WaitFor(() => BenchmarkRunner.MultiScore != null && !BenchmarkRunner.IsRunning, 30);
        Assert.True(BenchmarkRunner.SingleScore > 0);
        Assert.True(BenchmarkRunner.MultiScore > 0);
    }

    [Fact]
    public void StressButton_StartsTheLoadAndStopsIt()
    {
        using MainPopupForm popup = new();
        popup.Show();
        // The button is found by the text that the constructor's RefreshJobs gave it; the same
        // reference is then checked as its text flips.
        Button stress = All(popup).OfType<Button>().Single(b => b.Text == "Start stress test");

        stress.PerformClick();
        Assert.True(StressTester.IsRunning);
        Assert.Equal("Stop stress test", stress.Text);
        // Waits until at least one second has been counted before stopping the job.
        WaitFor(() => StressTester.ElapsedSeconds >= 1, 30);

        stress.PerformClick();
        Assert.False(StressTester.IsRunning);
        Assert.Equal("Start stress test", stress.Text);
    }

    [Fact]
    public void UsageBarControl_ShowsTheDetailAndClampsTheBarToItsTrack()
    {
        using UsageBarControl bar = new("Memory") { Size = new Size(600, 40) };
        // 150% and -20% lie outside 0 to 100. The text keeps 150%, but the red fill must stop
        // inside the track, filled at x 383 and not at 390. At -20 nothing is filled, so x 16
        // shows the card colour.
        bar.SetData(1.25f, 2.75f, 4f, 150f);
        Assert.Equal("1.3 / 4.0 GB  (150%)", bar.Controls[1].Text);

        using Bitmap full = new(600, 40);
        bar.DrawToBitmap(full, new Rectangle(0, 0, 600, 40));
        Assert.Equal(Theme.Red.ToArgb(), full.GetPixel(383, 26).ToArgb());
        Assert.NotEqual(Theme.Red.ToArgb(), full.GetPixel(390, 26).ToArgb());

        bar.SetData(0f, 4f, 4f, -20f);
        using Bitmap empty = new(600, 40);
        bar.DrawToBitmap(empty, new Rectangle(0, 0, 600, 40));
        Assert.Equal(Theme.Card.ToArgb(), empty.GetPixel(16, 26).ToArgb());
    }

    [Fact]
    public void CoreRowControl_ShowsTheRoundedPercentageAndFillsItsBar()
    {
        using CoreRowControl row = new(0) { Size = new Size(368, 18) };
        // 42.6 must display rounded as 43%; green at x 100 and the card colour at x 120 put the
        // end of the fill between them.
        row.SetUsage(42.6f);
        Assert.Equal("43%", row.Controls.Cast<Control>().Single(c => c.Name == "pct").Text);

        Panel track = row.Controls.OfType<Panel>().Single();
        using Bitmap image = new(track.Width, track.Height);
        track.DrawToBitmap(image, new Rectangle(Point.Empty, track.Size));
        Assert.Equal(Theme.Green.ToArgb(), image.GetPixel(100, 5).ToArgb());
        Assert.Equal(Theme.Card.ToArgb(), image.GetPixel(120, 5).ToArgb());
    }

    [Fact]
    public void Tick_RedrawsTheTrayIconAndReleasesTheOneItReplaces()
    {
        // The context is built directly, and its private _tray field and OnTick handler are
        // reached by reflection. After one tick the tray must hold a new Icon, and ToBitmap must
        // throw on the old one because it was disposed.
        RNitroContext context = new();
        NotifyIcon tray = (NotifyIcon)typeof(RNitroContext).GetField("_tray", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(context)!;
        Icon first = tray.Icon;

        typeof(RNitroContext).GetMethod("OnTick", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(context, [null, EventArgs.Empty]);

        Assert.NotSame(first, tray.Icon);
        Assert.Throws<ObjectDisposedException>(() => first.ToBitmap());
        // Clicking Exit ends the context at the close of the test.
        tray.ContextMenuStrip!.Items.Cast<ToolStripItem>().Single(i => i.Text == "Exit").PerformClick();
    }
}
