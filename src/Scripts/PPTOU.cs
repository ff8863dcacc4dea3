/*
 * Shows the terms of use or the privacy policy in a UniWebView, over a full-screen backdrop with a
 * close button. Each load records a bundled local copy and retries with it once if the remote page
 * fails. Update watches the backdrop and hides the web view whenever the backdrop stops being
 * active, however that came about.
 */
using UnityEngine;
using UnityEngine.UI;

public class PPTOU : MonoBehaviour {

	public Image webViewBG;
	Image exit;
	UniWebView webView;

	string backupLoad = string.Empty;

	public PPTOU Setup(Transform canvas) {
		name = "PPTOU";
		transform.SetParent(canvas, false);
		webViewBG = Do.CreateImage(transform, Do.GetColor("070A35FF"), 1472f, 2592f);
		webViewBG.gameObject.AddComponent<Canvas>();
		webViewBG.gameObject.AddComponent<GraphicRaycaster>();
		webViewBG.transform.localScale = new Vector3(Do.ScaleProportion(1), 1, 1);
		webViewBG.gameObject.SetActive(false);
		webView = new GameObject().AddComponent<UniWebView>();
		webView.backButtonEnable = false;
		webView.toolBarShow = false;
		webView.zoomEnable = false;
		// Reserves a top strip of 200 units, scaled by the ratio of the web view's screen height
		// to Screen.height.
		webView.insets = new UniWebViewEdgeInsets((int)((float)UniWebViewHelper.screenHeight / Screen.height * 200), 0, 0, 0);
		webView.OnLoadComplete += OnLoad;
		webView.OnReceivedKeyCode += GetWebViewKey;

		exit = Do.CreateImage(webViewBG.transform, new Color(1f, 1f, 1f, 0f), 400f, 275f);
		var x = Do.CreateImage(exit.transform, LoadSprites.Load(LoadSprites.UIALL, "exit"), 150f, 150f);
		x.transform.localPosition = new Vector3(0f, -30f);
		exit.gameObject.AddComponent<Button>().onClick.AddListener(Hide);
		exit.transform.localPosition = new Vector3(536f, 1196f);
		exit.transform.localScale = Do.ScaleOppositeProportion(Vector3.one);
		return this;
	}

	public void LoadTOU() {
		transform.SetAsLastSibling();
		webViewBG.gameObject.SetActive(true);
		backupLoad = "PPTOU.html#textBox_tou_a";
		webView.url = "http://www.legal-pages.example/legal/priv_tou.html#textBox_tou_a";
		webView.Load();
		webView.Show();
	}

	//Both Privacy Policy and Terms of Service have the same link, just different containers.
	public void LoadPP() {
		transform.SetAsLastSibling();
		webViewBG.gameObject.SetActive(true);
		backupLoad = "PPTOU.html";
		webView.url = "http://www.legal-pages.example/legal/priv_tou.html";
		webView.Load();
		webView.Show();
	}

	public void OnLoad(UniWebView webView, bool success, string errorMessage) {
		if (success) {
		} else {
			// The fallback runs only once because backupLoad is cleared here. A second failure
			// goes to the else branch, which hides only the backdrop, and Update then hides the
			// web view.
			if (!string.IsNullOrEmpty(backupLoad)) {
				webView.url = UniWebViewHelper.streamingAssetURLForPath(backupLoad);
				backupLoad = string.Empty;
				webView.Load();
			} else {
				webViewBG.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Any key code reported by the web view closes it.
	/// </summary>
	public void GetWebViewKey(UniWebView u, int key) {
		Hide();
	}

	public void Hide() {
		webViewBG.gameObject.SetActive(false);
		webView.Hide();
	}

	bool _wasActive = false;
	void Update()
	{
		// Checks activeInHierarchy, so the web view is also hidden when a parent object is
		// deactivated, not only through Hide.
		if (webViewBG.gameObject.activeInHierarchy)
		{
			_wasActive = true;
		}
		else if (_wasActive)
		{
			webView.Hide();
			_wasActive = false;
		}
	}
}
