/*
 * Builds a round toggle button with a background, a foreground disc and an icon, recoloured for
 * its on and off states. Each click flips the stored state and passes it to the supplied callback,
 * which also runs once while AddTo builds the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MuteButton : MonoBehaviour {

	public bool btn_active;
	public Image bg, fg, icon;
	public UnityEngine.Events.UnityAction<bool> setAction;

	public static MuteButton AddTo(GameObject g_o, Sprite icon, bool active, UnityEngine.Events.UnityAction<bool> setAction) {
		var mb = g_o.AddComponent<MuteButton>();
		mb.bg = g_o.AddComponent<Image>();
		mb.bg.sprite = LoadSprites.Load(LoadSprites.UIALL, "button bg");
		mb.GetComponent<RectTransform>().sizeDelta = new Vector2(330f, 330f);
		mb.fg = Do.CreateImage(mb.transform, LoadSprites.Load(LoadSprites.UIALL, "button bg"), 300f, 300f);
		mb.icon = Do.CreateImage(mb.transform, icon, 250f, 250f);
		MotionPosTarget.AddTo(mb.icon.gameObject, Vector3.zero, 0.3f);
		mb.setAction = setAction;
		mb.gameObject.AddComponent<Button>().onClick.AddListener(mb.Toggle);
		// Sets the starting colours and calls setAction with the initial value during creation.
		mb.SetActive(active);
		return mb;
	}

	public void SetActive(bool active) {
		btn_active = active;
		if ( active ) {
			bg.color = Do.GetColor("BBF0FEFF");
			fg.color = Do.GetColor("22B6FFFF");
			icon.color = Do.GetColor("DFF6FFFF");
		} else {
			bg.color = Do.GetColor("BBF0FEFF");
			fg.color = Do.GetColor("5E23B6FF");
			icon.color = Do.GetColor("28007AFF");
		}
		// Moves the icon down on every state change, away from the zero target its MotionPosTarget
		// was given in AddTo.
		icon.transform.localPosition = new Vector3(0,-25);
		setAction(active);
	}

	public void Toggle() {
		SetActive(!btn_active);
	}
}
