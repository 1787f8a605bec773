using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

internal static class BtcMonitor
{
    /// <summary>
    /// One client is shared by every loop pass, with each request capped at 8 s. Its User-Agent is
    /// set once here, so a second loop neither repeats it nor races another loop to add it.
    /// </summary>
    private static readonly HttpClient _http = new()
    {
        Timeout = TimeSpan.FromSeconds(8),
        DefaultRequestHeaders = { { "User-Agent", $"rNitro-Windows/{UpdateChecker.CurrentVersion}" } },
    };
    public static float Price;
    public static float Change24h;
    public static bool HasData;

    public static async Task FetchLoop(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                string url = Environment.GetEnvironmentVariable("PRICE_URL")
                    ?? "https://api.coingecko.com/api/v3/simple/price?ids=bitcoin&vs_currencies=usd&include_24hr_change=true";
                string json = await _http.GetStringAsync(url);
                using JsonDocument doc = JsonDocument.Parse(json);
                JsonElement root = doc.RootElement.GetProperty("bitcoin");
                // A missing field or a network error throws. Price and Change24h then keep their
                // last values, and HasData stays unchanged.
                float price = root.GetProperty("usd").GetSingle();
                Change24h = root.GetProperty("usd_24h_change").GetSingle();
                Price = price;
                HasData = true;
            }
            catch { /* keep last value */ }

            // Cancelling during the 30 s wait throws and ends the loop. A request already in
            // flight isn't cancelled and runs to completion first.
            try { await Task.Delay(30000, ct); } catch { break; }
        }
    }
}
