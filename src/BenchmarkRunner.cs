using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Quick windowed CPU benchmark — single-core and all-core floating-point
/// throughput (total loop iterations completed within the window) and scores
/// it. The score counts the same calculation that succeeds on more cores; it
/// isn't a speedup multiplier.
/// </summary>
internal static class BenchmarkRunner
{
    public static bool IsRunning;
    public static float? SingleScore;
    public static float? MultiScore;
    public static float Progress;
    public static string Stage = "";

    public static void Run()
    {
        if (IsRunning) return;
        IsRunning = true;
        _ = Task.Run(async () =>
        {
            // Scores are cleared first, so readers see null while a stage runs.
            SingleScore = null; MultiScore = null;
            Stage = "1-core"; Progress = 0.1f;
            SingleScore = RunBench(1);
            Progress = 0.55f; Stage = "Multi";
            MultiScore = RunBench(Environment.ProcessorCount);
            Progress = 1f; Stage = "Done";
            // Shows "Done" for 400 ms before Stage and Progress reset.
            await Task.Delay(400);
            IsRunning = false;
            Stage = ""; Progress = 0f;
        });
    }

    private static float RunBench(int threads)
    {
        Stopwatch sw = Stopwatch.StartNew();
        long total = 0;
        // Whole batches run until 2.5 s have passed. The last batch can overrun, and the divisor
        // below includes that time.
        while (sw.ElapsedMilliseconds < 2500)
        {
            Parallel.For(0, threads, _ =>
            {
                double v = 1.0;
                for (int i = 0; i < 8000; i++) v = Math.Sqrt(v + i * 0.001);
                // One unit means one thread finished 8000 square roots.
                Interlocked.Increment(ref total);
            });
        }
        // Units per second: 10000 units in 2.5 s gives 4000.
        return total / (sw.ElapsedMilliseconds / 1000f);
    }
}
