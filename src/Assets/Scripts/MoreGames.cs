/*
 * Displays a full-screen UniWebView page over a dark backdrop with an exit button. Setup must be
 * called first, because it creates the backdrop, the web view and the button. Load brings the
 * panel to the front, shows the backdrop and opens the page. Hide runs from the exit button or
 * from any key code the web view reports, and turns off both the backdrop and the web view. Update
 * also hides the web view once if the backdrop becomes inactive by some other route, such as a
 * parent being disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreGames : MonoBehaviour {
    
	public Image webViewBG;
	private Image exit;

	private UniWebView webView;

	private bool _wasActive;

	public MoreGames () {

	}

	public MoreGames Setup(Transform canvas) {
		name = "MoreGames";
        transform.SetParent(canvas.transform, false);

		webViewBG = Do.CreateImage (this.transform, Do.GetColor("070A35FF"), 1472, 2592);
		// The backdrop gets its own Canvas and GraphicRaycaster, so the exit button still receives
		// clicks after the backdrop is parented and layered this way.
		webViewBG.gameObject.AddComponent<Canvas>();
		webViewBG.gameObject.AddComponent<GraphicRaycaster>();

        webViewBG.transform.localScale = new Vector3(Do.ScaleProportion(1f), 1f, 1f);
		webViewBG.gameObject.SetActive (false);

		webView = new GameObject ().AddComponent<UniWebView> ();
		webView.toolBarShow = false;
		webView.zoomEnable = false;
        // A top inset of 200 screen pixels is rescaled into the web view's units by the ratio of
        // the two reported heights. For example, 1280 against 2560 gives 100, which leaves room
        // for the exit button above the page.
        webView.insets =  new UniWebViewEdgeInsets((int)((float)UniWebViewHelper.screenHeight / Screen.height * 200f), 0, 0, 0);
        webView.backButtonEnable = false;
		webView.OnReceivedKeyCode += GetWebViewKey;
		
		exit = Do.CreateImage (webViewBG.transform, new Color (1f, 1f, 1f, 0), 400, 275);

        var exit_img = Do.CreateImage(exit.transform, LoadSprites.Load(LoadSprites.UIALL, "exit"), 150, 150);
        exit_img.transform.localPosition = new Vector3(0, -30);

        exit.gameObject.AddComponent<Button> ().onClick.AddListener (Hide);
        exit.transform.localPosition = new Vector3(536, 1196);

        // The exit button's scale is the inverse of the backdrop's proportional x scale, so the
        // button keeps its shape.
        exit.transform.localScale = Do.ScaleOppositeProportion(Vector3.one);

        return this;
	}

	public void Load() {
		// Becoming the last sibling draws the panel above the other children of the canvas.
		transform.SetAsLastSibling ();

		webViewBG.gameObject.SetActive (true);
		webView.url = "https://www.moregames.example/mobile/";
		webView.Load();
		webView.Show (false, UniWebViewTransitionEdge.None, 0.4f, null);
	}

	public void GetWebViewKey (UniWebView u, int key) {
		Hide ();
	}

	public void Hide() {
		webViewBG.gameObject.SetActive (false);
		webView.Hide (false, UniWebViewTransitionEdge.None, 0.4f, null);
	}
	
    // Update is called once per frame
	void Update () {
		// _wasActive remembers the previous frame's state, so the web view is hidden only on the
		// frame the backdrop turns inactive.
		if (webViewBG.gameObject.activeInHierarchy == true) {
			_wasActive = true;
		} else if (_wasActive == true) {
			webView.Hide (false, UniWebViewTransitionEdge.None, 0.4f, null);
			_wasActive = false;
		}
	}
}
