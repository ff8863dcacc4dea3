/*
 * Sets up the app on wake: turns off vSync, caps the frame rate, locks portrait orientation,
 * creates a Data component and queues the title screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

// Main initializing class
public class Init : MonoBehaviour {
	public Sounds sounds;
	public Canvas canvas;
	public Text logText, versionText;
    public CNPopupAgreementManager agreementManager;

	Data data;

	// Set target frame rate etc
	void Awake () {
		// vSync is turned off because Unity ignores targetFrameRate while vSyncCount is nonzero.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = Main.FPS;
        Screen.orientation = ScreenOrientation.Portrait;

		// Data is attached to a new empty GameObject, and the field keeps the reference.
		data = new GameObject().AddComponent<Data>();
		Data.todo = Data.Todo.ShowTitle;
	}

	void Update () {
	}

	public static string version = ".64 (160)";
}
