/*
 * Runs a modal choice screen: a full-screen backdrop, a prompt box with a lens flare, and up to
 * three skewed buttons. Awake builds everything once, placing two buttons side by side and one
 * below them. Reset fills the prompt and buttons each time the menu is shown, moves them off
 * screen so they move back to their targets, and brings the menu to the front. Update keeps the
 * prompt background and flare matched to the prompt's current size.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChoiceMenu:MonoBehaviour {
    private Image bg;
    public Image prompt_bg;
    public UITextBox prompt;
    public List<SkewedButton> options;
    
    void Awake(){
        // A nested Canvas with its own GraphicRaycaster lets the buttons on this object receive
        // clicks.
        gameObject.AddComponent<Canvas>();
        gameObject.AddComponent<GraphicRaycaster>();
        bg = gameObject.AddComponent<Image>();
        bg.GetComponent<RectTransform>().sizeDelta = new Vector2(2592f, 2592f);
        bg.color = Do.GetColor("01031CFF");

        prompt_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "skewed box"), 1250f, 200f);
        prompt_bg.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0);
        prompt_bg.color = Do.GetColor("0D0056FE");
        MotionPosTarget.AddTo(prompt_bg.gameObject, new Vector3(-25f, -100f), 0.15f);
        
        prompt = UITextBox.New(transform, string.Empty, 1100f, 400f, 85, "Av", color: Do.GetColor("030028FE"), alignment: TextAnchor.UpperCenter);
        prompt.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0);
        prompt.GetComponent<Image>().sprite = LoadSprites.Load(LoadSprites.UIALL, "skewed box");
        MotionPosTarget.AddTo(prompt.gameObject, Vector3.zero, 0.7f);
        
        MotionLensFlare flare = MotionLensFlare.AddTo(prompt.gameObject, new Vector3(0f, 400f), new Vector3(400f, 0f), 400f);
        flare.fade = 0.9f;
        
        options = new List<SkewedButton>();
        // Fixed at three buttons; Reset needs options_info to have no more than three entries.
        for (int i = 0; i < 3; i++) {
            options.Add(new GameObject().AddComponent<SkewedButton>().Init(transform, Color.white, false, string.Empty));
            options[i].transform.localScale = new Vector3(0.8f, 0.8f);
            options[i].GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1f);
            MotionPosTarget.AddTo(options[i].gameObject, Vector3.zero, 0.4f).proportional = false;
            options[i].GetComponent<MotionPosTarget>().drift = 100f;
        }
        options[0].GetComponent<MotionPosTarget>().target = new Vector3(-312.5f, -50f);
        options[1].GetComponent<MotionPosTarget>().target = new Vector3(312.5f, -50f);
        options[2].GetComponent<MotionPosTarget>().target = new Vector3(0f, -485f);
        
        // Button actions receive this MotionActive component when clicked.
        gameObject.AddComponent<MotionActive>();
    }
    
    void Update() {
        // The box follows the prompt's size plus 70 by 10 of padding, e.g. a 1100 by 400 prompt
        // gives a 1170 by 410 box; it is recomputed every frame because the prompt text can change
        // size.
        prompt_bg.GetComponent<RectTransform>().sizeDelta = prompt.GetComponent<RectTransform>().sizeDelta + new Vector2(70f, 10f);
        prompt.GetComponent<MotionLensFlare>().flare.GetComponent<MotionPosTarget>().target = prompt_bg.GetComponent<RectTransform>().sizeDelta - new Vector2(140f, 10f);
        prompt.GetComponent<MotionLensFlare>().flare.GetComponent<MotionPosTarget>().target.Scale(new Vector3(0.5f, 1f, 1f));   
    }
    
    public void Reset(string prompt, List<KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>> options_info, List<Color> colors = null) {
        prompt_bg.transform.localPosition = new Vector3(-50f, 100f);
        this.prompt.text.text = prompt;
        this.prompt.transform.localPosition = new Vector3(0f, 300f);
        this.prompt.GetComponent<MotionLensFlare>().StartOver();

        for (int i = 0; i < options_info.Count; i++) {
            string    name = options_info[i].Key;
            UnityEngine.Events.UnityAction<MotionActive> action = options_info[i].Value;
            options[i].gameObject.SetActive(true);
            options[i].text.text = name;
            // Clearing listeners first stops handlers from earlier Reset calls from firing as
            // well.
            options[i].GetComponent<Button>().onClick.RemoveAllListeners();
            // Captures the per-iteration local action rather than i, so each button calls its own
            // entry.
            options[i].GetComponent<Button>().onClick.AddListener(() => { action(this.GetComponent<MotionActive>()); });
            options[i].transform.localPosition = new Vector3(-1472f, -864f);
            if (colors != null && i < colors.Count) { options[i].SetColor(colors[i]); }
            else { options[i].SetColor(new Color[] { Do.GetColor("FF0D58FF"), Do.GetColor("536CB0FF"), Color.white }[i]); }
        }
        // Hides buttons beyond the number of options given.
        for (int i = options_info.Count; i < options.Count; i++) { options[i].gameObject.SetActive(false); }
        // Makes the menu the last child, so it draws over its sibling UI.
        transform.SetAsLastSibling();
    }

    public static ChoiceMenu New(Transform canvas) {
        ChoiceMenu menu = new GameObject().AddComponent<ChoiceMenu>();
        menu.transform.SetParent(canvas, false);
        return menu;
    }
}
