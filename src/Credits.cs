/*
 * Builds and runs a scrolling credits screen on its own Unity canvas. Awake creates the background
 * image, the exit and ff buttons, the `roll` container and seven text blocks, each with a black
 * shadow copy, and fills the blocks through AddLine. Init must follow Awake because it parents
 * images and panels under `roll`, and in dance mode it also builds the animated characters.
 * Startup resets the start height and speed. Each Update then lifts `roll`, restacks every block
 * under the previous one, slows the scroll, and fades and closes the screen once the last block is
 * high enough. Closing by the exit button or by running out deactivates the object and raises
 * OnExit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class Credits : MonoBehaviour
{
    /// <summary>
    /// Parent of everything that scrolls. Update moves only this object, and every block is laid
    /// out in its local space, so the whole list moves as one.
    /// </summary>
    GameObject roll;
    Image exit;
    Image ff;
    /// <summary>
    /// Seven blocks, indexes 0 to 6, filled by AddLine. Update stacks them in a fixed order between
    /// the images and panels, so any new block needs matching lines there.
    /// </summary>
    List<Text> text;
    /// <summary>
    /// Parallel to `text` index for index. Each shadow holds the same strings with colour tags
    /// removed, so it wraps to the same height and sits 15 units below its block.
    /// </summary>
    List<Text> text_shadows;
    /// <summary>
    /// Units added to roll's y each frame. Startup sets it to 200, Update decays it toward 5, and
    /// hovering ff holds it at 20.
    /// </summary>
    float speed;
    /// <summary>
    /// True while the pointer is over ff. It blocks Update's decay below 20.
    /// </summary>
    bool ffing;
    /// <summary>
    /// Created in Awake and raised both by the exit button and by Update when the last block passes
    /// the top.
    /// </summary>
    public UnityEvent OnExit;
    /// <summary>
    /// Set by Init. It chooses whether panels and characters are built and whether Update calls
    /// Dance.
    /// </summary>
    bool dance;
    Color bg_color;

    /// <summary>
    /// One-shot latch for the JETH/ENID switch in Dance. Startup clears it.
    /// </summary>
    bool enid_attack;
    /// <summary>
    /// Filled only in dance mode, under the same keys as char_sprites. Dance indexes each sprite
    /// array at fixed positions up to 10, so every sheet needs that many frames.
    /// </summary>
    public Dictionary<string, Image> chars;
    public Dictionary<string, Sprite[]> char_sprites;
    /// <summary>
    /// Two images paired index for index with the two sprite arrays in dw_sprites_1. Both are built
    /// only in dance mode.
    /// </summary>
    public Image[] dws;
    public Sprite[][] dw_sprites_1;

    /// <summary>
    /// Four panels with matching shadows. Update positions them in the order 2, 0, 1, 3, not in
    /// index order.
    /// </summary>
    public List<Image> bgs;
    public List<Image> bg_shadows;
    public Image cn;
    public Image wrg;

    void Update()
    {
        roll.transform.localPosition += new Vector3(0, speed);
        if (dance) { text[0].transform.localPosition = new Vector3(0, -600); }
        else { text[0].transform.localPosition = new Vector3(0, 0); }

        // Each item's y is the previous item's y minus the previous item's height, plus a gap:
        // negative adds space, positive overlaps. Text pivots are top-centre, so a text's y is its
        // top edge. Example: with text[0] at 0 and 900 tall, wrg lands at -1400. Recomputing every
        // frame keeps the stack matched to the heights the layout currently reports.
        wrg.transform.localPosition = new Vector3(0, text[0].transform.localPosition.y - text[0].GetComponent<RectTransform>().sizeDelta.y - 500);
        // The +400 pulls text[1] up into wrg's box rather than leaving a gap.
        text[1].transform.localPosition = new Vector3(0, wrg.transform.localPosition.y - wrg.GetComponent<RectTransform>().sizeDelta.y + 400);
        // Panel 2 comes first. Characters parented into a panel by Init ride along with it.
        bgs[2].transform.localPosition = new Vector3(0, text[1].transform.localPosition.y - text[1].GetComponent<RectTransform>().sizeDelta.y - 300);
        text[2].transform.localPosition = new Vector3(0, bgs[2].transform.localPosition.y - bgs[2].GetComponent<RectTransform>().sizeDelta.y);
        cn.transform.localPosition = new Vector3(0, text[2].transform.localPosition.y - text[2].GetComponent<RectTransform>().sizeDelta.y - 300);
        text[3].transform.localPosition = new Vector3(0, cn.transform.localPosition.y - cn.GetComponent<RectTransform>().sizeDelta.y + 200);
        bgs[0].transform.localPosition = new Vector3(0, text[3].transform.localPosition.y - text[3].GetComponent<RectTransform>().sizeDelta.y - 300);
        text[4].transform.localPosition = new Vector3(0, bgs[0].transform.localPosition.y - bgs[0].GetComponent<RectTransform>().sizeDelta.y);
        bgs[1].transform.localPosition = new Vector3(0, text[4].transform.localPosition.y - text[4].GetComponent<RectTransform>().sizeDelta.y - 300);
        text[5].transform.localPosition = new Vector3(0, bgs[1].transform.localPosition.y - bgs[1].GetComponent<RectTransform>().sizeDelta.y);
        bgs[3].transform.localPosition = new Vector3(0, text[5].transform.localPosition.y - text[5].GetComponent<RectTransform>().sizeDelta.y - 300);
        text[6].transform.localPosition = new Vector3(0, bgs[3].transform.localPosition.y - bgs[3].GetComponent<RectTransform>().sizeDelta.y);

        for (int i = 0; i < text_shadows.Count; i++)
        {
            // Shadows are placed after the stack is final, so they follow this frame's positions.
            text_shadows[i].transform.localPosition = text[i].transform.localPosition + new Vector3(0, -15);
        }

        for (int i = 0; i < bg_shadows.Count; i++)
        {
            bg_shadows[i].transform.localPosition = bgs[i].transform.localPosition + new Vector3(0, -15);
        }

        // From Startup's 200, the speed drops by 15 per frame for 12 frames to exactly 20. It then
        // steps 15, 10, 5 and holds at 5. While ffing, 20 matches neither decaying branch, so the
        // speed stays at 20.
        if (speed > 20) { speed -= 15; }
        else if (speed > 5 && !ffing) { speed -= 5; }
        else if (!ffing) { speed = 5; }

        // Uses world position, not local. Once the top of the last block passes 790, the
        // background colour target is switched to a transparent dark blue.
        if (text[6].transform.position.y > 790.0f)
        {
            GetComponent<MotionColorTarget>().SetTarget(new Color(0.0f, 0.0f, 0.2f, 0.0f), -1);
        }

        // Deactivating first stops further Update calls before OnExit listeners run.
        if (text[6].transform.position.y > 820.0f)
        {
            gameObject.SetActive(false);
            OnExit.Invoke();
        }

        // Runs after layout, so Dance's JETH test sees this frame's panel position.
        if (dance)
        {
            Dance();
        }
    }

    /// <summary>
    /// Call after Init, which adds the MotionColorTarget fetched here. Without it, GetComponent
    /// returns null and the call throws. `roll` starts at -1396 plus extra_y, and the background is
    /// reset to transparent black so its colour moves back toward bg_color.
    /// </summary>
    public void Startup(float extra_y = 0)
    {
        GetComponent<MotionColorTarget>().SetTarget(bg_color, -1);
        roll.transform.localPosition = new Vector3(0, -1396 + extra_y);
        GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        speed = 200;

        // Clearing the latch lets the JETH/ENID switch happen again on a later run.
        enid_attack = false;
    }

    /// <summary>
    /// Call once after Awake, because it needs `roll`, and before Startup. Each call creates new
    /// images and replaces the panel lists.
    /// </summary>
    public void Init(bool dance, Color bg_color)
    {
        this.bg_color = bg_color;
        MotionColorTarget.AddTo(gameObject, bg_color, 0.1f, 1.0f);

        // cn and wrg are the two images that Update slots into the text stack.
        cn = Do.CreateImage(roll.transform, LoadSprites.Load(LoadSprites.UIALL, "brisato"), 1200, 750);
        wrg = Do.CreateImage(roll.transform, Resources.Load<Sprite>("Images/UI/RenneNixLogoNoText"), 800, 800);

        this.dance = dance;

        bgs = new List<Image>();
        bg_shadows = new List<Image>();
        // The dance branch loads background sprites at fixed indexes, so each named sheet must
        // hold at least that many sprites.
        if (dance)
        {
            Sprite[] external = new Sprite[5];
            external[0] = Resources.LoadAll<Sprite>("Images/Backgrounds/BG 0")[4];
            external[1] = Resources.LoadAll<Sprite>("Images/Backgrounds/BG 1")[1];
            external[2] = Resources.LoadAll<Sprite>("Images/Backgrounds/BG 2")[2];
            external[3] = Resources.LoadAll<Sprite>("Images/Backgrounds/BG 3")[2];
            external[4] = Resources.LoadAll<Sprite>("Images/Backgrounds/BG 0")[1];


            // For each of the four panels, the shadow is created just before its panel and then
            // the panel is added, so `bgs` and `bg_shadows` stay index-aligned. RectMask2D clips
            // any children to the panel's rectangle. Update rewrites the position set here every
            // frame.
            for (int i = 0; i < 4; i++)
            {
                bg_shadows.Add(Do.CreateImage(roll.transform, Color.black, 600, 400));
                bgs.Add(Do.CreateImage(roll.transform, external[i], 600, 400));
                bgs[i].gameObject.AddComponent<RectMask2D>();
                bgs[i].transform.localPosition = new Vector3((i % 2 * 700) - 350, (i / 2 * 450) + 550);
            }


            chars = new Dictionary<string, Image>();
            char_sprites = new Dictionary<string, Sprite[]>();
            // Eleven keys. KO is created with 500 instead of 750, and every image starts under
            // `roll` until some are reparented below.
            string[] all_chars = { "KO", "WEA", "RAD", "CB", "GAR", "LION", "SN", "DEN", "BOSS", "JETH", "ENID" };
            foreach (string c in all_chars)
            {
                int y = 750;
                if (c == "KO")
                {
                    y = 500;
                }
                chars[c] = Do.CreateImage(roll.transform, 400, y);
                char_sprites[c] = Do.GetSprites("Characters/" + c);
            }

            // WEA, RAD, CB and KO stay on `roll` near y 600, the room Update leaves by starting
            // text[0] at -600 in dance mode.
            chars["WEA"].transform.localPosition = new Vector3(-350, 600);
            chars["RAD"].transform.localPosition = new Vector3(0, 600);
            chars["CB"].transform.localPosition = new Vector3(350, 550);
            // SetParent with worldPositionStays false keeps the local values, so the positions
            // below are relative to each panel, whose RectMask2D clips them.
            chars["GAR"].transform.SetParent(bgs[0].transform, false);
            chars["GAR"].transform.localPosition = new Vector3(-143, 0);
            chars["LION"].transform.SetParent(bgs[0].transform, false);
            chars["LION"].GetComponent<RectTransform>().sizeDelta = new Vector2(384, 384);
            chars["LION"].transform.localPosition = new Vector3(150, -100);
            chars["SN"].transform.SetParent(bgs[1].transform, false);
            chars["SN"].transform.localPosition = new Vector3(0, 130);
            chars["DEN"].transform.SetParent(bgs[2].transform, false);
            chars["DEN"].GetComponent<RectTransform>().sizeDelta = new Vector2(400, 400);
            chars["DEN"].transform.localPosition = new Vector3(-180, -100);
            Image self_help_button = Do.CreateImage(bgs[2].transform, 300, 200);
            self_help_button.transform.localPosition = new Vector3(150, -95);
            chars["BOSS"].transform.SetParent(bgs[2].transform, false);
            chars["BOSS"].GetComponent<RectTransform>().sizeDelta = new Vector2(800, 800);
            chars["BOSS"].transform.localPosition = new Vector3(130, -150);
            chars["JETH"].transform.SetParent(bgs[3].transform, false);
            chars["JETH"].GetComponent<RectTransform>().sizeDelta = new Vector2(400, 400);
            // The motion toward (-800, 0) is added disabled, and its delay is set to 3. Dance
            // enables it once panel 3 rises high enough.
            MotionPosTarget jeth_motion = MotionPosTarget.AddTo(chars["JETH"].gameObject, new Vector3(-800, 0), 0.4f, true, false, false);
            jeth_motion.enabled = false;
            chars["JETH"].GetComponent<MotionPosTarget>().delay = 3;
            chars["ENID"].transform.SetParent(bgs[3].transform, false);
            // ENID starts at x 800. Its disabled motion target is (0, 0), so enabling it later
            // slides ENID into the panel.
            chars["ENID"].transform.localPosition = new Vector3(800, 0);
            MotionPosTarget enid_motion = MotionPosTarget.AddTo(chars["ENID"].gameObject, new Vector3(0, 0), 0.4f, true, false, false);
            enid_motion.enabled = false;

            // Two extra images on `roll`. The left one at x -350 is flipped by passing (-1, 1, 1)
            // to Do.Scale.
            dws = new Image[2];
            dws[0] = Do.CreateImage(roll.transform, 400, 750);
            dws[1] = Do.CreateImage(roll.transform, 400, 750);
            dw_sprites_1 = new Sprite[2][];
            dw_sprites_1[0] = Do.GetSprites("Characters/DW 1");
            dw_sprites_1[1] = Do.GetSprites("Characters/RDW 1");
            dws[0].transform.localPosition = new Vector3(-350, 0);
            dws[0].transform.localScale = Do.Scale(dws[0].transform.localScale, new Vector3(-1, 1, 1));
            dws[1].transform.localPosition = new Vector3(350, 0);
        }
        else
        {
            // Without dance, zero-argument placeholders keep four entries in both lists, so
            // Update's fixed indexes and shadow loop still work.
            for (int i = 0; i < 4; i++)
            {
                bgs.Add(Do.CreateImage(roll.transform, 0, 0));
                bg_shadows.Add(Do.CreateImage(roll.transform, 0, 0));
            }
        }
    }

    void Awake()
    {
        // The canvas root carries a 2592-square background image, starting transparent, whose
        // colour Init and Startup drive.
        gameObject.AddComponent<Canvas>();
        gameObject.AddComponent<GraphicRaycaster>();
        Image actual_color = gameObject.AddComponent<Image>();
        actual_color.GetComponent<RectTransform>().sizeDelta = new Vector2(2592, 2592);
        actual_color.color = new Color(0.0f, 0.0f, 0.2f, 0.0f);
        OnExit = new UnityEvent();

        // A transparent hit area with the exit icon inside. A click raises OnExit, then
        // deactivates the screen.
        exit = Do.CreateImage(transform, new Color(1, 1, 1, 0), 400, 275);
        Image exit_face = Do.CreateImage(exit.transform, LoadSprites.Load(LoadSprites.UIALL, "exit"), 150, 150);
        exit_face.transform.localPosition = new Vector3(0, -30);
        exit.gameObject.AddComponent<Button>().onClick.AddListener(delegate
        {
            OnExit.Invoke();
            gameObject.SetActive(false);
        });
        exit.transform.localPosition = new Vector3(650, 1160);
        // ff reacts to hover through an EventTrigger rather than a click. Entering sets the speed
        // and the flag, and leaving only clears the flag, so Update lets the speed decay back to
        // 5.
        ff = Do.CreateImage(transform, new Color(1, 1, 1, 0), 400, 275);
        Image ff_face = Do.CreateImage(ff.transform, LoadSprites.Load(LoadSprites.UIALL, "ff"), 150, 150);
        ff_face.transform.localPosition = new Vector3(0, 30);
        ff.transform.localPosition = new Vector3(650, -1160);
        EventTrigger handle = ff.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry_ptr_enter = new EventTrigger.Entry();
        entry_ptr_enter.eventID = EventTriggerType.PointerEnter;
        entry_ptr_enter.callback.AddListener((e) =>
        {
            // This replaces any higher speed at once, so hovering during Startup's fast opening
            // slows it to 20.
            speed = 20.0f;
            ffing = true;
            ff_face.color = new Color(0.9f, 0.9f, 0.9f);
        });
        handle.triggers.Add(entry_ptr_enter);
        EventTrigger.Entry entry_ptr_exit = new EventTrigger.Entry();
        entry_ptr_exit.eventID = EventTriggerType.PointerExit;
        entry_ptr_exit.callback.AddListener((e) =>
        {
            ffing = false;
            ff_face.color = new Color(1, 1, 1);
        });
        handle.triggers.Add(entry_ptr_exit);

        roll = new GameObject();
        roll.transform.SetParent(transform, false);

        text = new List<Text>();
        text_shadows = new List<Text>();

        // Each shadow is created just before its text. Both get a top-centre pivot, so the
        // preferred-size fitter grows them downward from their y, which Update's stacking relies
        // on.
        for (int i = 0; i < 7; i++)
        {
            text_shadows.Add(UITextBox.NewText(roll.transform, string.Empty, 1100, 200, 80, "Av-Heavy", alignment: TextAnchor.MiddleCenter, color: Color.black, height_fit: ContentSizeFitter.FitMode.PreferredSize));
            text_shadows[i].GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1.0f);
            text.Add(UITextBox.NewText(roll.transform, string.Empty, 1100, 200, 80, "Av-Heavy", alignment: TextAnchor.MiddleCenter, height_fit: ContentSizeFitter.FitMode.PreferredSize));
            text[i].GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1.0f);
        }

        // Block indexes follow Update's order: 0 at the top, then 1 after wrg, 2 after panel 2, 3
        // after cn, 4 after panel 0, 5 after panel 1, and 6 after panel 3. Headings come from
        // Data.Instance.Text.misc by key.
        AddLine(0, "OK K.O.! DYNAMITE'S ACTION NEWS", LineType.SuperTitle);
        AddLine(0, Data.Instance.Text.misc["cr-developed-by"], LineType.SuperTitle);
        // WRG ignores its text argument and writes a fixed styled line. The following empty Person
        // line adds a blank gap.
        AddLine(1, string.Empty, LineType.WRG);
        AddLine(1, string.Empty, LineType.Person);
        AddLine(1, Data.Instance.Text.misc["cr-design"], LineType.Title);
        AddLine(1, "Avery Dunmore\nBlake Harrow\nCasey Penrith", LineType.Person);
        AddLine(1, Data.Instance.Text.misc["cr-programmer"], LineType.Title);
        AddLine(1, "Avery Dunmore", LineType.Person);
        AddLine(1, Data.Instance.Text.misc["cr-music"], LineType.Title);
        AddLine(1, "Casey Penrith", LineType.Person);
        AddLine(1, Data.Instance.Text.misc["cr-art-design"], LineType.Title);
        AddLine(1, "Blake Harrow", LineType.Person);
        AddLine(1, Data.Instance.Text.misc["cr-artists"], LineType.Title);
        AddLine(1, "Blake Harrow\nDana Whitcombe", LineType.Person);
        AddLine(1, Data.Instance.Text.misc["cr-ui"], LineType.Title);
        AddLine(1, "Blake Harrow\nElliot Brannock\nAvery Dunmore", LineType.Person);
        AddLine(1, Data.Instance.Text.misc["cr-writer"], LineType.Title);
        AddLine(1, "Avery Dunmore", LineType.Person);
        AddLine(1, Data.Instance.Text.misc["cr-add-writing"], LineType.Title);
        AddLine(1, "Casey Penrith", LineType.Person);
        AddLine(2, "Published By", LineType.SuperTitle);
        AddLine(3, Data.Instance.Text.misc["cr-production"], LineType.SuperTitle);
        AddLine(3, Data.Instance.Text.misc["cr-producer"], LineType.Title);
        AddLine(3, "Farah Ollivant", LineType.Person);
        AddLine(3, Data.Instance.Text.misc["cr-dgp"], LineType.Title);
        AddLine(3, "Gideon Tasker", LineType.Person);
        AddLine(3, Data.Instance.Text.misc["cr-srdirector"], LineType.Title);
        AddLine(3, "Hazel Quimby", LineType.Person);
        AddLine(3, Data.Instance.Text.misc["cr-arm"], LineType.Title);
        AddLine(3, "Iris Fenwright", LineType.Person);
        AddLine(3, Data.Instance.Text.misc["cr-pa"], LineType.Title);
        AddLine(3, "Jonah Pellew", LineType.Person);
        AddLine(3, Data.Instance.Text.misc["cr-pi"], LineType.Title);
        AddLine(3, "Kieran Holloway\nLionel Marsh", LineType.Person);
        AddLine(3, Data.Instance.Text.misc["cr-creative"], LineType.SuperTitle);
        AddLine(3, Data.Instance.Text.misc["cr-ad"], LineType.Title);
        AddLine(3, "Mira Calloway", LineType.Person);
        AddLine(3, Data.Instance.Text.misc["cr-cd"], LineType.Title);
        AddLine(3, "Nico Trevane", LineType.Person);
        AddLine(3, Data.Instance.Text.misc["cr-sw"], LineType.Title);
        AddLine(3, "Owen Radcliffe", LineType.Person);
        AddLine(3, Data.Instance.Text.misc["cr-dgd"], LineType.Title);
        AddLine(3, "Priya Norland", LineType.Person);
        AddLine(4, Data.Instance.Text.misc["cr-qa"], LineType.SuperTitle);
        AddLine(4, Data.Instance.Text.misc["cr-sqaa"], LineType.Title);
        AddLine(4, "Quentin Vale", LineType.Person);
        AddLine(4, Data.Instance.Text.misc["cr-qa"], LineType.Title);
        AddLine(4, "Rosa Kettering\nSilas Brook\nTara Wexley\nUmar Delacroix\nVera Thistle\nWade Ostrander", LineType.Person);
        AddLine(4, Data.Instance.Text.misc["cr-eng"], LineType.SuperTitle);
        AddLine(4, Data.Instance.Text.misc["cr-te"], LineType.Title);
        AddLine(4, "Xavier Tolland", LineType.Person);
        AddLine(4, Data.Instance.Text.misc["cr-programmer"], LineType.Title);
        AddLine(4, "Yara Finch", LineType.Person);
        AddLine(5, Data.Instance.Text.misc["cr-int"], LineType.SuperTitle);
        AddLine(5, Data.Instance.Text.misc["cr-intm"], LineType.Title);
        AddLine(5, "Zane Corliss", LineType.Person);
        AddLine(5, Data.Instance.Text.misc["cr-locm"], LineType.Title);
        AddLine(5, "Alma Ruskin", LineType.Person);
        AddLine(5, Data.Instance.Text.misc["cr-mark"], LineType.SuperTitle);
        AddLine(5, Data.Instance.Text.misc["cr-gmm"], LineType.Title);
        AddLine(5, "Bram Hollis", LineType.Person);
        AddLine(5, Data.Instance.Text.misc["cr-pub"], LineType.SuperTitle);
        AddLine(5, Data.Instance.Text.misc["cr-pm"], LineType.Title);
        AddLine(5, "Celia Montrose", LineType.Person);
        AddLine(5, Data.Instance.Text.misc["cr-srdirpm"], LineType.Title);
        AddLine(5, "Derek Ainsley", LineType.Person);
        AddLine(5, Data.Instance.Text.misc["cr-vp"], LineType.Title);
        AddLine(5, "Esme Laughton", LineType.Person);
        AddLine(6, Data.Instance.Text.misc["cr-special-thanks"], LineType.SuperTitle);
        AddLine(6, "Felix Carrow\nThe PIGSquad community\nOur fellow game jammers!\nThe WILD Space community\nGreta Linwood\nHugo Perrin\nInes Galloway\nCombo Breaker", LineType.Person);
    }

    /// <summary>
    /// Appends one rich-text line to block text_num and its shadow, so lines appear in call order.
    /// text_num must be 0 to 6. The shadow drops colour tags but keeps size and italic tags, so
    /// both wrap identically. Example: a Title "X" adds
    /// "&lt;color=#c741ff&gt;&lt;i&gt;X&lt;/i&gt;&lt;/color&gt;\n" to the text and
    /// "&lt;i&gt;X&lt;/i&gt;\n" to the shadow.
    /// </summary>
    public void AddLine(int text_num, string new_text, LineType line_type)
    {
        switch (line_type)
        {
            case LineType.DuperTitle:
                text[text_num].text += "<size=120>" + new_text + "</size>" + "\n\n";
                text_shadows[text_num].text += "<size=120>" + new_text + "</size>" + "\n\n";
                break;
            case LineType.SuperTitle:
                text[text_num].text += "\n<size=105>" + new_text + "</size>" + "\n";
                text_shadows[text_num].text += "\n<size=105>" + new_text + "</size>" + "\n";
                break;
            case LineType.Title:
                text[text_num].text += "<color=#c741ff><i>" + new_text + "</i></color>\n";
                text_shadows[text_num].text += "<i>" + new_text + "</i>\n";
                break;
            case LineType.WRG:
                text[text_num].text += "<size=105><color=#d9edff>RENNENIX</color> <color=#00af3d>GAMES</color></size>\n";
                text_shadows[text_num].text += "<size=105>RENNENIX GAMES</size>\n";
                break;
            // Person and any other type land here. The double newline leaves a blank line after
            // names.
            default:
                text[text_num].text += new_text + "\n\n";
                text_shadows[text_num].text += new_text + "\n\n";
                break;
        }
    }

    public enum LineType
    {
        DuperTitle,
        SuperTitle,
        Title,
        Person,
        WRG
    }

    /// <summary>
    /// Called from Update only in dance mode, and driven by Time.frameCount rather than elapsed
    /// time. Poses change on frames whose count mod 16 is 0, 4, 8 or 12, so each pose holds four
    /// frames. Most characters flip by passing (-1, 1, 1) to Do.Scale once per 16 frames and shift
    /// 10 units scaled by the new x scale.
    /// </summary>
    public void Dance()
    {
        {   //KO
            // KO alternates between two 64-frame phases within a 128-frame cycle. In the first
            // phase it flips and moves -10 at 0, then flips back and moves +10 at 8, netting zero
            // each 16 frames. In the second phase it flips once per 16 frames without moving, four
            // flips in all.
            if (Time.frameCount % 128 < 64)
            {
                if (Time.frameCount % 16 == 0)
                {
                    chars["KO"].sprite = char_sprites["KO"][5];
                    chars["KO"].transform.localScale = Do.Scale(chars["KO"].transform.localScale, new Vector3(-1, 1, 1));
                    chars["KO"].transform.localPosition += new Vector3(-10, 0);
                }
                else if (Time.frameCount % 16 == 4)
                {
                    chars["KO"].sprite = char_sprites["KO"][6];
                }
                else if (Time.frameCount % 16 == 8)
                {
                    chars["KO"].transform.localScale = Do.Scale(chars["KO"].transform.localScale, new Vector3(-1, 1, 1));
                    chars["KO"].transform.localPosition += new Vector3(10, 0);
                    chars["KO"].sprite = char_sprites["KO"][5];
                }
                else if (Time.frameCount % 16 == 12)
                {
                    chars["KO"].sprite = char_sprites["KO"][6];
                }
            }
            else
            {
                if (Time.frameCount % 16 == 0)
                {
                    chars["KO"].sprite = char_sprites["KO"][8];
                    chars["KO"].transform.localScale = Do.Scale(chars["KO"].transform.localScale, new Vector3(-1, 1, 1));
                }
                else if (Time.frameCount % 16 == 4)
                {
                    chars["KO"].sprite = char_sprites["KO"][0];
                }
                else if (Time.frameCount % 16 == 8)
                {
                    chars["KO"].sprite = char_sprites["KO"][6];
                }
                else if (Time.frameCount % 16 == 12)
                {
                    chars["KO"].sprite = char_sprites["KO"][7];
                }
            }
        }

        {   //WEA
            if (Time.frameCount % 16 == 0)
            {
                chars["WEA"].sprite = char_sprites["WEA"][0];
                chars["WEA"].transform.localScale = Do.Scale(chars["WEA"].transform.localScale, new Vector3(-1, 1, 1));
                // The step is multiplied by the x scale read just after the flip, so its direction
                // follows that flip.
                chars["WEA"].transform.localPosition += new Vector3(10 * chars["WEA"].transform.localScale.x, 0);
            }
            else if (Time.frameCount % 16 == 4)
            {
                chars["WEA"].sprite = char_sprites["WEA"][1];
            }
            else if (Time.frameCount % 16 == 8)
            {
                chars["WEA"].sprite = char_sprites["WEA"][2];
            }
        }

        {   //RAD
            if (Time.frameCount % 16 == 0)
            {
                chars["RAD"].sprite = char_sprites["RAD"][4];
                chars["RAD"].transform.localScale = Do.Scale(chars["RAD"].transform.localScale, new Vector3(-1, 1, 1));
                chars["RAD"].transform.localPosition += new Vector3(10 * chars["RAD"].transform.localScale.x, 0);
            }
            else if (Time.frameCount % 16 == 4)
            {
                chars["RAD"].sprite = char_sprites["RAD"][5];
            }
            else if (Time.frameCount % 16 == 8)
            {
                chars["RAD"].sprite = char_sprites["RAD"][6];
            }
            else if (Time.frameCount % 16 == 12)
            {
                chars["RAD"].sprite = char_sprites["RAD"][7];
            }
        }

        {   //CB
            if (Time.frameCount % 16 == 0)
            {
                chars["CB"].sprite = char_sprites["CB"][0];
            }
            else if (Time.frameCount % 16 == 8)
            {
                chars["CB"].sprite = char_sprites["CB"][1];
            }
            // Rotates 4 degrees every frame, so one full turn takes 90 frames.
            chars["CB"].transform.Rotate(Vector3.forward, 4);
        }

        {   //GAR
            if (Time.frameCount % 16 == 0)
            {
                chars["GAR"].sprite = char_sprites["GAR"][0];
                chars["GAR"].transform.localScale = Do.Scale(chars["GAR"].transform.localScale, new Vector3(-1, 1, 1));
                chars["GAR"].transform.localPosition += new Vector3(10 * chars["GAR"].transform.localScale.x, 0);
            }
            else if (Time.frameCount % 16 == 4)
            {
                chars["GAR"].sprite = char_sprites["GAR"][1];
            }
            else if (Time.frameCount % 16 == 8)
            {
                chars["GAR"].sprite = char_sprites["GAR"][2];
            }
        }

        {   //LION
            if (Time.frameCount % 16 == 0)
            {
                chars["LION"].sprite = char_sprites["LION"][0];
                chars["LION"].transform.localScale = Do.Scale(chars["LION"].transform.localScale, new Vector3(-1, 1, 1));
                chars["LION"].transform.localPosition += new Vector3(10 * chars["LION"].transform.localScale.x, 0);
            }
            else if (Time.frameCount % 16 == 4)
            {
                chars["LION"].sprite = char_sprites["LION"][1];
            }
            else if (Time.frameCount % 16 == 8)
            {
                chars["LION"].sprite = char_sprites["LION"][2];
            }
        }

        {   //SN
            if (Time.frameCount % 16 == 0)
            {
                chars["SN"].sprite = char_sprites["SN"][0];
                chars["SN"].transform.localScale = Do.Scale(chars["SN"].transform.localScale, new Vector3(-1, 1, 1));
                chars["SN"].transform.localPosition += new Vector3(10 * chars["SN"].transform.localScale.x, 0);
            }
            else if (Time.frameCount % 16 == 4)
            {
                chars["SN"].sprite = char_sprites["SN"][1];
            }
            else if (Time.frameCount % 16 == 8)
            {
                chars["SN"].sprite = char_sprites["SN"][2];
            }
        }

        {   //DEN
            if (Time.frameCount % 16 == 0)
            {
                chars["DEN"].sprite = char_sprites["DEN"][0];
                chars["DEN"].transform.localScale = Do.Scale(chars["DEN"].transform.localScale, new Vector3(-1, 1, 1));
                chars["DEN"].transform.localPosition += new Vector3(10 * chars["DEN"].transform.localScale.x, 0);
            }
            else if (Time.frameCount % 16 == 4)
            {
                chars["DEN"].sprite = char_sprites["DEN"][1];
            }
            else if (Time.frameCount % 16 == 8)
            {
                chars["DEN"].sprite = char_sprites["DEN"][2];
            }
        }

        {   //Boss
            if (Time.frameCount % 16 == 0)
            {
                chars["BOSS"].sprite = char_sprites["BOSS"][0];
                // Down 20 at 0 and up 20 at 12, so the bob nets zero over each 16 frames.
                chars["BOSS"].transform.localPosition -= new Vector3(0, 20);
            }
            else if (Time.frameCount % 16 == 4)
            {
                chars["BOSS"].sprite = char_sprites["BOSS"][1];
            }
            else if (Time.frameCount % 16 == 8)
            {
                chars["BOSS"].sprite = char_sprites["BOSS"][2];
            }
            else if (Time.frameCount % 16 == 12)
            {
                chars["BOSS"].transform.localPosition += new Vector3(0, 20);
            }
        }

        {   //JETH
            // JETH dances while panel 3's world y is below 480. On the first frame above it, the
            // latch enables both motion targets and flips ENID once. After that, ENID alternates
            // sprites 10 and 7 and flips at 0 and 8, twice per 16 frames.
            if (bgs[3].transform.position.y < 480)
            {
                if (Time.frameCount % 16 == 0)
                {
                    chars["JETH"].sprite = char_sprites["JETH"][0];
                    chars["JETH"].transform.localScale = Do.Scale(chars["JETH"].transform.localScale, new Vector3(-1, 1, 1));
                    chars["JETH"].transform.localPosition += new Vector3(10 * chars["JETH"].transform.localScale.x, 0);
                }
                else if (Time.frameCount % 16 == 4)
                {
                    chars["JETH"].sprite = char_sprites["JETH"][1];
                }
                else if (Time.frameCount % 16 == 8)
                {
                    chars["JETH"].sprite = char_sprites["JETH"][3];
                }
                else if (Time.frameCount % 16 == 12)
                {
                    chars["JETH"].sprite = char_sprites["JETH"][1];
                }
            }
            else
            {
                if (!enid_attack)
                {
                    chars["ENID"].GetComponent<MotionPosTarget>().enabled = true;
                    chars["ENID"].sprite = char_sprites["ENID"][7];
                    chars["ENID"].transform.localScale = Do.Scale(chars["ENID"].transform.localScale, new Vector3(-1, 1, 1));
                    chars["JETH"].GetComponent<MotionPosTarget>().enabled = true;
                    enid_attack = true;
                }
                else
                {
                    if (Time.frameCount % 16 == 0)
                    {
                        chars["ENID"].sprite = char_sprites["ENID"][10];
                        chars["ENID"].transform.localScale = Do.Scale(chars["ENID"].transform.localScale, new Vector3(-1, 1, 1));
                    }
                    else if (Time.frameCount % 16 == 4)
                    {
                        chars["ENID"].sprite = char_sprites["ENID"][7];
                    }
                    else if (Time.frameCount % 16 == 8)
                    {
                        chars["ENID"].sprite = char_sprites["ENID"][10];
                        chars["ENID"].transform.localScale = Do.Scale(chars["ENID"].transform.localScale, new Vector3(-1, 1, 1));
                    }
                    else if (Time.frameCount % 16 == 12)
                    {
                        chars["ENID"].sprite = char_sprites["ENID"][7];
                    }
                }
            }
        }


        // Both images share the 16-frame cycle and step through sprites 4, 5, 6 and 3. Their size
        // changes with the sprite: 575 tall at 0 and 12, 600 at 4. They flip once at 12.
        for (int i = 0; i < 2; i++)
        {
            int d = 16;
            if (Time.frameCount % d == 0)
            {
                dws[i].sprite = dw_sprites_1[i][4];
                dws[i].GetComponent<RectTransform>().sizeDelta = new Vector2(400.0f, 575.0f);
            }
            else if (Time.frameCount % d == 4)
            {
                dws[i].sprite = dw_sprites_1[i][5];
                dws[i].GetComponent<RectTransform>().sizeDelta = new Vector2(400, 600);
            }
            else if (Time.frameCount % d == 8)
            {
                dws[i].sprite = dw_sprites_1[i][6];
            }
            else if (Time.frameCount % d == 12)
            {
                dws[i].transform.localScale = Do.Scale(dws[i].transform.localScale, new Vector3(-1, 1, 1));
                dws[i].sprite = dw_sprites_1[i][3];
                dws[i].GetComponent<RectTransform>().sizeDelta = new Vector2(400.0f, 575.0f);
            }
        }
    }
}
