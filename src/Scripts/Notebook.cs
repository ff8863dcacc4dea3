/*
 * Builds and drives a paged notebook overlay with three sections (heroes, combos, notes), showing
 * as many entries as the current Data.story_progress unlocks. Setup must run once before any other
 * use: it creates one section image per section, fills pages through AddHero, AddCombo and
 * AddNote, then builds one clickable tab per page, sized from how many pages that section holds.
 * ChangeSection is the one place that swaps the visible section, page and highlighted tab, tracked
 * in current_section and current_page. ChangePage only arms a frame counter; Update then steps
 * TurnPage each frame, which animates the corner page-turn image and calls ChangeSection on its
 * third step, crossing into the neighbouring section at a section's ends.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class Notebook : MonoBehaviour {
	/// <summary>
	/// Size of every section and page image; tabs are placed from x = -686, half of WIDTH, so the
	/// tab row starts at the page's left edge.
	/// </summary>
	public const float WIDTH = 1372;
	public const float HEIGHT = 1650;

	/// <summary>
	/// Hero codes by slot; each keys text, colour and face-sprite lookups, so showing N heroes
	/// means showing the first N codes.
	/// </summary>
	private static string[] characters = new string[] {"DW","WEA","CBOT","KO","ENID","RAD","GAR","DAR","SHA","LION","SN","CAL","CB","DB","FISH","DEN","BOSS","JETH","GUARD","PR","BOX","RDW"}; // Must be best heroes in order
	/// <summary>
	/// These three arrays are indexed by Data.story_progress (0 to 6) and give how many heroes,
	/// combos and notes to add; e.g. progress 2 adds 13 heroes, 8 combos and 4 notes. Every entry
	/// is at least 1, so each section always gets a page, which Setup relies on when it shows
	/// tab_list[0].
	/// </summary>
	private static int[] character_set_idxs = new int[] {3,8,13,17,21,22,22};
	private static int[] combo_idxs = new int[] {4,5,8,9,9,9,9};

	private static int[] note_idxs = new int[] {1,2,4,4,5,5,5};
	/// <summary>
	/// Width of each section's whole tab strip, indexed by section; the three sum to 1270.
	/// </summary>
	private static float[] L_SIZE = new float[] {600,300,370};
	private const float TEXT_SCALE = 0.85f;

	public static Color handwriting_color = Do.GetColor("000354FF");
	public static Color[] section_colors = new Color[] {Do.GetColor("FFE61FFF"),Do.GetColor("00E171FF"),Do.GetColor("A8F4FFFF"),Do.GetColor("F552FFFF")};
	/// <summary>
	/// The first tab takes what is left of the strip after one L_PAGE-wide tab per extra page; e.g.
	/// 22 heroes fill 4 pages, so page 0 gets 600 - 120*3 = 240 and the rest 120 each, keeping the
	/// strip at 600.
	/// </summary>
	private float LabelSize(int section, int page_num) {
		if (page_num==0) {
			return L_SIZE[section] - L_PAGE*(pages[section].Count-1);
		} else {
			return L_PAGE;
		}
	}
	/// <summary>
	/// Tabs after page 0 step L_PAGE apart as page_num grows, matching their LabelSize width so
	/// neighbouring page tabs touch.
	/// </summary>
	private float LabelX(int section, int page_num) {
		if (page_num==0) {
			return Do.Reduce<float>((a,b) => a+b,L_SIZE,0f,0,section);
		} else {
			return Do.Reduce<float>((a,b) => a+b,L_SIZE,0f,0,section+1) - (L_PAGE*pages[section].Count-1) + page_num * L_PAGE;
		}
	}


	private string LabelName(int section, int page_num) {
		if (page_num==0) {
			// Page 0 carries the localized section title from key "section-<n>"; later tabs show
			// the 1-based page number, so the second page reads "2".
			return Data.Instance.Text.misc["section-"+section];
		} else {
			return (page_num+1).ToString();
		}
	}

	public bool active = false;
    private Image exit;
	private Image page_turn;

	public const int HEROES = 0, COMBOS = 1, NOTES = 2;
	private List<Image> sections;
	private int current_section = 0;
	private List<List<Image>> section_labels;
	private List<List<Image>> section_label_hilights;
	/// <summary>
	/// Page images per section, in order; the per-section count drives tab count, tab widths and
	/// page-turn bounds, so pages must be complete before tabs are built.
	/// </summary>
	private List<List<Image>> pages = new List<List<Image>>() { new List<Image>(), new List<Image>(), new List<Image>() };


	private const int CHAR_DESC_SIZE = 250;
	private List<Text> character_descs;
	private int current_page = 0;

	private const int NOTE_SIZE = 450;
	private List<Text> notes;

    /// <summary>
    /// The Canvas and GraphicRaycaster let the tab and exit Button components receive clicks.
    /// </summary>
    void Awake() {
    	name = "Notebook"; // Used for Motion singleton
		gameObject.AddComponent<Canvas>();
		gameObject.AddComponent<GraphicRaycaster>();
    }	

    private int page_turn_anim_idx = 0;
    /// <summary>
    /// Scaled descriptions taller than CHAR_DESC_SIZE are squashed vertically; e.g. height 400
    /// gives 400*0.85 = 340 &gt; 250, so y scale becomes 212.5/400 = 0.53125 and the text shows
    /// 212.5 high. Running each frame uses the height the text has after its preferred-size layout.
    /// </summary>
    void Update() {
        foreach (Text txt in character_descs) {
        	if (txt.GetComponent<RectTransform>().sizeDelta.y*TEXT_SCALE > CHAR_DESC_SIZE) {
        		txt.transform.localScale = new Vector3(TEXT_SCALE,(CHAR_DESC_SIZE*TEXT_SCALE)/txt.GetComponent<RectTransform>().sizeDelta.y);
        	}
        }

        // Does nothing unless ChangePage has set page_turn_anim_idx.
        TurnPage();
    }

    /// <summary>
    /// Null flips the state. The hidden target y of -2592 matches the start position given in
    /// Setup, so the notebook begins off-screen.
    /// </summary>
    public void Toggle(bool? set=null) {
    	if (set!=null) {
    		active = (bool) set;
    	} else {
			active = !active;
    	}
    	if (active) {
			GetComponent<MotionPosTarget>().target = Vector3.zero;
		} else {
			GetComponent<MotionPosTarget>().target = new Vector3(0,-2592);
    	}
    }

    public void Setup(Transform canvas, Main main) {
		transform.SetParent(canvas,false);
		MotionPosTarget.AddTo(gameObject,new Vector3(0,-2592),0.4f);

		// Sections must exist before AddHero, AddCombo and AddNote, which parent their pages under
		// them; only section 0 starts visible.
		sections = new List<Image>();
		section_labels = new List<List<Image>>();
		section_label_hilights = new List<List<Image>>();

		for (int sect=0; sect<=2; sect++) {
			section_labels.Add(new List<Image>());
			section_label_hilights.Add(new List<Image>());

			sections.Add(Do.CreateImage(transform,LoadSprites.Load(LoadSprites.UIMODE,"notebook"),WIDTH,HEIGHT));
			sections[sect].transform.localPosition = new Vector3(0,250);
			sections[sect].type = Image.Type.Sliced;

			if (sect>0) {
				sections[sect].gameObject.SetActive(false);
			}
		}

		page_turn = Do.CreateImage(transform,LoadSprites.Load(LoadSprites.UIALL,"page turn"),100,100);
		page_turn.GetComponent<RectTransform>().pivot = new Vector2(1,0);
		page_turn.transform.localPosition = new Vector3(685,-572);
		MotionScaleCycle.AddTo(page_turn.gameObject,.02f,.07f);

		character_descs = new List<Text>();
		for (int i=0; i<character_set_idxs[Data.story_progress]; i++) {
			AddHero(i);
		}

		for (int i=0; i<combo_idxs[Data.story_progress]; i++) {
			AddCombo(i);
		}

		notes = new List<Text>();
		for (int i=0; i<note_idxs[Data.story_progress]; i++) {
			AddNote(i);
		}


        // Tabs are built after all pages so LabelSize and LabelX see final page counts.
        for (int sect=0; sect<=2; sect++) {
			for (int idx=0; idx<pages[sect].Count; idx++) {
	        	Image tab = Do.CreateImage(transform,LabelSize(sect,idx),150);
	        	// Each later page darkens the green and blue channels, by 0.2 and 0.1 per page, so
	        	// page tabs of one section are told apart.
	        	tab.color = section_colors[sect] + new Color(0,idx*-0.2f,idx*-0.1f);
		        tab.GetComponent<RectTransform>().pivot = new Vector2(0,0);
		        tab.transform.localPosition = new Vector3(-686+LabelX(sect,idx),-725);
		        Image tab_back = Do.CreateImage(tab.transform,LoadSprites.Load(LoadSprites.UIALL,"notebook tab shadow"),LabelSize(sect,idx),150);
		        tab_back.color = section_colors[sect] + new Color(0,idx*-0.2f,idx*-0.1f) + new Color(0,-.1f,-.2f);
		        tab_back.transform.localPosition = new Vector3(LabelSize(sect,idx)/2,75);
		        UITextBox.NewText(tab.transform,LabelName(sect,idx),300,100,60,"Lakefont",FontStyle.Normal,TextAnchor.MiddleCenter,handwriting_color,ContentSizeFitter.FitMode.PreferredSize);
		        
		        // Copies are needed because the lambda would otherwise capture the shared loop
		        // variables and every tab would see their final values.
		        int btn_section = sect;
		        int btn_page = idx;
		        tab.gameObject.AddComponent<Button>().onClick.AddListener(delegate {
		        	ChangeSection(btn_section,btn_page,true);
		        });

		        section_labels[sect].Add(tab);
		        section_label_hilights[sect].Add(tab_back);
			}
		}
		SetTabActive(0,0,true);

		// Moving tabs to last sibling draws them above the section and page images created earlier
		// under the same parent.
		foreach (List<Image> tab_list in section_labels) {
			foreach (Image tab in tab_list) {
				tab.transform.SetAsLastSibling();
			}
		}

		// Hides every page but the first of each section, so switching sections later shows page 0
		// unless ChangeSection picks another.
		foreach (List<Image> tab_list in pages) {
			foreach (Image tab in tab_list) {
				tab.gameObject.SetActive(false);
			}

			tab_list[0].gameObject.SetActive(true);
		}



		Image notes_label = Do.CreateImage(transform,LoadSprites.Load(LoadSprites.UIALL,"skewed box"),1000,200);
		notes_label.color = Do.GetColor("0063E2FF");
		notes_label.transform.localPosition = new Vector3(0,1170);
		Image notes_label_back = Do.CreateImage(notes_label.transform,LoadSprites.Load(LoadSprites.UIALL,"skewed box"),985,170);
		notes_label_back.color = Do.GetColor("22B5FEFF");
		notes_label_back.transform.localPosition = new Vector3(3,10);
		Text notes_text = UITextBox.NewText(notes_label.transform,"Notes",1500,180,140,"lakefont",FontStyle.Normal,TextAnchor.MiddleCenter,Do.GetColor("0063E2FF"));
		Text notes_text_back = UITextBox.NewText(notes_label.transform,"Notes",1500,180,140,"lakefont",FontStyle.Normal,TextAnchor.MiddleCenter,Color.white);
		notes_text_back.transform.localPosition = new Vector3(0,17);


		// Fully transparent image, so the 400x275 click area is larger than the visible 150x150
		// icon.
		exit = Do.CreateImage(transform,new Color(1,1,1,0),400,275);
		Image exit_icon = Do.CreateImage(exit.transform,LoadSprites.Load(LoadSprites.UIALL,"exit"),150,150);
		exit_icon.transform.localPosition = new Vector3(0,-30);
		exit.gameObject.AddComponent<Button>().onClick.AddListener(delegate {
			Toggle(false);
			if (main) {
				main.ResetFG();
				main.HideOverlay();
			}
		}); exit.transform.localPosition = new Vector3(650,1160);
		// current_section and current_page are still 0 here, so this resets and then re-selects
		// tab 0,0 and applies its raised 200-high size.
		ChangeSection(0,0,false);
    }

    /// <summary>
    /// Active: the highlight becomes a plain 50-high strip centred at y 175, the top band of the
    /// raised 200-high tab. Inactive: it is the shadow sprite again, 150 high and centred over the
    /// tab.
    /// </summary>
    public void SetTabActive(int section, int tab, bool active) {
    	if (active) {
			section_label_hilights[section][tab].sprite = null;
			section_label_hilights[section][tab].color = section_colors[section] + new Color(0,tab*-0.2f,tab*-0.1f)+new Color(.1f,.1f,.05f);
			section_label_hilights[section][tab].GetComponent<RectTransform>().sizeDelta = new Vector2(LabelSize(section,tab),50);
			section_label_hilights[section][tab].transform.localPosition = new Vector3(LabelSize(section,tab)/2,175);
        } else {
			section_label_hilights[section][tab].sprite = LoadSprites.Load(LoadSprites.UIALL,"notebook tab shadow");
			section_label_hilights[section][tab].color = section_colors[section] + new Color(0,tab*-0.2f,tab*-0.1f)+new Color(0,-.1f,-.2f);
			section_label_hilights[section][tab].GetComponent<RectTransform>().sizeDelta = new Vector2(LabelSize(section,tab),150);
			section_label_hilights[section][tab].transform.localPosition = new Vector3(LabelSize(section,tab)/2,75);
        	
        }
    }

    /// <summary>
    /// Six heroes per page: slot index%6 sets vertical position and a new page starts at slot 0;
    /// e.g. index 7 is slot 1 of the second page, photo at y 540 and text at y 535. The first and
    /// last slots get a narrower 1200 description.
    /// </summary>
    public void AddHero(int index) {
		float desc_x_size = 1300;
		if (index%6==5 || index%6==0)
			desc_x_size = 1200;

		if (index%6==0) {
			pages[HEROES].Add(Do.CreateImage(sections[HEROES].transform,LoadSprites.Load(LoadSprites.UIMODE,"notebook"),WIDTH,HEIGHT));
			pages[HEROES][pages[HEROES].Count-1].type = Image.Type.Sliced;
		}

		Image this_hero = Do.CreateImage(pages[HEROES][pages[HEROES].Count-1].transform,170,180);
		this_hero.color = Do.GetColor("3E7FFF74");
		// Small random tilts give the hand-placed look, so layout differs slightly on each Setup.
		this_hero.transform.Rotate(Vector3.forward,UnityEngine.Random.Range(-2f,2f));

	    Image this_hero_photo = Do.CreateImage(this_hero.transform,170,180);
		this_hero_photo.transform.localPosition = new Vector3(-5,5);

	    Image this_hero_face = Do.CreateImage(this_hero_photo.transform,160,150);
	    this_hero_face.transform.localPosition = new Vector3(0,5);
	    this_hero_face.color = Data.GetColor(characters[index],true);
	    Image this_hero_face_sprite = Do.CreateImage(this_hero_face.transform,Data.face_sprites[characters[index]][0],150,150);

		Image this_hero_clip = Do.CreateImage(this_hero.transform,LoadSprites.Load(LoadSprites.UIALL,"paperclip"),100,30);
		this_hero_clip.transform.localPosition = new Vector3(-60,50);
        this_hero_clip.color = Do.SetBrightness(Data.GetColor(characters[index],true),-0.8f);

	    this_hero.GetComponent<RectTransform>().pivot = new Vector2(0,1);
		this_hero.transform.localPosition = new Vector3(-675,825-(index%6)*275-10);

        Text this_hero_txt = UITextBox.NewText(pages[HEROES][pages[HEROES].Count-1].transform,"<size=75>"+Data.Instance.Text.characters[characters[index]].name+" - </size> "+Data.Instance.Text.misc[characters[index]+"-desc"],desc_x_size,100,60,"Lakefont",FontStyle.Normal,TextAnchor.UpperLeft,handwriting_color,null,ContentSizeFitter.FitMode.PreferredSize);
        this_hero_txt.GetComponent<RectTransform>().pivot = new Vector2(0,1);
        this_hero_txt.transform.localPosition = new Vector3(-475,800-(index%6)*265);
        this_hero_txt.transform.localScale = new Vector3(TEXT_SCALE,TEXT_SCALE);
        this_hero_txt.transform.Rotate(Vector3.forward,UnityEngine.Random.Range(-0.5f,0.5f));

		character_descs.Add(this_hero_txt);
    }

    /// <summary>
    /// Only index 0 adds a page and every combo is placed on pages[COMBOS][0], 150 units apart, so
    /// the combos section always has exactly one page.
    /// </summary>
    public void AddCombo(int index) {
    	if (index==0) {
			pages[COMBOS].Add(Do.CreateImage(sections[COMBOS].transform,LoadSprites.Load(LoadSprites.UIMODE,"notebook"),WIDTH,HEIGHT));
			pages[COMBOS][pages[COMBOS].Count-1].type = Image.Type.Sliced;
    	}

		Text combo_label = UITextBox.NewText(pages[COMBOS][0].transform,Data.Instance.Text.GetCombo(TextData.ComboType.Normal,index)+":",620,100,70,"Lakefont",FontStyle.Normal,TextAnchor.UpperRight,handwriting_color);
        combo_label.GetComponent<RectTransform>().pivot = new Vector2(0,1);
        combo_label.transform.localScale = new Vector3(TEXT_SCALE,TEXT_SCALE);
        combo_label.transform.localPosition = new Vector3(-625,700-index*150);
        combo_label.transform.Rotate(Vector3.forward,UnityEngine.Random.Range(-1.5f,1.5f));

        // One arrow per move, 100 units apart. TAP uses sprite 3; other moves pick sprite 0, 1 or
        // 2 at random (int Range excludes 3) and are rotated to the move's direction.
        for (int arrow_idx=0; arrow_idx<StandardCombo.combo_moves[index].Length; arrow_idx++) {
	        int this_arrow = StandardCombo.combo_moves[index][arrow_idx];
	        Image this_arrow_img = Do.CreateImage(pages[COMBOS][0].transform,75,75);
	        if (this_arrow==Move.TAP) {
	        	this_arrow_img.sprite = LoadSprites.Load(LoadSprites.UIALL,"notebook arrows 3");
	        } else {
	        	this_arrow_img.sprite = LoadSprites.Load(LoadSprites.UIALL,"notebook arrows "+UnityEngine.Random.Range(0,3));
				this_arrow_img.transform.Rotate(Vector3.forward,UIMoveArrow.Rotate(this_arrow,false)-90);
	        }
			// Int Random.Range(-3,4) jitters each arrow by -3 to 3 units on both axes.
			this_arrow_img.transform.localPosition = new Vector3(arrow_idx*100+UnityEngine.Random.Range(-3,4),700-index*150-40+UnityEngine.Random.Range(-3,4));
    	}
    }

    /// <summary>
    /// Three notes per page, 500 units apart; slots 0 and 2 are 1000 wide, slot 1 is 1100; text
    /// comes from key "notes-&lt;index&gt;".
    /// </summary>
    public void AddNote(int index) {
		float desc_x_size = 1100;
		if (index%3==2 || index%3==0)
			desc_x_size = 1000;

		if (index%3==0) {
			pages[NOTES].Add(Do.CreateImage(sections[NOTES].transform,LoadSprites.Load(LoadSprites.UIMODE,"notebook"),WIDTH,HEIGHT));
			pages[NOTES][pages[NOTES].Count-1].type = Image.Type.Sliced;
		}

        Text this_note_text = UITextBox.NewText(pages[NOTES][pages[NOTES].Count-1].transform,Data.Instance.Text.misc["notes-"+index],desc_x_size,100,75,"Lakefont",FontStyle.Normal,TextAnchor.UpperLeft,handwriting_color,null,ContentSizeFitter.FitMode.PreferredSize);
        this_note_text.GetComponent<RectTransform>().pivot = new Vector2(0,1);
        this_note_text.transform.localPosition = new Vector3(-360,750-(index%3)*500);
        this_note_text.transform.localScale = new Vector3(TEXT_SCALE,TEXT_SCALE);
        this_note_text.transform.Rotate(Vector3.forward,UnityEngine.Random.Range(-0.5f,0.5f));
        notes.Add(this_note_text);
    }

    public void ChangeSection(int section, int page, bool sound) {
        // The old tab drops back to height 150 and its first child, the shadow image made before
        // the label text, is re-centred before the state changes.
        section_labels[current_section][current_page].GetComponent<RectTransform>().sizeDelta = new Vector2(LabelSize(current_section,current_page),150);
        section_labels[current_section][current_page].transform.GetChild(0).transform.localPosition = new Vector3(LabelSize(current_section,current_page)/2,75);
		SetTabActive(current_section,current_page,false);
		sections[current_section].gameObject.SetActive(false);
		pages[current_section][current_page].gameObject.SetActive(false);

		current_section = section;
		current_page = page;
		sections[current_section].gameObject.SetActive(true);
        // The new tab grows to 200 high; with its bottom-left pivot it rises above the other tabs.
        section_labels[current_section][current_page].GetComponent<RectTransform>().sizeDelta = new Vector2(LabelSize(current_section,current_page),200);
        section_labels[current_section][current_page].transform.GetChild(0).transform.localPosition = new Vector3(LabelSize(current_section,current_page)/2,75);
		SetTabActive(current_section,current_page,true);
		pages[current_section][current_page].gameObject.SetActive(true);
		page_turn.gameObject.SetActive(true);

        if (sound)
	    	GameObject.Find("Sounds").GetComponent<Sounds>().PlaySFX("Notes Page Flip");

    }

    private const float L_PAGE = 120;
    /// <summary>
    /// Only arms the animation; the page actually changes three frames later in TurnPage. A call
    /// mid-animation restarts the counter at plus or minus 1. Moves past the first hero page or the
    /// last notes page are ignored, so TurnPage never leaves sections 0 to 2.
    /// </summary>
    public void ChangePage(bool next) {
    	int offset = 1;
		if (!next)
			offset = -1;

		// Cancel page turning if we're on the first or last page
		if (current_section==HEROES && current_page+offset<0)
			return;
		if (current_section==NOTES && current_page+offset>=pages[NOTES].Count)
			return;

    	page_turn_anim_idx = offset;
    }

    /// <summary>
    /// Counter runs 1 to 5 forward or -1 to -5 back, one step per frame. Forward sizes the image
    /// 120x200, 400x500, then 0x0 as the page changes; back goes 80x80, 0x0, then 400x500. Step 4
    /// has no case and only advances; step 5 restores 100x100 and stops.
    /// </summary>
    private void TurnPage() {
    	if (page_turn_anim_idx!=0) {
    		int offset = 1;
    		if (page_turn_anim_idx<0)
    			offset = -1;

    		switch(Math.Abs(page_turn_anim_idx)) {
    			case 1:
    			if (offset>0) {
					page_turn.GetComponent<RectTransform>().sizeDelta = new Vector2(L_PAGE,200);
				} else {
					page_turn.GetComponent<RectTransform>().sizeDelta = new Vector2(80,80);
    			}
				break;
				case 2:
    			if (offset>0) {
					page_turn.GetComponent<RectTransform>().sizeDelta = new Vector2(400,500);
				} else {
					page_turn.GetComponent<RectTransform>().sizeDelta = new Vector2(0,0);
    			}
				break;
				case 3:
				// Past a section's end, forward opens page 0 of the next section and back opens
				// the last page of the previous one.
				if (current_page+offset<0 || current_page+offset>=pages[current_section].Count) {
					int last_page = 0;
					if (offset<0) { // Change last_page to last page of prev. section
						last_page = pages[current_section+offset].Count-1;
					}

					ChangeSection(current_section+offset,last_page,true);
				} else {
	    			ChangeSection(current_section,current_page+offset,true);
				}

				// Hides the page-turn image on the final notes page, where ChangePage would refuse
				// to go further; ChangeSection itself always re-shows it.
				if (current_section==NOTES && current_page>=pages[NOTES].Count-1) {
					page_turn.gameObject.SetActive(false);
				} else {
					page_turn.gameObject.SetActive(true);	
				}



    			if (offset>0) {
					page_turn.GetComponent<RectTransform>().sizeDelta = new Vector2(0,0);
				} else {
					page_turn.GetComponent<RectTransform>().sizeDelta = new Vector2(400,500);
    			}

				
				break;
				case 5:
    			page_turn.GetComponent<RectTransform>().sizeDelta = new Vector2(100,100);
				page_turn_anim_idx = 0;
				return;
    		}

    		if (offset>0) {
    			page_turn_anim_idx++;
    		} else {
    			page_turn_anim_idx--;
    		}
    	}

    }
}
