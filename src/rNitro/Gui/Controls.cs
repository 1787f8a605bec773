/*
 * Three custom-drawn WinForms panels that show usage as bars or as a line graph. Each keeps the
 * latest values in fields and repaints from them. A public setter stores the values and calls
 * Invalidate, and the paint handler then draws. Bar fills are clamped to 0–100 percent and
 * coloured by Theme.Usage. The graph also assumes values from 0 to 100.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace rNitro.Gui;

// ---- Usage bar with detail ----
internal class UsageBarControl : Panel
{
    private readonly Label _label;
    private readonly Label _detail;
    private float _used, _free, _total, _pct;
    public string Label { get => _label.Text; set => _label.Text = value; }
    public Action? DetailClick;

    public UsageBarControl(string label)
    {
        Height = 40;
        BackColor = Color.Transparent;
        _label = UiHelper.MakeLabel(label, 10, dim: Theme.Dim);
        _label.Location = new Point(16, 0);
        _detail = UiHelper.MakeLabel("", 9, dim: Theme.Dim);
        _detail.Location = new Point(200, 0);
        _detail.Size = new Size(184, 14);
        _detail.TextAlign = ContentAlignment.MiddleRight;
        Cursor = Cursors.Hand;
        // Only clicks on the panel's own surface reach this handler. Clicks that land on either
        // child label go to that label instead.
        Click += (_, _) => DetailClick?.Invoke();
        Controls.AddRange([_label, _detail]);
    }

    public void SetData(float used, float free, float total, float pct)
    {
        _used = used; _free = free; _total = total; _pct = pct;
        _detail.Text = $"{used:F1} / {total:F1} GB  ({pct:F0}%)";
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        var g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        var barR = new Rectangle(16, 22, 368, 8);
        using var bg = new SolidBrush(Theme.Card);
        g.FillRectangle(bg, barR);
        // The percentage is clamped before scaling. For example, 50 gives 184 px of 368, 150 gives
        // the full 368, and a negative value gives 0, so nothing is filled.
        int w = (int)(barR.Width * Math.Max(0, Math.Min(1, _pct / 100)));
        if (w > 0)
        {
            using var br = new SolidBrush(Theme.Usage(_pct));
            g.FillRectangle(br, barR.X, barR.Y, w, barR.Height);
        }
    }
}

// ---- Per-core row ----
internal class CoreRowControl : Panel
{
    private readonly Label _name;
    private readonly Panel _bar;
    private float _usage;

    public CoreRowControl(int index)
    {
        BackColor = Color.Transparent;
        _name = UiHelper.MakeLabel($"Core {index}", 9, dim: Theme.Dim);
        _name.Location = new Point(0, 2);
        _name.Size = new Size(56, 14);
        _bar = new Panel { Location = new Point(60, 4), Size = new Size(260, 10), BackColor = Theme.Card };
        // The bar is a child control, so its fill is painted on the bar itself.
        _bar.Paint += PaintBar;
        var pct = UiHelper.MakeLabel("0%", 9, dim: Theme.Dim);
        pct.Location = new Point(326, 2);
        pct.Size = new Size(40, 14);
        pct.TextAlign = ContentAlignment.MiddleRight;
        // The name lets SetUsage find this label among Controls, because no field keeps a
        // reference to it.
        pct.Name = "pct";
        Controls.AddRange([_name, _bar, pct]);
    }

    public void SetUsage(float u)
    {
        _usage = u;
        foreach (Control c in Controls)
            if (c.Name == "pct") c.Text = $"{u:F0}%";
        _bar.Invalidate();
    }

    private void PaintBar(object? sender, PaintEventArgs e)
    {
        // The fill is measured against the bar's own width. For example, a usage of 25 fills 65 of
        // 260 px.
        int w = (int)(_bar.Width * Math.Max(0, Math.Min(1, _usage / 100)));
        if (w <= 0) return;
        using var br = new SolidBrush(Theme.Usage(_usage));
        e.Graphics.FillRectangle(br, 0, 0, w, _bar.Height);
    }
}

// ---- Small line graph ----
internal class GraphPanel : Panel
{
    private float[] _data = [];
    public Color LineColor { get; set; } = Theme.Green;

    public GraphPanel()
    {
        DoubleBuffered = true;
        BackColor = Theme.Card;
        // The rounded clip region is rebuilt on every resize so it matches the new size; the old
        // region and the path are released.
        Resize += (_, _) =>
        {
            using GraphicsPath path = UiHelper.RoundedRect(new Rectangle(0, 0, Width, Height), 6);
            Region?.Dispose();
            Region = new Region(path);
        };
    }

    /// <summary>
    /// A null input becomes an empty array, so OnPaint draws nothing instead of failing.
    /// </summary>
    public void SetData(float[]? data) { _data = data ?? []; Invalidate(); }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        // At least two points are needed for DrawLines. With only one point, the divisor for xStep
        // would be zero.
        if (_data.Length < 2) return;
        var g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        int w = Width, h = Height;
        float xStep = (float)w / (_data.Length - 1);
        var pts = new List<PointF>();
        for (int i = 0; i < _data.Length; i++)
        {
            float x = i * xStep;
            // A value of 0 maps to h−2 and 100 maps to 2, leaving a 2 px margin at the top and
            // bottom. For example, with h=50, a value of 50 gives 50−23−2=25.
            float y = h - (_data[i] / 100f) * (h - 4) - 2;
            pts.Add(new PointF(x, y));
        }
        // The polygon is closed by running from the last point down to the bottom-right corner,
        // then to the bottom-left corner, so the area under the line is filled.
        var fillPts = new List<PointF>(pts) { new(w, h), new(0, h) };
        using (var fill = new SolidBrush(Color.FromArgb(40, LineColor))) g.FillPolygon(fill, fillPts.ToArray());
        using var pen = new Pen(LineColor, 1.5f);
        g.DrawLines(pen, pts.ToArray());
    }
}
