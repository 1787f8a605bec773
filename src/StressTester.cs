/*
 * Loads every logical core with a busy floating-point loop until cancelled, and counts elapsed
 * seconds with a one-second timer. Start calls Stop first, so each call ends the previous run,
 * makes a fresh token and restarts the count from zero.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Pegs every logical core with a sustained floating-point workload,
/// letting thermals and already-observed clocks climb under load.
/// </summary>
internal static class StressTester
{
    private static CancellationTokenSource? _cts;
    private static Timer? _timer;
    public static int ElapsedSeconds;

    public static bool IsRunning => _cts != null && !_cts.IsCancellationRequested;

    public static void Start()
    {
        Stop();
        _cts = new CancellationTokenSource();
        CancellationToken token = _cts.Token;
        int threads = Environment.ProcessorCount;
        for (int i = 0; i < threads; i++)
        {
            _ = Task.Run(() =>
            {
                double x = 1.0;
                while (!token.IsCancellationRequested)
                {
                    // The token is checked only between 5000-iteration batches, so a worker stops
                    // after its current batch rather than at once.
                    for (int j = 0; j < 5000; j++)
                        x = Math.Sin(x) * Math.Cos(x) + Math.Sqrt(Math.Abs(x) + 1);
                }
            }, token);
        }
        ElapsedSeconds = 0;
        _timer = new Timer(_ => ElapsedSeconds++, null, 1000, 1000);
    }

    public static void Stop()
    {
        _cts?.Cancel();
        _timer?.Dispose();
        _timer = null;
        // Clearing _cts makes IsRunning false straight away.
        _cts = null;
    }
}
