/*
 * Runs the game against a MetricsServer started from the engine's resources. The client config,
 * coupons and a banner image must arrive, and triggered events and a coupon redemption must reach
 * the server. When the config request gets no answer or a crypto error, the config stored in
 * PlayerPrefs is used instead.
 */
#define USE_METRICS
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MetricsTests
{
	private static MetricsServer StartServer() { return MetricsServer.Start(Path.Combine(EngineHost.ResourcesPath, "MetricsServer")); }

	/// <summary>
	/// Every wait in this class uses the same limit, 2000.
	/// </summary>
	private static void Until(GameRun run, System.Func<bool> condition, string what)
	{
		run.Until(condition, 2000, what);
	}

	[Fact]
	public void ConfigReachesCouponsAndBannersEventsAndCouponsGoBack()
	{
		using (MetricsServer server = StartServer())
		using (GameRun run = new GameRun().Start("AppInit"))
		{
			Until(run, () => run.Log.Contains("Got client config from server"), "config");
			Assert.Equal("2024-05-01T12:00:00", MetricsManagerScript.GetConfig<string>("now"));
			Assert.Equal(1, MetricsManagerScript.GetCoupons()["WELCOME"]);
			Until(run, () => Object.FindObjectsOfType(typeof(CrossMarketBanner)).Cast<CrossMarketBanner>().Any(b => b.IsLoaded), "banner image");
			Assert.True(File.Exists(Path.Combine(run.DataPath, "banners", "banner")));

			MetricsManagerScript.Trigger(Metrics.Event.ApplicationStart);
			MetricsManagerScript.Trigger(Metrics.Event.CatClicked);
			Until(run, () => server.Received.Any(q => q["action"] == "event" && q["event"] == "100"), "event 100");
			// Checked once event 100 has arrived: by then, no event query with code 116 may have
			// been received.
			Assert.DoesNotContain(server.Received, q => q["action"] == "event" && q["event"] == "116");

			// The canned reply must be set before the redemption request goes out. Its coupon name
			// and flag are what the awaited log line must show.
			server.Answer("redeemCoupon", "{\"coupon\":\"CAVEMAN_FULLGAME\",\"couponFlag\":2}");
			MetricsManagerScript.RedeemCoupon("code", Coupons.ApplyCoupon, null);
			Until(run, () => run.Log.Contains("Coupon 'CAVEMAN_FULLGAME' applied, val 2"), "coupon applied");
		}
	}

	[Fact]
	public void ServerErrorFallsBackToTheStoredConfig()
	{
		using (MetricsServer server = StartServer())
		using (GameRun run = new GameRun())
		{
			server.Answer("clientConfig", null);
			PlayerPrefs.SetString("ClientConfig", "{\"now\":\"2001-02-03\"}");
			// Start comes only after the canned failure and the stored config are in place, so the
			// very first config request meets both.
			run.Start("AppInit");
			Until(run, () => run.Log.Contains("Got client config from cache"), "cached config");
			Assert.Equal("2001-02-03", MetricsManagerScript.GetConfig<string>("now"));
		}
	}

	// The client config answered with a crypto error on both tries (new keys asked for between them): the stored
	// config is used, as after any other server error, and is not overwritten with the error.
	[Fact]
	public void CryptoErrorOnBothTriesFallsBackToTheStoredConfig()
	{
		using (MetricsServer server = StartServer())
		using (GameRun run = new GameRun())
		{
			server.Answer("clientConfig", "{\"error\":{\"type\":\"CryptoError\",\"message\":\"Bad key\"}}");
			PlayerPrefs.SetString("ClientConfig", "{\"now\":\"2001-02-03\"}");
			run.Start("AppInit");
			// Waits for either source, so a config taken from the server fails on the next
			// assertion instead of timing out.
			Until(run, () => run.Log.Contains("Got client config from"), "config");
			Assert.Contains("Got client config from cache", run.Log);
			Assert.Equal("2001-02-03", MetricsManagerScript.GetConfig<string>("now"));
		}
	}
}
