/*
 * Builds a fixed-size borderless popup in the constructor by stacking labels, the graph, one row
 * per core and two usage bars down the form. A running y offset places each section below the one
 * before it. RefreshData takes a CPU usage history and copies the current values of the static
 * CpuMonitor, RamMonitor, DiskMonitor, BatteryMonitor and BtcMonitor into those controls.
 * RefreshJobs writes the benchmark and stress-test state into their labels and button. It runs at
 * the end of the constructor, after each button click and on every refresh, so job text does not
 * wait for the next data tick.
 */
using System.Windows.Forms;
using rNitro.Gui;

/// <summary>The tray popup: every monitor's figures, the history graph, and the two load jobs.</summary>
internal class MainPopupForm : Form
{
    /// <summary>
    /// Only labels whose text RefreshData or RefreshJobs rewrites are kept; the fixed headings made
    /// in the constructor are not stored.
    /// </summary>
    private readonly Label _cpuName, _cores, _usage, _clocks, _temp, _tempSource;
    private readonly GraphPanel _graph;
    private readonly CoreRowControl[] _coreRows;
    private readonly UsageBarControl _ram, _disk;
    private readonly Label _battery, _price, _change, _bench, _stress;
    private readonly Button _stressButton;

    public MainPopupForm()
    {
        // Borderless, always on top and kept off the taskbar so it acts as a tray popup; with a
        // Manual start position it appears wherever its Location is set.
        FormBorderStyle = FormBorderStyle.None;
        TopMost = true;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        BackColor = Theme.BG;

        AddLabel(16, 10, 368, 12).Text = $"rNitro {UpdateChecker.CurrentVersion}";
        _cpuName = AddLabel(16, 40, 368, 10);
        _cores = AddLabel(16, 60, 368, 9, Theme.Dim);
        _usage = AddLabel(16, 80, 110, 20);
        _clocks = AddLabel(130, 82, 254, 9, Theme.Dim);
        _temp = AddLabel(130, 100, 60, 9);
        _tempSource = AddLabel(190, 100, 194, 9, Theme.Dim);

        _graph = new GraphPanel { Bounds = new Rectangle(16, 124, 368, 50) };
        Controls.Add(_graph);

        int y = 182;
        // One 18 px row per entry of CpuMonitor.CoreUsages, so the form grows with the core count;
        // with 8 cores the rows start at 182, 200 … 308, and y ends at 326.
        _coreRows = new CoreRowControl[CpuMonitor.CoreUsages.Length];
        for (int i = 0; i < _coreRows.Length; i++, y += 18)
        {
            _coreRows[i] = new CoreRowControl(i) { Bounds = new Rectangle(16, y, 368, 18) };
            Controls.Add(_coreRows[i]);
        }

        // The bars span the full 400 px width from x 0, unlike the 16 px inset of the other
        // controls; y then skips the 8 px gap, both 40 px bars and 4 px more.
        _ram = new UsageBarControl("Memory") { Bounds = new Rectangle(0, y + 8, 400, 40) };
        _disk = new UsageBarControl(DiskMonitor.VolumeLabel) { Bounds = new Rectangle(0, y + 48, 400, 40) };
        Controls.AddRange([_ram, _disk]);
        y += 92;

        AddLabel(16, y, 368, 10, Theme.Dim).Text = "Battery";
        _battery = AddLabel(16, y + 20, 368, 9);
        AddLabel(16, y + 44, 368, 10, Theme.Dim).Text = "Bitcoin";
        _price = AddLabel(16, y + 64, 200, 12);
        _change = AddLabel(220, y + 68, 164, 9);
        _change.TextAlign = ContentAlignment.MiddleRight;
        y += 100;

        AddButton("Run benchmark", y, (_, _) => { BenchmarkRunner.Run(); RefreshJobs(); });
        _bench = AddLabel(176, y + 5, 208, 9);
        _stressButton = AddButton("", y + 34, (_, _) =>
        {
            if (StressTester.IsRunning) StressTester.Stop(); else StressTester.Start();
            RefreshJobs();
        });
        _stress = AddLabel(176, y + 39, 208, 9);
        RefreshJobs();

        // The height follows the last button at y + 34 plus its 26 px and a margin; with 8 cores y
        // is 326 + 92 + 100 = 518, so the client area is 400 by 590.
        ClientSize = new Size(400, y + 72);
    }

