// Stands in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api, 3.x-era API), used by DFP.
// The ad service is not rebuilt and nothing goes over the network: every request loads a blank ad and raises
// its loaded event on a later frame; a banner or interstitial prints one line when it is shown or hidden.
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 67 // the failure events are subscribed to but a blank ad never fails

namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
		Bottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		Center
	}

	public class AdSize
	{
		public AdSize(int width, int height)
		{
		}
	}

	public class AdRequest
	{
		public class Builder
		{
			public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
			{
				return this;
			}

			public Builder AddExtra(string key, string value)
			{
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class CustomNativeEventArgs : EventArgs
	{
		public CustomNativeTemplateAd nativeAd { get; set; }
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		bool shown;
		bool destroyed;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
		}

		public void LoadAd(AdRequest request)
		{
			PluginFrames.Later(() =>
			{
				if (!destroyed && OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
			});
		}

		public void Show()
		{
			if (destroyed || shown) return;
			shown = true;
			Player.Print("[ads] banner shown");
		}

		public void Hide()
		{
			if (!shown) return;
			shown = false;
			Player.Print("[ads] banner hidden");
		}

		public void Destroy()
		{
			Hide();
			destroyed = true;
		}
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;

		bool loaded;
		bool destroyed;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			PluginFrames.Later(() =>
			{
				if (destroyed) return;
				loaded = true;
				if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		// An interstitial is shown once.
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			Player.Print("[ads] interstitial shown");
		}

		public void Destroy()
		{
			loaded = false;
			destroyed = true;
		}
	}

	public class CustomNativeTemplateAd
	{
		readonly string templateId;
		readonly Texture2D image = new Texture2D(1, 1);

		internal CustomNativeTemplateAd(string templateId)
		{
			this.templateId = templateId;
			image.name = "blank native ad";
		}

		// The blank ad's image for any image asset name.
		public Texture2D GetTexture2D(string key)
		{
			return image;
		}

		public string GetText(string key)
		{
			return string.Empty;
		}

		public string GetCustomTemplateId()
		{
			return templateId;
		}
	}

	public class AdLoader
	{
		public event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		readonly List<string> templateIds;

		AdLoader(List<string> templateIds)
		{
			this.templateIds = templateIds;
		}

		// The blank ad is of the first template asked for.
		public void LoadAd(AdRequest request)
		{
			PluginFrames.Later(() =>
			{
				if (OnCustomNativeTemplateAdLoaded != null)
					OnCustomNativeTemplateAdLoaded(this, new CustomNativeEventArgs { nativeAd = new CustomNativeTemplateAd(templateIds[0]) });
			});
		}

		public class Builder
		{
			readonly List<string> templateIds = new List<string>();

			public Builder(string adUnitId)
			{
			}

			public Builder ForCustomNativeAd(string templateId)
			{
				templateIds.Add(templateId);
				return this;
			}

			public AdLoader Build()
			{
				return new AdLoader(templateIds);
			}
		}
	}
}
