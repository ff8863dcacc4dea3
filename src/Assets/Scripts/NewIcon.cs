/*
 * Creates a blue "new" badge at (x, y) under the given transform. The badge shows the localized
 * "new" string in white and is uniformly scaled by size, 0.8 by default. A MotionScaleCycle makes
 * it pulse continuously.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewIcon {
    public NewIcon () { }

    public static Image New (Transform canvas, float x, float y, float size = .8f) {
        Image icon = Do.CreateImage (canvas.transform, LoadSprites.Load (LoadSprites.UIALL, "skewed box"), 200, 100);

        icon.color = Color.blue;
        icon.transform.localPosition = new Vector3 (x, y);

        icon.transform.localScale = new Vector3 (size, size);

        MotionScaleCycle.AddTo (icon.gameObject, 0.1f, 0.1f, 1f, 0f, false);

        UITextBox.NewText(icon.transform, Data.Instance.Text.misc["new"], 200, 100,
            60, "Av-BlackO", FontStyle.Normal, TextAnchor.MiddleCenter, Color.white);

        return icon;
    }
}