    /// <summary>
    /// history must not be empty, because its last element is read as the current usage. Each row
    /// reads cores[i], so CoreUsages must hold at least as many entries as there were rows when the
    /// form was built.
    /// </summary>
    public void RefreshData(float[] history)
    {
        // The tick has already sampled the usage; its last value is the current reading.
        float cpu = history[history.Length - 1];
        _cpuName.Text = CpuMonitor.CpuName;
        _cores.Text = $"{CpuMonitor.PhysicalCores} cores · {CpuMonitor.LogicalCores} threads";
        _usage.Text = $"{cpu:F0}%";
        _usage.ForeColor = Theme.Usage(cpu);
        _clocks.Text = $"Base {CpuMonitor.BaseMHz:F0} MHz · Boost {CpuMonitor.BoostMHz:F0} MHz";
        float temp = CpuMonitor.Temp;
        _temp.Text = $"{temp:F0}°C";
        _temp.ForeColor = Theme.Temp(temp);
        _tempSource.Text = CpuMonitor.TempSource;
        _graph.SetData(history);
        float[] cores = CpuMonitor.CoreUsages;
        for (int i = 0; i < _coreRows.Length; i++) _coreRows[i].SetUsage(cores[i]);

        var (ramUsed, ramFree, ramTotal, ramPercent) = RamMonitor.Get();
        _ram.SetData(ramUsed, ramFree, ramTotal, ramPercent);
        _disk.Label = DiskMonitor.VolumeLabel;
        _disk.SetData(DiskMonitor.UsedGB, DiskMonitor.FreeGB, DiskMonitor.TotalGB, DiskMonitor.UsedPercent);

        // Presence is tested first so a missing battery never shows as charging; a full battery
        // shows as full even while it charges.
        string state = !BatteryMonitor.IsPresent ? "no battery"
            : BatteryMonitor.IsFullyCharged ? "full" : BatteryMonitor.IsCharging ? "charging" : "discharging";
        // A null time to full shows as a dash.
        string toFull = BatteryMonitor.TimeToFullMinutes is int minutes ? $"{minutes} min" : "—";
        _battery.Text = $"{BatteryMonitor.LevelPercent}% · {BatteryMonitor.PowerSource} · {state} · " +
            $"full in {toFull} · rate {BatteryMonitor.ChargeRateText}";

        _price.Text = BtcMonitor.HasData ? $"₿ ${BtcMonitor.Price:N0}" : "₿ …";
        _change.Text = BtcMonitor.HasData ? $"{BtcMonitor.Change24h:+0.00;-0.00}% 24h" : "";
        // Before the first price arrives, the price shows an ellipsis and the change is blank; the
        // colour still follows Change24h, and a change of 0 counts as green.
        _change.ForeColor = BtcMonitor.Change24h >= 0 ? Theme.Green : Theme.Red;

        RefreshJobs();
    }

    private void RefreshJobs()
    {
        // While running, the label shows the stage and Progress as a fraction times 100, so 0.42
        // shows as 42%; afterwards both scores must be non-null, or the label stays blank.
        _bench.Text = BenchmarkRunner.IsRunning
            ? $"{BenchmarkRunner.Stage} {BenchmarkRunner.Progress * 100:F0}%"
            : BenchmarkRunner.SingleScore is float single && BenchmarkRunner.MultiScore is float multi
                ? $"1-core {single:N0} · Multi {multi:N0}" : "";
        _stressButton.Text = StressTester.IsRunning ? "Stop stress test" : "Start stress test";
        _stress.Text = StressTester.IsRunning ? $"Running {StressTester.ElapsedSeconds} s" : "";
    }

    private Label AddLabel(int x, int y, int width, float size, Color? color = null)
    {
        Label label = UiHelper.MakeLabel("", size, dim: color);
        // Only x, y and width come from the caller; the height is the font's line height plus 4
        // px, so a larger font size gives a taller label.
        label.Bounds = new Rectangle(x, y, width, label.Font.Height + 4);
        Controls.Add(label);
        return label;
    }

    private Button AddButton(string text, int y, EventHandler onClick)
    {
        Button button = new()
        {
            Text = text,
            Font = Theme.Font(9),
            ForeColor = Theme.Text,
            BackColor = Theme.Card,
            FlatStyle = FlatStyle.Flat,
            Bounds = new Rectangle(16, y, 150, 26),
        };
        button.FlatAppearance.BorderColor = Theme.Border;
        button.Click += onClick;
        Controls.Add(button);
        return button;
    }
}
