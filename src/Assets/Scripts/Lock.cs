/*
 * Overlays a lock image and a centred description of what an Unlock requires. Set fills in the
 * text and hides both parts once the unlock is achieved. New lays them out for a given area: the
 * lock sits a quarter of the height above the centre and the text a quarter below it, 80% as wide
 * and half as tall as the area. A width of 0 deactivates the description when the lock is created.
 */
using UnityEngine;
using UnityEngine.UI;

public class Lock : MonoBehaviour {
    public Image loc;
    public Text desc;

    void Awake () {
        loc = Do.CreateImage (this.transform, LoadSprites.Load (LoadSprites.UIMODE, "lock"), 100, 125);
        desc = UITextBox.NewText (this.transform, "", 800, 400,
             60, "Av-O", FontStyle.Normal, TextAnchor.MiddleCenter, Color.white);
       
    } 

    /// <summary>
    /// The text is always refreshed, even when the lock is then hidden, so a later Show displays
    /// current text.
    /// </summary>
    public void Set(Unlock unlock) {
        desc.text = unlock.KeyLongDescription ();
        if (unlock.Unlocked ()) {
            Hide ();
        } else {
            Show ();
        }
    }

    void Hide () {
        this.loc.enabled = false;
        desc.gameObject.SetActive (false);
    }
    void Show () {
        this.loc.enabled = true;
        desc.gameObject.SetActive (true);
    }

    public static Lock New (Transform canvs, float width = 0, float height = 0) {

        Lock lc = new GameObject ().AddComponent<Lock> ();
        lc.transform.SetParent (canvs, false);

        lc.loc.transform.localPosition = new Vector3 (0, height / 4);

        if (width == 0) {
            lc.desc.gameObject.SetActive (false);
        } else {
            lc.desc.GetComponent<RectTransform> ().sizeDelta = new Vector2 (width * .8f, height / 2);
            lc.desc.transform.localPosition = new Vector3 (0, -height / 4);
        }

        return lc;
    }
}
