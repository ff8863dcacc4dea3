/*
 * Shows a "no tap" warning icon that blinks twice and then stays visible. count is -1 while
 * hidden. Show sets it to 0, and Update raises it by one each frame. The check runs before the
 * increment, so on the second and fourth frames after Show the icon is transparent, on the third
 * and fifth it is opaque, and after that it stays white until Hide. Show also resets the position
 * to (-200, 250), and MotionPosTarget is given (-250, 300) as its target.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoTapIcon :  MonoBehaviour {
    private Image image;

    private int count = -1;

    public NoTapIcon () {
    }

    void Awake () {
        this.name = "No Tap Icon";
        image = this.gameObject.AddComponent<Image>();
        this.GetComponent <RectTransform>().sizeDelta = new Vector2 (180, 210);

        image.sprite = LoadSprites.Load (LoadSprites.UIMODE, "no_tap");

        MotionPosTarget.AddTo(this.gameObject, new Vector3 (-250, 300), 0.5f, true).proportional = false;
        MotionScaleCycle.AddTo(this.gameObject, 0.1f, 0.1f, 1f, 0f, false);

        // The icon starts hidden, and only Show makes it visible.
        image.enabled = false;
    }

    public void Show () {
        count = 0;
        image.enabled = true;
        this.transform.localPosition = new Vector3(-200, 250);
        image.color = Color.white;
    }

    public void Hide () {
        count = -1;
        image.enabled = false;
    }
	
    void Update () {
        if (count == 1 || count == 3) {
            image.color = new Color (1f, 1f, 1f, 0);
        } else if (count == 2 || count == 4) {
            image.color = Color.white;
        }

        if (count > -1) {
            count++;
        }
    }
}
