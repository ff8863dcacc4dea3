using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITextBox : MonoBehaviour {

	public Text text;
	public bool fit;
	public Vector2 padding;

	static string[] font_names = {
		"Av", "Av-O", "Av-Black", "Av-BlackO", "Av-Heavy", "Av-HeavyO", "Av-Light", "Av-LightO", "Lakefont"
	};
	static Dictionary<string, Font> fonts;

	void Update () {
		if (fit)
			Fit();
	}

	void Fit () {
		ContentSizeFitter fitter = text.GetComponent<ContentSizeFitter>();
		if (fitter != null) {
			fitter.SetLayoutHorizontal();
			fitter.SetLayoutVertical();
		}
		GetComponent<RectTransform>().sizeDelta = text.GetComponent<RectTransform>().sizeDelta + padding;
	}

	public static UITextBox New (Transform parent, string text, float width, float height, int size,
		string font = "Av", FontStyle style = FontStyle.Normal, TextAnchor alignment = TextAnchor.MiddleCenter,
		Color? color = null, Color? bg_color = null,
		ContentSizeFitter.FitMode? fit_width = null, ContentSizeFitter.FitMode? fit_height = null,
		bool fit = false, Vector2 padding = default(Vector2)) {

		Image bg = Do.CreateImage(parent, width, height);
		if (bg_color != null)
			bg.color = (Color)bg_color;
		UITextBox box = bg.gameObject.AddComponent<UITextBox>();
		box.text = NewText(bg.transform, text, width, height, size, font, style, alignment, color, fit_width, fit_height);
		box.fit = fit;
		box.padding = padding;
		if (fit)
			box.Fit();
		return box;
	}

	// anchor / alignment, color / fc and fit_height / height_fit are the same settings under two names.
	public static Text NewText (Transform parent, string text, float width, float height, int size,
		string font = "Av", FontStyle style = FontStyle.Normal, TextAnchor anchor = TextAnchor.MiddleCenter,
		Color? color = null, ContentSizeFitter.FitMode? fit_width = null, ContentSizeFitter.FitMode? fit_height = null,
		TextAnchor? alignment = null, Color? fc = null, ContentSizeFitter.FitMode? height_fit = null) {

		Text t = new GameObject().AddComponent<Text>();
		t.transform.SetParent(parent, false);
		t.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
		t.text = text;
		t.fontSize = size;
		t.font = GetFont(font);
		t.fontStyle = style;
		t.alignment = alignment ?? anchor;
		t.color = fc ?? color ?? Color.white;

		ContentSizeFitter.FitMode? vertical_fit = fit_height ?? height_fit;
		if (fit_width != null || vertical_fit != null) {
			ContentSizeFitter fitter = t.gameObject.AddComponent<ContentSizeFitter>();
			if (fit_width != null)
				fitter.horizontalFit = (ContentSizeFitter.FitMode)fit_width;
			if (vertical_fit != null)
				fitter.verticalFit = (ContentSizeFitter.FitMode)vertical_fit;
			fitter.SetLayoutHorizontal();
			fitter.SetLayoutVertical();
		}
		return t;
	}

	// Font names are matched whatever their case ("lakefont", "av-blackO").
	static Font GetFont (string name) {
		if (fonts == null) {
			fonts = new Dictionary<string, Font>(StringComparer.OrdinalIgnoreCase);
			foreach (string font_name in font_names)
				fonts[font_name] = new Font(font_name);
		}
		return fonts[name];
	}
}
