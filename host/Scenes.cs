// The host's scene builders: for each scene the game loads, only the root objects its scripts find by
// name or read from inspector fields. Objects are wired while inactive, then activated, so that Awake
// sees its inspector fields as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
	public const string Boot = "Init";

	public static void Register()
	{
		Player.RegisterScene(Boot, BuildBoot);
		Player.RegisterScene("Banner", BuildBanner);
		Player.RegisterScene("Main", BuildMain);
		Player.RegisterScene("Loading", BuildLoading);
		Player.RegisterScene("TV", BuildTV);
		Player.RegisterScene("Game", BuildGame);
		Player.RegisterScene("Credits", BuildCredits);
	}

	// The boot scene: the persistent Sounds, the ads module, Init, the studio logo and the publisher's movie.
	static void BuildBoot()
	{
		List<GameObject> roots = new List<GameObject>();
		GameObject sounds = Root("Sounds", roots);
		sounds.AddComponent<AudioSource>();
		Sounds s = sounds.AddComponent<Sounds>();
		s.music_mixer = new AudioMixerGroup { name = "Music" };
		s.default_snap = new AudioMixerSnapshot { name = "Default" };
		s.low_snap = new AudioMixerSnapshot { name = "Low" };
		Root("DFPManager", roots).AddComponent<DFPManager>();
		GameObject canvas = Canvas("Canvas", roots);
		Init init = Root("Init", roots).AddComponent<Init>();
		init.sounds = s;
		init.canvas = canvas.GetComponent<Canvas>();
		init.agreementManager = Root("CNPopupAgreementManager", roots).AddComponent<CNPopupAgreementManager>();
		Child("RenneNixLogo", canvas).AddComponent<RenneNixLogo>();
		Text ad_text = Child("Ad Text", canvas).AddComponent<Text>();
		ad_text.text = "Advertisement";
		ad_text.enabled = false;
		PlayCNMovie movie = Root("PlayCNMovie", roots).AddComponent<PlayCNMovie>();
		movie.canvas = canvas.GetComponent<Canvas>();
		movie.AdText = ad_text;
		movie.NextScene = "Banner";
		Activate(roots);
	}

	// The banner scene: the loaded banner is shown, then Main.
	static void BuildBanner()
	{
		List<GameObject> roots = new List<GameObject>();
		GameObject canvas = Canvas("Canvas", roots);
		Image background = Child("Background", canvas).AddComponent<Image>();
		background.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
		BannerOnLoad banner = Root("BannerOnLoad", roots).AddComponent<BannerOnLoad>();
		banner.backgroundImage = background;
		banner.NextScene = "Main";
		Activate(roots);
	}

	static void BuildMain()
	{
		List<GameObject> roots = new List<GameObject>();
		GameObject camera = Camera(roots);
		GameObject canvas = Canvas("Canvas", roots);
		GameObject deep_link_ui = new GameObject("Deep Link UI");
		deep_link_ui.AddComponent<RectTransform>();
		deep_link_ui.SetActive(false);
		Main main = Behaviour<Main>("Main", canvas, camera, roots);
		main.deep_link_ui = deep_link_ui;
		Activate(roots);
	}

	static void BuildLoading()
	{
		List<GameObject> roots = new List<GameObject>();
		GameObject canvas = Canvas("Loading Canvas", roots);
		GameObject logo = Child("Loading Title Logo", canvas);
		logo.AddComponent<Image>().rectTransform.sizeDelta = new Vector2(1000, 500);
		logo.transform.localPosition = new Vector3(0, 400);
		MotionPosTarget.AddTo(logo, new Vector3(0, 400), 0.2f);
		Root("Loading", roots).AddComponent<Loading>().canvas = canvas.GetComponent<Canvas>();
		Activate(roots);
	}

	static void BuildTV()
	{
		List<GameObject> roots = new List<GameObject>();
		Root("FreeWheelController", roots).AddComponent<FreeWheelController>();
		GameObject camera = Camera(roots);
		GameObject tv_canvas = Canvas("TV Canvas", roots);
		Behaviour<TVBehaviour>("TV", tv_canvas, camera, roots, Canvas("Canvas", roots));
		Activate(roots);
	}

	static void BuildGame()
	{
		List<GameObject> roots = new List<GameObject>();
		Root("FreeWheelController", roots).AddComponent<FreeWheelController>();
		Root("BatteryData", roots).AddComponent<BatteryData>();
		GameObject camera = Camera(roots);
		GameObject canvas = Canvas("Canvas", roots);
		// kept like the Loading scene's: in Story it carries the outro's TV image into the TV scene
		if (GameObject.Find("Loading Canvas") == null) UnityEngine.Object.DontDestroyOnLoad(Canvas("Loading Canvas", roots));
		Behaviour<Game>("Game", canvas, camera, roots);
		Activate(roots);
	}

	static void BuildCredits()
	{
		List<GameObject> roots = new List<GameObject>();
		GameObject canvas = Canvas("Canvas", roots);
		Root("Credits", roots).AddComponent<CreditsScene>().ui_canvas = canvas.GetComponent<Canvas>();
		Activate(roots);
	}

	// The scene's root behaviour with its TouchInput naming it, as the scenes wire them.
	static T Behaviour<T>(string name, GameObject ui_canvas, GameObject camera, List<GameObject> roots, GameObject parent = null) where T : SceneBehaviour
	{
		GameObject go = parent == null ? Root(name, roots) : Child(name, parent);
		T behaviour = go.AddComponent<T>();
		behaviour.ui_canvas = ui_canvas;
		behaviour.camera = camera;
		go.AddComponent<TouchInput>().base_behaviour = typeof(T).Name;
		return behaviour;
	}

	static GameObject Camera(List<GameObject> roots)
	{
		GameObject camera = Root("Main Camera", roots);
		camera.AddComponent<CameraMotion>();
		return camera;
	}

	static GameObject Canvas(string name, List<GameObject> roots)
	{
		GameObject canvas = Root(name, roots);
		canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<GraphicRaycaster>();
		return canvas;
	}

	// A root object, inactive until the scene is wired; the first one made holds the scene's EventSystem.
	static GameObject Root(string name, List<GameObject> roots)
	{
		if (roots.Count == 0)
		{
			GameObject events = new GameObject("EventSystem");
			events.SetActive(false);
			events.AddComponent<EventSystem>();
			roots.Add(events);
		}
		GameObject go = new GameObject(name);
		go.SetActive(false);
		roots.Add(go);
		return go;
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static void Activate(List<GameObject> roots)
	{
		foreach (GameObject go in roots) go.SetActive(true);
	}
}
