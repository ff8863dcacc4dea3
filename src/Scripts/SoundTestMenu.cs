/*
 * Builds a sound test panel of unlocked music tracks and character voice lines, and slides it on
 * and off screen. Setup must run first, because it adds the Canvas and the MotionPosTarget that
 * Toggle retargets. It parks the panel at y -2592, draws the frame, title and exit button, then
 * fills one scroll view with a column of music buttons on the left and a four-column grid of voice
 * buttons on the right. Music entries depend on the viewer count and voice entries on story
 * progress, and each button plays its file through the scene's Sounds object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SoundTestMenu : MonoBehaviour
{
	/// <summary>
	/// One voice-line button: character code, sound name and icon_id, which indexes that
	/// character's list in Data.face_sprites.
	/// </summary>
	public class SoundTestVOData {
		public string character;
		public string sound;
		public int icon_id;

		public SoundTestVOData(string character, string sound, int icon_id)
        {
			this.character = character;
			this.sound = sound;
			this.icon_id = icon_id;
        }
    }

	/// <summary>
	/// Row height for both lists and also the cell width of the voice grid.
	/// </summary>
	public const int ENTRY_HEIGHT = 150;

	public bool active = false;

	const int MUSIC = 0;
	const int SOUNDS = 1;

	Image bg;

	Image exit;

	Image[] tape_spinners;

	ScrollRect scroll;

	int cheat_num = 0;

	void Awake () {

    }

	public void Setup (Transform canvas, Main main) {
		// Looked up by name, so a Sounds object must exist in the scene when Setup runs.
		Sounds sounds = GameObject.Find("Sounds").GetComponent<Sounds>();
		gameObject.AddComponent<Canvas>();
		gameObject.AddComponent<GraphicRaycaster>();
		transform.SetParent(canvas, false);
		// Starts hidden: target y -2592 keeps the panel below the view until Toggle sets it to
		// zero.
		MotionPosTarget.AddTo(gameObject, new Vector3(0f, -2592f), 0.4f, true, false, false);
		bg = Do.CreateImage(transform, 1372f, 1800f);
		bg.color = Do.GetColor("B2CDFFFF");
		bg.transform.localPosition = new Vector3(0f, 250f);
		// Clips the panel's children, including the scroll view, to bg.
		bg.gameObject.AddComponent<RectMask2D>();
		
		Image top = Do.CreateImage(bg.transform, LoadSprites.Load(LoadSprites.UIALL, "button2 bg"), 1900f, 70f);
		top.color = Do.GetColor("4a83ed");
		top.transform.Rotate(Vector3.forward, 90f);
		top.transform.localPosition = new Vector3(-686f, 0f);

		Image bottom = Do.CreateImage(bg.transform, LoadSprites.Load(LoadSprites.UIALL, "button2 bg"), 1900f, 70f);
		bottom.color = Do.GetColor("4a83ed");
		bottom.transform.Rotate(Vector3.forward, -90f);
		bottom.transform.localPosition = new Vector3(686f, 0f);

		Image top2 = Do.CreateImage(bg.transform, Do.GetColor("16172b"), 1172f, 70f);
		top2.transform.localPosition = new Vector3(0f, 865f);

		Image top_mid = Do.CreateImage(bg.transform, Do.GetColor("16172b"), 1172f, 350f);
		top_mid.transform.localPosition = new Vector3(0f, 650f);
		// Two reels on the top strip, 300 units either side of centre, each given a continuous
		// rotation motion.
		tape_spinners = new Image[] {
			Do.CreateImage(top_mid.transform, LoadSprites.Load(LoadSprites.UIMODE, "tape spinner"), 150f, 150f),
			Do.CreateImage(top_mid.transform, LoadSprites.Load(LoadSprites.UIMODE, "tape spinner"), 150f, 150f) };
		tape_spinners[0].transform.localPosition = new Vector3(-300f , 0f);
		tape_spinners[1].transform.localPosition = new Vector3(300f, 0f);

		MotionRotateOverTime.AddTo(tape_spinners[0].gameObject, -2f, 1f, -1, 0f);
		MotionRotateOverTime.AddTo(tape_spinners[1].gameObject, -2f, 1f, -1, 0f);

		Image mid = Do.CreateImage(bg.transform, Do.GetColor("0B0022FF"), 1272f, 1250f);
		mid.transform.localPosition = new Vector3(0f, -225f);

		Image mid2 = Do.CreateImage(mid.transform, LoadSprites.Load(LoadSprites.UIALL, "rounded rect"), 1242f, 1220f);
		mid2.color = Do.GetColor("160044FF");
		
		Image title_shadow = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "skewed box"), 1000f, 200f);
		title_shadow.color = Do.GetColor("0063E2FF");
		title_shadow.transform.localPosition = new Vector3(0f, 1170f);

		Image title_box = Do.CreateImage(title_shadow.transform, LoadSprites.Load(LoadSprites.UIALL, "skewed box"), 985f, 170f);
		title_box.color = Do.GetColor("22B5FEFF");
		title_box.transform.localPosition = new Vector3(3f, 10f);

		// The title is drawn twice: this coloured copy stays in place as a shadow, and a white
		// copy sits 17 units higher.
		UITextBox.NewText(title_shadow.transform, Data.Instance.Text.misc["sound-test"], 1500f, 180f,
						  140,
						  "lakefont",
						  FontStyle.Normal, TextAnchor.MiddleCenter, Do.GetColor("0063E2FF")
						  );

		UITextBox.NewText(title_shadow.transform, Data.Instance.Text.misc["sound-test"], 1500f, 180f,
						  140,
						  "lakefont",
						  FontStyle.Normal, TextAnchor.MiddleCenter, Color.white
						  ).transform.localPosition = new Vector3(0f, 17f);

		exit = Do.CreateImage(transform, new Color(1f, 1f, 1f, 0f), 400f, 275f);
		Image exit_image = Do.CreateImage(exit.transform, LoadSprites.Load(LoadSprites.UIALL, "exit"), 150f, 150f);
		exit_image.transform.localPosition = new Vector3(0f, -30f);
		// Transparent 400 by 275 hit area around a smaller exit icon; a click hides the panel and
		// asks main to reset its foreground and hide its overlay.
		exit.gameObject.AddComponent<Button>().onClick.AddListener(delegate {
			Toggle(false);
			main.ResetFG();
			main.HideOverlay();
		});

		exit.transform.localPosition = new Vector3(650f, 1160f);

		// Scroll view from a prefab, sized to the inner box and limited to vertical scrolling.
		scroll = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Scroll View")).GetComponent<ScrollRect>();
		scroll.transform.SetParent(mid2.transform, false);
		scroll.GetComponent<RectTransform>().sizeDelta = new Vector2(1242f, 1200f);

		scroll.horizontal = false;
		scroll.verticalScrollbar.transform.localPosition += new Vector3(15f, 0f, 0f);
		scroll.verticalScrollbar.GetComponent<Image>().color = Color.black;

		List<Image> entries = new List<Image>();

		System.Random cubes_rand = new System.Random(0);

		for (int i = 0; i < Data.music_unlocks.Count; i++) {
			MusicUnlock unlock = Data.music_unlocks[i];
			// Only tracks whose threshold the current viewer count has reached are listed.
			if (unlock.unlock_viewers <= Data.viewers) {
				Image option = Do.CreateImage(scroll.content.transform, LoadSprites.Load(LoadSprites.UIALL, "button bg"), 500f, 130f);
				option.color = unlock.color;
				UITextBox.NewText(option.transform, Data.Instance.Text.misc[unlock.file], 500f, 140f, 50, "Av-HeavyO", FontStyle.Normal, TextAnchor.MiddleCenter, Color.white);
				option.gameObject.AddComponent<Button>();
				// Marks tracks unlocked by the latest result: with 1000 viewers and result_viewers
				// 200, thresholds from 800 to 1000 get the new icon, which the first click hides.
				if (unlock.unlock_viewers >= Data.viewers - Data.result_viewers) {
					Image new_text = NewIcon.New(option.transform, 0f, -53f, 0.8f);
					option.GetComponent<Button>().onClick.AddListener(delegate {
						new_text.gameObject.SetActive(false);
					});
				}
				// unlock is declared inside the loop, so each listener plays its own track.
				option.GetComponent<Button>().onClick.AddListener(delegate {
					sounds.music.PlayFile(unlock.file, 1f);
				});
				entries.Add(option);
			}
		}
		// Content height fits one row per track; the voice grid may enlarge it below.
		scroll.content.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, ENTRY_HEIGHT * entries.Count);
		for (int i = 0; i < entries.Count; i++) {
			// Column at x 270 with rows centred 150 apart: entry 0 sits at y -75, entry 1 at -225.
			entries[i].transform.localPosition = new Vector3(270f, (-i - 0.5f) * ENTRY_HEIGHT);
		}

		List<SoundTestVOData> sfx_entries = new List<SoundTestVOData>();

		// One entry per combo move, named by its index.
		for (int i = 0; i < StandardCombo.combo_moves.Length; i++)
		{
			sfx_entries.Add(new SoundTestVOData("DW", "Combos/Combo " + i.ToString(), 0));
		}

		sfx_entries.Add(new SoundTestVOData("DW", "Win 0", 0));
		sfx_entries.Add(new SoundTestVOData("DW", "Win 1", 1));

		sfx_entries.Add(new SoundTestVOData("DW", "Win 2", 0));
		sfx_entries.Add(new SoundTestVOData("DW", "Win 3", 1));

		sfx_entries.Add(new SoundTestVOData("DW", "Win 4", 0));
		sfx_entries.Add(new SoundTestVOData("DW", "Win 5", 1));

		// Each story_progress threshold adds its lines on top of the earlier ones, so progress 3
		// lists the base lines plus those for thresholds 1, 2 and 3.
		if (Data.story_progress >= 1)
		{
			sfx_entries.Add(new SoundTestVOData("KO", "Win 3", 5));
			sfx_entries.Add(new SoundTestVOData("KO", "Win 4", 0));
			sfx_entries.Add(new SoundTestVOData("KO", "Win 0", 2));

			sfx_entries.Add(new SoundTestVOData("ENID", "Win 0", 0));
			sfx_entries.Add(new SoundTestVOData("ENID", "Win 1", 1));
			sfx_entries.Add(new SoundTestVOData("ENID", "Win 4", 2));

			sfx_entries.Add(new SoundTestVOData("RAD", "Fail 1", 5));
			sfx_entries.Add(new SoundTestVOData("RAD", "Win 0", 0));
			sfx_entries.Add(new SoundTestVOData("RAD", "Win 1", 2));
			
			sfx_entries.Add(new SoundTestVOData("DAR", "Win 0", 0));
			sfx_entries.Add(new SoundTestVOData("DAR", "Win 1", 2));

			sfx_entries.Add(new SoundTestVOData("GAR", "All 0", 0));
			sfx_entries.Add(new SoundTestVOData("GAR", "All 1", 2));
		}

		if (Data.story_progress >= 2)
		{
			sfx_entries.Add(new SoundTestVOData("LION", "All 2", 0));
			sfx_entries.Add(new SoundTestVOData("LION", "All 3", 0));
			sfx_entries.Add(new SoundTestVOData("LION", "All 1", 1));

			sfx_entries.Add(new SoundTestVOData("CAL", "Win 0", 0));

			sfx_entries.Add(new SoundTestVOData("CB", "Lose 1", 1));
			sfx_entries.Add(new SoundTestVOData("CB", "Lose 5", 0));

			sfx_entries.Add(new SoundTestVOData("SHA", "All 0", 0));
			sfx_entries.Add(new SoundTestVOData("SHA", "All 2", 1));
			sfx_entries.Add(new SoundTestVOData("SHA", "Win 1", 0));
			sfx_entries.Add(new SoundTestVOData("SHA", "Win 3", 2));
		}

		if (Data.story_progress >= 3)
		{
			sfx_entries.Add(new SoundTestVOData("DB", "All 1", 0));

			sfx_entries.Add(new SoundTestVOData("FISH", "All 0", 1));
			sfx_entries.Add(new SoundTestVOData("FISH", "All 1", 2));

			sfx_entries.Add(new SoundTestVOData("DEN", "All 1", 0));
			sfx_entries.Add(new SoundTestVOData("DEN", "Fail 0", 1));
			sfx_entries.Add(new SoundTestVOData("DEN", "Win 0", 4));

			sfx_entries.Add(new SoundTestVOData("BOSS", "All 0", 0));
			sfx_entries.Add(new SoundTestVOData("BOSS", "All 0", 2));
		}

		if (Data.story_progress >= 4)
		{
			sfx_entries.Add(new SoundTestVOData("JETH", "All 1", 1));
			sfx_entries.Add(new SoundTestVOData("JETH", "All 0", 0));
			sfx_entries.Add(new SoundTestVOData("JETH", "All 3", 1));

			sfx_entries.Add(new SoundTestVOData("GUARD", "All 0", 0));
			sfx_entries.Add(new SoundTestVOData("PR", "All 0", 0));

			sfx_entries.Add(new SoundTestVOData("BOX", "All 0", 0));
			sfx_entries.Add(new SoundTestVOData("BOX", "Fail 0", 1));
			sfx_entries.Add(new SoundTestVOData("BOX", "Win 1", 3));
		}

		if (Data.story_progress >= 5)
		{
			sfx_entries.Add(new SoundTestVOData("BOX", "No", 1));
			sfx_entries.Add(new SoundTestVOData("WEA", "All 0", 0));
			sfx_entries.Add(new SoundTestVOData("WEA", "All 1", 0));

			sfx_entries.Add(new SoundTestVOData("RDW", "Win 0", 0));
			sfx_entries.Add(new SoundTestVOData("RDW", "Win 1", 1));

			sfx_entries.Add(new SoundTestVOData("RDW", "Win 2", 0));
			sfx_entries.Add(new SoundTestVOData("RDW", "Win 3", 1));

			sfx_entries.Add(new SoundTestVOData("RDW", "Win 4", 0));
			sfx_entries.Add(new SoundTestVOData("RDW", "Win 5", 1));

			sfx_entries.Add(new SoundTestVOData("DW", "Out", 0));
		}

		List<Image> sounds_entries = new List<Image>();

		System.Random cubes_rand2 = new System.Random(0);

		for (int i = 0; i < sfx_entries.Count; i++)
		{
			SoundTestVOData sound = sfx_entries[i];
			Image option = Do.CreateImage(scroll.content.transform, LoadSprites.Load(LoadSprites.UIALL, "circle"), 150f, 150f);
			// Character colour with red lowered by up to 0.2, green raised by up to 0.1 and blue
			// raised by up to 0.2, drawn from cubes_rand; its fixed seed of 0 gives the same
			// shades each time Setup runs.
			option.color = Data.GetColor(sound.character, true) + new Color((float)cubes_rand.NextDouble() * -0.2f, (float)cubes_rand.NextDouble() * 0.1f, (float)cubes_rand.NextDouble() * 0.2f);
			Image face = Do.CreateImage(option.transform, Data.face_sprites[sound.character][sound.icon_id], 140f, 140f);
			option.gameObject.AddComponent<Button>();
			option.GetComponent<Button>().onClick.AddListener(delegate {
				// For example, character DW with sound Win 0 plays Voice/DW/DW Win 0.
				sounds.PlayFile("Voice/" + sound.character + "/" + sound.character + " " + sound.sound, 1f);
			});
			sounds_entries.Add(option);
		}
		// Rounds up to whole rows of four: 9 voice lines need 3 rows, or 450 units, which replaces
		// the music height only when larger.
		if (((sounds_entries.Count + 3) / 4 * ENTRY_HEIGHT) > scroll.content.GetComponent<RectTransform>().sizeDelta.y)
        {
			scroll.content.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, ENTRY_HEIGHT * ((sounds_entries.Count + 3) / 4));
		}
		for (int i = 0; i < sounds_entries.Count; i++)
		{
			// Four cells 150 wide starting at x 600: entry 5 lands in column 1, row 1, at x 825
			// and y -225.
			sounds_entries[i].transform.localPosition = new Vector3((((i%4) + 0.5f) * ENTRY_HEIGHT) + (600f), (-(i/4) - 0.5f) * ENTRY_HEIGHT);
		}
		if ((((sounds_entries.Count + 3) / 4) * ENTRY_HEIGHT) > scroll.content.GetComponent<RectTransform>().sizeDelta.y) {
			scroll.content.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, (((sounds_entries.Count + 3) / 4) * ENTRY_HEIGHT));
		}
	}

	/// <summary>
	/// null flips active, while true or false sets it; the panel then eases to y 0 when active and
	/// back to -2592 when not.
	/// </summary>
	public void Toggle(bool? set = null) {
		if (set != null) {
			active = (bool)set;
		} else {
			active = !active;
		}
		if (active) {
			GetComponent<MotionPosTarget>().target = Vector3.zero;
		} else {
			GetComponent<MotionPosTarget>().target = new Vector3(0f, -2592f);
		}
	}
}
