/*
 * Checks the static monitors against the machine that runs the tests. RAM figures must add up, and
 * the CPU name and thread count must match /proc/cpuinfo and Environment.ProcessorCount. The
 * estimated temperature and boost must follow fixed formulas of the last usage reading, and a
 * battery poll that finds no power status must change nothing. The price loop is served by a local
 * HttpListener, and the private version comparison is reached through reflection.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;

// The monitors and the popup share static state and the processor, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MonitorTests
{
    [Fact]
    public void RamMonitor_ReadsThisMachinesPhysicalMemory()
    {
        var (used, free, total, percent) = RamMonitor.Get();

        Assert.True(total > 0);
        // Used plus free must equal the total to three decimal places.
        Assert.Equal(total, used + free, 3);
        Assert.InRange(percent, 0, 100);
    }

    [Fact]
    public void CpuMonitor_ReadsTheProcessorAndOneUsagePerLogicalCore()
    {
        // Takes the first "model name" line; if /proc/cpuinfo has none, First throws and the test
        // fails.
        string model = File.ReadLines("/proc/cpuinfo").First(l => l.StartsWith("model name"));

        Assert.Equal(model.Substring(model.IndexOf(':') + 1).Trim(), CpuMonitor.CpuName);
        Assert.Equal(Environment.ProcessorCount, CpuMonitor.LogicalCores);
        Assert.InRange(CpuMonitor.PhysicalCores, 1, CpuMonitor.LogicalCores);
        Assert.True(CpuMonitor.BaseMHz > 0);
        Assert.InRange(CpuMonitor.Usage, 0, 100);
        Assert.Equal(Environment.ProcessorCount, CpuMonitor.CoreUsages.Length);
    }

    [Fact]
    public void CpuMonitor_TempAndBoostFollowTheLastUsageReadingWithoutANewSample()
    {
        // Usage is read once, so both formulas use the same reading; with usage 50 the temperature
        // is 40 + 22.5 = 62.5 °C and the boost is BaseMHz × 1.14.
        float usage = CpuMonitor.Usage;

        Assert.Equal("Load-based estimate", CpuMonitor.TempSource);
        Assert.Equal(40f + usage * 0.45f, CpuMonitor.Temp, 3);
        Assert.Equal(CpuMonitor.BaseMHz * (1 + 0.28f * usage / 100f), CpuMonitor.BoostMHz, 1);
    }

    [Fact]
    public void BatteryMonitor_PollWithoutPowerStatusKeepsEveryField()
    {
        // The fields are set by hand first, so the asserts can tell that Poll left them alone.
        BatteryMonitor.LevelPercent = 57;
        BatteryMonitor.PowerSource = "AC";
        BatteryMonitor.IsCharging = true;

        BatteryMonitor.Poll();

        Assert.Equal(57, BatteryMonitor.LevelPercent);
        Assert.Equal("AC", BatteryMonitor.PowerSource);
        Assert.True(BatteryMonitor.IsCharging);
    }

    [Fact]
    public async Task BtcMonitor_FetchLoopReadsThePriceAndKeepsItWhenAFieldIsMissing()
    {
        // Binding to port 0 lets the system pick a free port; the probe is stopped so HttpListener
        // can take that port instead.
        TcpListener probe = new(IPAddress.Loopback, 0);
        probe.Start();
        string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        using HttpListener server = new();
        server.Prefixes.Add(url);
        server.Start();
        // The server is handed to BtcMonitor through PRICE_URL, which stays set in the process
        // after this test.
        Environment.SetEnvironmentVariable("PRICE_URL", url);

        async Task FetchOnce(string reply)
        {
            using CancellationTokenSource cts = new();
            // Each call starts a loop, answers exactly one request with the given body, then
            // cancels and awaits the loop, so it has ended before the asserts run.
            Task loop = BtcMonitor.FetchLoop(cts.Token);
            HttpListenerContext context = await server.GetContextAsync();
            // Every loop shares one client, so a second loop must not send the User-Agent twice.
            Assert.Equal($"rNitro-Windows/{UpdateChecker.CurrentVersion}", context.Request.UserAgent);
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            cts.Cancel();
            await loop;
        }

        await FetchOnce("""{"bitcoin":{"usd":98765.5,"usd_24h_change":-2.25}}""");
        Assert.True(BtcMonitor.HasData);
        Assert.Equal(98765.5f, BtcMonitor.Price);
        Assert.Equal(-2.25f, BtcMonitor.Change24h);

        // This reply has no usd_24h_change; the asserts expect both old values to remain, so the
        // price of 1.5 is not taken either.
        await FetchOnce("""{"bitcoin":{"usd":1.5}}""");
        Assert.Equal(98765.5f, BtcMonitor.Price);
        Assert.Equal(-2.25f, BtcMonitor.Change24h);
    }

    [Fact]
    public void UpdateChecker_ComparesVersionsPartByPartAsNumbers()
    {
        // IsNewer is private and static, so it is fetched by reflection. The asserts require parts
        // to compare as numbers, so 10 beats 1 in the third part. A missing part must count as 0,
        // so v6.0 is not newer than v6.0.0. They also hold only while CurrentVersion lies between
        // v6.0.1 and v6.0.10.
        MethodInfo isNewer = typeof(UpdateChecker).GetMethod("IsNewer", BindingFlags.NonPublic | BindingFlags.Static)!;
        bool IsNewer(string remote, string current) => (bool)isNewer.Invoke(null, [remote, current])!;

        Assert.True(IsNewer("v6.0.10-Windows-x64", UpdateChecker.CurrentVersion));
        Assert.True(IsNewer("v7", UpdateChecker.CurrentVersion));
        Assert.False(IsNewer("v6.0.1-Windows-x64", UpdateChecker.CurrentVersion));
        Assert.False(IsNewer(UpdateChecker.CurrentVersion, UpdateChecker.CurrentVersion));
        Assert.False(IsNewer("v6.0", "v6.0.0"));
    }
}
