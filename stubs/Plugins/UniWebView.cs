// Stands in for UniWebView 2 (the in-app web view plugin, pre-3.0 API), used by PPTOU and MoreGames.
// No page is fetched over the network (there is none here): a web URL fails to load, reported on a later
// frame; a local file URL (UniWebViewHelper.streamingAssetURLForPath) loads if the file exists under
// Player.StreamingAssetsPath. Nothing is drawn: Show and Hide print one line when the view appears or goes.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

#pragma warning disable 67 // no key reaches a web view that is never drawn

public enum UniWebViewTransitionEdge
{
	None = 0,
	Top,
	Left,
	Bottom,
	Right
}

public class UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

public static class UniWebViewHelper
{
	public static int screenHeight
	{
		get { return Screen.height; }
	}

	public static string streamingAssetURLForPath(string path)
	{
		return "file://" + Path.Combine(Player.StreamingAssetsPath, path);
	}
}

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedKeyCodeDelegate(UniWebView webView, int keyCode);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedKeyCodeDelegate OnReceivedKeyCode;

	public string url;
	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
	public bool backButtonEnable = true;
	public bool toolBarShow = false;
	public bool zoomEnable = false;

	bool shown;

	public void Load()
	{
		StartCoroutine(LoadLater(url));
	}

	IEnumerator LoadLater(string loadingUrl)
	{
		yield return null;
		bool success = false;
		string error = "No network connection: " + loadingUrl;
		if (loadingUrl != null && loadingUrl.StartsWith("file://"))
		{
			string file = loadingUrl.Substring("file://".Length);
			int anchor = file.IndexOf('#');
			if (anchor >= 0) file = file.Substring(0, anchor);
			success = File.Exists(file);
			error = success ? null : "File not found: " + file;
		}
		if (OnLoadComplete != null) OnLoadComplete(this, success, error);
	}

	public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		if (!shown)
		{
			shown = true;
			Player.Print("[web] shown " + url);
		}
		if (finishAction != null) finishAction();
	}

	public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		if (shown)
		{
			shown = false;
			Player.Print("[web] hidden");
		}
		if (finishAction != null) finishAction();
	}
}
