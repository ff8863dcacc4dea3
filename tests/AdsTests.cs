using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The ads module through its own public calls: interstitial, native ad, requests queued
// before the module starts, and the key values' threshold buckets.
public class AdsTests
{
	// A fresh engine with its own prefs and the game's DFPManager (whose Start initializes DFP.Instance), one frame on.
	static DFPGameConfiguration Boot()
	{
		Player.Reset();
		Player.Out = TextWriter.Null;
		PlayerPrefs.path = Path.GetTempFileName();
		DFPManager manager = new GameObject("DFPManager").AddComponent<DFPManager>();
		Player.Step();
		return manager.Config.GetGameConfigByName(manager.GameName);
	}

	static int Count(string line)
	{
		return Player.Printed.Count(l => l == line);
	}

	[Fact]
	public void InterstitialIsRequestedWithTheLoadedKeyValuesAndShownOnceLoaded()
	{
		Boot();
		DFP.Instance.GetKeyValues();
		DFP.Instance.RequestInterstitial(DFP.Instance.keyValues);
		Assert.Equal(0, Count("[ads] interstitial shown"));
		Player.Step();
		Assert.Equal(1, Count("[ads] interstitial shown"));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void NativeAdIsAppliedToTheMeshRendererOfItsObject()
	{
		Boot();
		MeshRenderer billboard = new GameObject("Billboard").AddComponent<MeshRenderer>();
		GameObject slot = new GameObject("Native Ad");
		slot.transform.SetParent(billboard.transform);
		ApplyNativeAd apply = slot.AddComponent<ApplyNativeAd>();
		apply.AdUnitId = "/0000000/App/ActionNews/Native";
		apply.TemplateIds = new List<string> { "10000001" };
		Player.Step();
		Assert.Null(billboard.sharedMaterial.GetTexture("_MainTex"));
		Player.Step();
		Assert.NotNull(billboard.sharedMaterial.GetTexture("_MainTex"));
		Assert.Empty(Player.Errors);
	}

	// The queue is DFP's own: a module not yet initialized (DFP.Instance is process-wide, so a new one).
	[Fact]
	public void BannerAndInterstitialRequestedBeforeInitializeAreSentAfterItAndShown()
	{
		DFPGameConfiguration config = Boot();
		DFP dfp = new DFP();
		DFPKeyValues keys = new DFPKeyValues();
		keys.LoadValues(config);
		dfp.RequestBanner();
		dfp.RequestInterstitial(keys);
		Player.Step();
		Player.Step();
		Assert.False(dfp.ShowBanner());
		Assert.Empty(Player.Printed);

		dfp.Initialize(new DFPGameConfiguration(config));
		Player.Step();
		Assert.True(dfp.ShowBanner());
		dfp.HideBanner();
		Assert.Equal(new[] { "[ads] interstitial shown", "[ads] banner shown", "[ads] banner hidden" }, Player.Printed);
		Assert.Empty(Player.Errors);
	}

	// Two thresholds give three buckets: at or below the first, between, at or above the second.
	[Fact]
	public void KeyValuesFallIntoTheBucketsBelowBetweenAndAboveTheirTwoThresholds()
	{
		Player.Reset();
		PlayerPrefs.path = Path.GetTempFileName();
		DFP dfp = new DFP();
		dfp.Initialize(new DFPGameConfiguration
		{
			TimesPlayedThresholds = new List<int> { 5, 20 },
			TimeSpentThresholds = new List<int> { 30, 120 },
			MoneySpentThresholds = new List<int> { 1, 10 }
		});
		// times played, minutes spent, money spent: each key meets each bucket once
		int[][] prefs = { new[] { 3, 60, 10 }, new[] { 7, 200, 0 }, new[] { 25, 30, 5 } };
		string[] buckets = { "0 1 2", "1 2 0", "2 0 1" };
		for (int i = 0; i < prefs.Length; i++)
		{
			PlayerPrefs.SetInt("timesplayed", prefs[i][0]);
			PlayerPrefs.SetInt("timespent", prefs[i][1]);
			PlayerPrefs.SetInt("moneyspent", prefs[i][2]);
			dfp.GetKeyValues();
			DFPKeyValues k = dfp.keyValues;
			Assert.Equal(buckets[i], k.getTimesPlayed() + " " + k.getTimeSpent() + " " + k.getMoneySpent());
		}
	}
}
