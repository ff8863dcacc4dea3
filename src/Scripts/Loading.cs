using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// Loading scene
class Loading : MonoBehaviour {
	public Canvas canvas;
	Image black_overlay;
	Text loading;
	int frame_num = 0;

	void Start () {
		// update story data
		Data.Instance.UpdateStoryData ();

		// init loading scene if currently in intro
		if (Data.loading_scene == "intro") {
			// Keeps the canvas and its overlay alive through the switch to the Game scene, so the
			// overlay still covers the screen while it loads.
			DontDestroyOnLoad (canvas);

			// create black overlay
			black_overlay = Do.CreateImage (canvas.transform, 2592f, 2592f);
			black_overlay.color = Do.GetColor ("160044FF");
			black_overlay.name = "Loading Overlay";
			MotionColorTarget.AddTo (black_overlay.gameObject, Do.GetColor ("160044FF"), 0.1f, 1f);

			// create Loading Text
			loading = UITextBox.NewText (black_overlay.transform, Data.Instance.Text.misc ["loading"].ToUpper (), 700, 250, 80, "Av-O", FontStyle.Normal, TextAnchor.MiddleCenter, Color.white, ContentSizeFitter.FitMode.PreferredSize);
			loading.name = "Loading Loading Text";
			// Starts the text far off-screen below, so it slides up to -350.
			loading.transform.localPosition = new Vector3 (0, -2592f);
			MotionPosTarget.AddTo (loading.gameObject, new Vector3 (0, -350f), 0.25f, true, false, false);

			// add world-specific chars
			GameObject.Find("Sounds").GetComponent<Sounds>().AddChars(World.vo[Data.world_idx]);

			// tutorial loading overlay
			if (Data.game_type == Game.Type.Tutorial) {
				black_overlay.color = Color.white;
				// Replaces the target set above, so the overlay stays white instead of fading to
				// the default color.
				black_overlay.GetComponent<MotionColorTarget> ().SetTarget (Color.white, -1);
				loading.color = Do.GetColor ("160044FF");
			}

			// switch sprites out of UI mode
			LoadSprites.UpdateUIMode (false);

		// load main scene
		} else {
			SceneManager.LoadScene ("Main");
		}
	}

	void Update () {
		// load game scene when done loading
		if (frame_num > 20 && Data.loading_scene == "intro") {
			SceneManager.LoadScene ("Game");
		}
		frame_num++;
	}
}
