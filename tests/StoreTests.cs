/*
 * Tests the store flows against a scene from Play or Scene.Build: the sale bundle, the coin shop,
 * remote-config sales and the promo banner. They drive each flow through its public entry points
 * and check the labels, saved GameData fields and log lines. Purchases succeed only between
 * OpenIAB.SetTestPays(true) and SetTestPays(false), and the finally blocks restore that switch.
 * Remote config and the promo feed are read from temp JSON files: config through the
 * REMOTE_CONFIG_FILE variable, the feed through Promo.url_ads. Because Wait and Last read Logs, a
 * test must wait for an asynchronous fetch before checking its results.
 */
using System;
using System.IO;
using System.Threading;
using Firebase.RemoteConfig;
using OnePF;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// Bundle sale, coin packs, remote config sales, promo banner.
/// </summary>
public class StoreTests : SceneTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test writes its files into its own temp
	/// subdirectory.
	/// </summary>
	readonly string dir = Directory.CreateTempSubdirectory().FullName;

	/// <summary>
	/// Polls up to 500 times, 10 ms apart, so the wait lasts about five seconds at most; the final
	/// Assert fails the test if the condition never became true.
	/// </summary>
	void Wait(Func<bool> done)
	{
		for (int i = 0; i < 500 && !done(); i++)
		{
			Thread.Sleep(10);
		}
		Assert.True(done());
	}

	// The scene, once Start's fetch (no config file) has failed.
	Scene Ready()
	{
		Scene s = Play();
		Wait(() => Logged("Fetch failed for unknown reason"));
		return s;
	}

	/// <summary>
	/// Returns the newest log entry under a lock on Logs; with no entries the index is -1 and the
	/// read fails.
	/// </summary>
	string Last()
	{
		lock (Logs)
		{
			return Logs[Logs.Count - 1];
		}
	}

	/// <summary>
	/// Each coin row is a child of the shop grid in bound order, so i is the pack's position in the
	/// bound array.
	/// </summary>
	ShopCoinItem Row(Scene s, int i)
	{
		return s.ShopCoin.grid.transform.GetChild(i).GetComponent<ShopCoinItem>();
	}

	/// <summary>
	/// Returns the full path so a test can put it in an environment variable or turn it into a file
	/// URI.
	/// </summary>
	string Write(string name, string text)
	{
		string path = Path.Combine(dir, name);
		System.IO.File.WriteAllText(path, text);
		return path;
	}

	[Fact]
	public void BundleShowsItsItemsAndAPaidBuyGrantsThemAndHidesTheSale()
	{
		Scene s = Ready();
		BundleUI b = s.Bundle;
		// Discount 20 with map 10, doll 1 and vehicle 6 fills the three sprites in that order; 23%
		// matches 1 - 19.99/26.00 ≈ 0.231.
		b.Show(20, 10, 1, 6, false);
		Assert.True(b.panel.activeSelf);
		Assert.True(b.Buttonsale.activeSelf);
		Assert.Equal(new[] { "level10", "char1", "v6" }, Array.ConvertAll(b.listSprites, x => x.spriteName));
		Assert.Equal("23%", b.lbPercent.text);
		Assert.Equal("26.00$", b.lbPreDiscount.text);
		Assert.Equal("19.99$", b.lbPostDiscount.text);
		try
		{
			OpenIAB.SetTestPays(true);
			b.Buy();
		}
		finally
		{
			OpenIAB.SetTestPays(false);
		}
		// The paid SKU comes from the snapped 19.99$ price, not from the 26.00$ total.
		Assert.True(Logged("consumePurchaseSucceededEvent: SKU:com.fenvazo.patch1999;"));
		// Each grant is appended after the starting entry; the map entry is stored as "level:0".
		Assert.Equal(new[] { "0:0", "10:0" }, s.GData.mapPrefData);
		Assert.Equal(new[] { 0, 1 }, s.GData.dollPrefData);
		Assert.Equal(new[] { 0, 6 }, s.GData.vehiclePrefData);
		// A last field of 1 marks today's bundle as bought, which is what stops the offer in
		// TodaysBundleKeepsItsItemsAndIsNotOfferedOnceBought.
		Assert.Equal("0:0:0:1", GameData.bundleItems);
		Assert.False(b.panel.activeSelf);
		Assert.False(b.Buttonsale.activeSelf);
	}

	[Fact]
	public void BundlePriceSnapsToStoreBands()
	{
		Scene s = Ready();
		BundleUI b = s.Bundle;
		// Only a map item (2) is given, so only the first item slot is shown; 0.99$ against 03.00$
		// gives 1 - 0.33 = 67%.
		b.Show(90, 2, -1, -1, true);
		Assert.Equal("0.99$", b.lbPostDiscount.text);
		Assert.Equal("03.00$", b.lbPreDiscount.text);
		Assert.Equal("67%", b.lbPercent.text);
		Assert.True(b.listGameobjects[0].activeSelf);
		Assert.False(b.listGameobjects[1].activeSelf);
		Assert.False(b.listGameobjects[2].activeSelf);
		b.Show(10, 1, 1, 1, true);
		Assert.Equal("7.99$", b.lbPostDiscount.text);
		Assert.Equal("11%", b.lbPercent.text);
		b.Show(5, 19, 3, 9, true);
		Assert.Equal("49.99$", b.lbPostDiscount.text);
		// A negative discount does not lower the price; it lands in the top 99.99$ band.
		b.Show(-100, 19, 3, 9, true);
		Assert.Equal("99.99$", b.lbPostDiscount.text);
	}

	[Fact]
	public void BundleIgnoresEmptyAndShowsOncePer300SecondsUnlessForced()
	{
		Scene s = Ready();
		BundleUI b = s.Bundle;
		// With no map, doll or vehicle the unforced call shows nothing, but forcing shows the
		// panel even when it is empty.
		b.Show(20, -1, -1, -1, false);
		Assert.False(b.panel.activeSelf);
		Assert.False(b.Buttonsale.activeSelf);
		b.Show(20, -1, -1, -1, true);
		Assert.True(b.panel.activeSelf);
		b.Hide();
		// After the forced show, an unforced call is held back until more than 300 seconds have
		// run: it is still refused at 299 s and shown at 300.1 s.
		b.Show(20, 1, -1, -1, false);
		Assert.False(b.panel.activeSelf);
		Host.Run(299);
		b.Show(20, 1, -1, -1, false);
		Assert.False(b.panel.activeSelf);
		Host.Run(1.1f);
		b.Show(20, 1, -1, -1, false);
		Assert.True(b.panel.activeSelf);
	}

	[Fact]
	public void UnpaidBundleAsksForThePriceSkuAndGrantsNothing()
	{
		Scene s = Ready();
		s.Bundle.Show(50, 1, 1, 1, true);
		s.Bundle.Buy();
		// Both Last checks must see the same entry, so the failure is the last line logged, and it
		// names the SKU for the snapped 3.99$ price.
		Assert.EndsWith("unpaid): com.fenvazo.patch399", Last());
		Assert.StartsWith("purchaseFailedEvent", Last());
		Assert.Equal(new[] { "0:0" }, s.GData.mapPrefData);
		Assert.Equal(new[] { 0 }, s.GData.dollPrefData);
		Assert.Equal(new[] { 0 }, s.GData.vehiclePrefData);
		Assert.Equal("-1:-1:-1:0", GameData.bundleItems);
		Assert.True(s.Bundle.panel.activeSelf);
		Assert.True(s.Bundle.Buttonsale.activeSelf);
	}

	[Fact]
	public void CoinRowsAreBoundFromPacksAndAPaidBuyAddsTheRowsCoins()
	{
		Scene s = Ready();
		// Before any binding, the shop already holds eight rows, and the last one sells 3500000
		// coins for 199.99$.
		Assert.Equal(8, s.ShopCoin.grid.transform.childCount);
		Assert.Equal("3500000|199.99$", Row(s, 7).lbCoin.text + "|" + Row(s, 7).lbPrice.text);
		s.ShopCoin.BindPackFromAPI(JSON.Parse("[{\"coin\":1,\"price\":0},{\"coin\":2,\"price\":0}]").AsArray);
		// A second bind replaces the rows from the first one, so the grid ends with two rows.
		s.ShopCoin.BindPackFromAPI(JSON.Parse("[{\"coin\":35000,\"price\":1},{\"coin\":750000,\"price\":5}]").AsArray);
		Assert.Equal(2, s.ShopCoin.grid.transform.childCount);
		Assert.Equal("750000", Row(s, 1).lbCoin.text);
		Assert.Equal("49.99$", Row(s, 1).lbPrice.text);
		int coin = s.GData.coin;
		try
		{
			OpenIAB.SetTestPays(true);
			Row(s, 1).Buy();
		}
		finally
		{
			OpenIAB.SetTestPays(false);
		}
		// Price tier 5 shows 49.99$ and buys the _4999 SKU, adding exactly that row's coins.
		Assert.True(Logged("consumePurchaseSucceededEvent: SKU:fenvazo_dismounting3d_4999;"));
		Assert.Equal(coin + 750000, s.GData.coin);
	}

	[Fact]
	public void UnpaidCoinRowsAskForTheirTiersSkuAndAddNothing()
	{
		Scene s = Ready();
		s.ShopCoin.BindPackFromAPI(JSON.Parse("[{\"coin\":1,\"price\":0},{\"coin\":1,\"price\":1},{\"coin\":1,\"price\":7},{\"coin\":1,\"price\":9}]").AsArray);
		int coin = s.GData.coin;
		// Price tiers 0, 1 and 7 map to the _099, _299 and _19999 SKUs; tier 9 falls back to _099.
		string[] skus = { "_099", "_299", "_19999", "_099" };
		for (int i = 0; i < 4; i++)
		{
			Row(s, i).Buy();
			Assert.EndsWith("unpaid): fenvazo_dismounting3d" + skus[i], Last());
		}
		Assert.Equal(coin, s.GData.coin);
	}

	[Fact]
	public void RemoteConfigShowsTheBundleBindsPacksAndStoresTodaysSales()
	{
		Scene s = Ready();
		// Resets the remote config state so the fetch reads the file named below.
		FirebaseRemoteConfig.Reset();
		try
		{
			Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", Write("rc.json", "{\"packspecial\":\"20\",\"inapppurchase\":\"[{\\\"coin\\\":35000,\\\"price\\\":1}]\",\"sale_map\":\"30\",\"sale_character\":\"40\",\"sale_vehicle\":\"50\"}"));
			s.Promo.FetchData();
			// discountDay is set to today only when sales are stored, so this waits for the fetch
			// to finish.
			Wait(() => GameData.discountDay == DateTime.Today);
		}
		finally
		{
			Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", null);
		}
		// packspecial 20 shows the bundle at 6.99$, and inapppurchase rebinds the coin rows from
		// its embedded JSON array.
		Assert.Equal("1:1:1:0", GameData.bundleItems);
		Assert.True(s.Bundle.panel.activeSelf);
		Assert.Equal("6.99$", s.Bundle.lbPostDiscount.text);
		Assert.Equal("35000", Row(s, 0).lbCoin.text);
		// Each sale value is stored as "1:percent"; without a fetch the map entry stays "-1:0".
		Assert.Equal("1:30", GameData.discountMap);
		Assert.Equal("1:40", GameData.discountCharacter);
		Assert.Equal("1:50", GameData.discountVehicle);
	}

	[Fact]
	public void TodaysBundleKeepsItsItemsAndIsNotOfferedOnceBought()
	{
		Scene s = Ready();
		GameData.bundleDay = DateTime.Today;
		GameData.bundleItems = "2:-1:3:1";
		// Today's stored items are reused instead of new ones; with the bought flag set, neither
		// discount shows the panel.
		s.PreGame.OnDoneLoadPackAPI(20);
		s.PreGame.OnDoneLoadPackAPI(0);
		Assert.False(s.Bundle.panel.activeSelf);
		// Clearing the flag lets the same day's items "2:-1:3" show: map level2, the empty doll
		// slot hidden and vehicle v3.
		GameData.bundleItems = "2:-1:3:0";
		s.PreGame.OnDoneLoadPackAPI(20);
		Assert.True(s.Bundle.panel.activeSelf);
		Assert.Equal("level2", s.Bundle.listSprites[0].spriteName);
		Assert.False(s.Bundle.listGameobjects[1].activeSelf);
		Assert.Equal("v3", s.Bundle.listSprites[2].spriteName);
	}

	[Fact]
	public void PromoFeedFillsAdsAndTheBannerShowsRotatesAndOpensTheGame()
	{
		string feed = "{\"idad\":\"3\",\"jdiad\":[";
		foreach (string g in new[] { "A", "B" })
		{
			// The image links are file URIs to dummy files written to the temp dir, so loading the
			// feed reads no network link.
			feed += (g == "A" ? "" : ",") + "{\"linkimage\":\"" + new Uri(Write(g + ".png", "x")).AbsoluteUri + "\",\"linkdownload\":\"https://g/" + g
				+ "\",\"namegame\":\"Game" + g + "\",\"promotext\":\"Play" + g + "\"}";
		}
		feed += "],\"admob\":{\"banner\":\"ban\",\"interads\":\"int\",\"intermediation\":\"med\",\"rewardedmediation\":\"rew\",\"mediation\":\"true\"},\"unityads\":{\"rewardvideo\":\"uv\"},\"timer\":\"60\"}";
		Scene s = Scene.Build();
		// Set before Host.Run advances time, so the feed read during that run uses this file.
		s.Promo.url_ads = new Uri(Write("feed.json", feed)).AbsoluteUri;
		Host.Run(0.1f);
		Assert.Equal("ban", GlobalVariable.ADMOB_BANNER);
		Assert.Equal("int", GlobalVariable.ADMOB_INTERSTIAL);
		Assert.Equal("med", GlobalVariable.AdmobInterstitialMediationId);
		Assert.Equal("rew", GlobalVariable.ADMOB_REWARD);
		Assert.Equal("uv", GlobalVariable.UNITYADS_REWARDVIDEO);
		Assert.True(GlobalVariable.UseMediation);
		// Every ad ID and the timer are copied from the feed into GlobalVariable; "true" for
		// mediation becomes a bool.
		Assert.Equal(60f, GlobalVariable.INTERSTIAL_TIMEDELAY);
		GameObject icon = s.Promo.iconlogoqagame;
		Func<string, bool> state = n => icon.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(n);
		Func<int, string> label = i => icon.transform.GetChild(i).GetComponent<UILabel>().text;
		string first = label(0);
		s.Promo.callshowmyad();
		Assert.True(state("iconlogogamebottomcenter"));
		// After 10.2 s the icon shows the other game and stays in the shown state; label 1 is
		// "Play" plus the game's letter, taken from the name after "Game".
		Host.Run(10.2f);
		Assert.True(state("iconlogogamebottomcenter"));
		string next = label(0);
		Assert.NotEqual(first, next);
		Assert.Equal("Play" + next.Substring(4), label(1));
		// Clicking opens the shown game's download link, logs an analytics event and moves the
		// icon to the hidden state.
		s.Promo.calldownlinkgamemyad();
		Assert.True(Logged("Application.OpenURL https://g/" + next.Substring(4)));
		Assert.True(Logged("FirebaseAnalytics.LogEvent click down game " + next));
		Assert.True(state("iconlogoqagameide"));
		s.Promo.callshowmyad();
		s.Promo.callhidemyad();
		Assert.True(state("iconlogoqagameide"));
	}

	[Fact]
	public void MissingFeedAndConfigFilesFailQuietly()
	{
		FirebaseRemoteConfig.Reset();
		string none = Path.Combine(dir, "none.json");
		// The variable is set before Scene.Build so that the scene's first fetch reads the missing
		// file.
		Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", none);
		try
		{
			Scene s = Scene.Build();
			s.Promo.url_ads = new Uri(none).AbsoluteUri;
			Host.Run(0.1f);
			Wait(() => Logged("Fetch failed for unknown reason"));
			s.Promo.callshowmyad();
			// With no feed the banner cannot show; everything else keeps its defaults and no sale
			// day is recorded.
			Assert.False(s.Promo.iconlogoqagame.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("iconlogogamebottomcenter"));
			Assert.False(s.Bundle.panel.activeSelf);
			Assert.Equal(8, s.ShopCoin.grid.transform.childCount);
			Assert.Equal("-1:-1:-1:0", GameData.bundleItems);
			Assert.Equal("-1:0", GameData.discountMap);
			Assert.NotEqual(DateTime.Today, GameData.discountDay);
		}
		finally
		{
			Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", null);
		}
	}
}
