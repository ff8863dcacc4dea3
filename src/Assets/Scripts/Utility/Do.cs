using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Do {

	// adds: Motion components pass deltas here
	public static void SetPosition(this Transform transform, float x, float y)
	{
		transform.localPosition += new Vector3(ScaleProportion(x), y, 0f);
	}

	public static void SetPosition(this Component component, float x, float y,
		bool relative = false, bool proportional = true)
	{
		SetPosition(component.gameObject, x, y, relative, proportional);
	}

	public static void SetPosition(this Component component, Vector3 position,
		bool relative = false, bool proportional = true)
	{
		SetPosition(component.gameObject, position.x, position.y, relative, proportional);
	}

	// proportional: x is given on the reference screen and scaled by the screen's proportion;
	// GetPosition gives it back unscaled.
	public static void SetPosition(this GameObject g_o, float x, float y,
		bool relative = false, bool proportional = true)
	{
		if (proportional)
			x = ScaleProportion(x);
		Vector3 pos = g_o.transform.localPosition;
		if (relative)
			g_o.transform.localPosition = new Vector3(pos.x + x, pos.y + y, pos.z);
		else
			g_o.transform.localPosition = new Vector3(x, y, pos.z);
	}

	public static Vector3 GetPosition(this Component component)
	{
		return GetPosition(component.gameObject);
	}

	public static Vector3 GetPosition(this GameObject g_o)
	{
		Vector3 pos = g_o.transform.localPosition;
		return new Vector3(pos.x / Proportion(), pos.y, pos.z);
	}

	public static Image CreateImage(Transform parent, float width, float height)
	{
		Image image = new GameObject().AddComponent<Image>();
		image.transform.SetParent(parent, false);
		image.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
		return image;
	}

	public static Image CreateImage(Transform parent, Sprite sprite, float width, float height)
	{
		Image image = CreateImage(parent, width, height);
		image.sprite = sprite;
		return image;
	}

	public static Image CreateImage(Transform parent, Color color, float width, float height)
	{
		Image image = CreateImage(parent, width, height);
		image.color = color;
		return image;
	}

	public static SpriteRenderer CreateSpriteRenderer()
	{
		return new GameObject().AddComponent<SpriteRenderer>();
	}

	public static SpriteRenderer CreateSpriteRenderer(Sprite sprite)
	{
		SpriteRenderer sr = CreateSpriteRenderer();
		sr.sprite = sprite;
		return sr;
	}

	public static SpriteRenderer CreateSpriteRenderer(Transform parent)
	{
		SpriteRenderer sr = CreateSpriteRenderer();
		sr.transform.SetParent(parent, false);
		return sr;
	}

	public static SpriteRenderer CreateSpriteRenderer(Transform parent, Sprite sprite)
	{
		SpriteRenderer sr = CreateSpriteRenderer(parent);
		sr.sprite = sprite;
		return sr;
	}

	public static T CreatePrefab<T>(Transform parent) where T : Component
	{
		GameObject g_o = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/" + typeof(T).Name) as GameObject);
		g_o.transform.SetParent(parent, false);
		return g_o.GetComponent<T>();
	}

	public static Sprite GetSprite(string path)
	{
		return Resources.Load<Sprite>("Images/" + path);
	}

	public static Sprite GetSprite(string path, int index)
	{
		return GetSprites(path)[index];
	}

	public static Sprite[] GetSprites(string path)
	{
		return Resources.LoadAll<Sprite>("Images/" + path);
	}

	// Shows frame index of the object's SpriteData; -1 (Animation.DO_NOTHING) hides a SpriteRenderer until a frame is set again.
	public static void SetSpriteIndex(Component component, int index, bool stop_animation = false)
	{
		SetSpriteIndex(component.gameObject, index, stop_animation);
	}

	public static void SetSpriteIndex(GameObject g_o, int index, bool stop_animation = false)
	{
		if (stop_animation && g_o.GetComponent<SpriteAnimation>() != null)
			g_o.GetComponent<SpriteAnimation>().EndAnimation();

		SpriteRenderer sr = g_o.GetComponent<SpriteRenderer>();
		SpriteData data = g_o.GetComponent<SpriteData>();
		if (index == Animation.DO_NOTHING)
		{
			if (sr != null)
				sr.enabled = false;
			if (data != null)
				data.index = index;
			return;
		}

		if (sr != null && data.index == Animation.DO_NOTHING)
			sr.enabled = true;
		data.index = index;
		if (sr != null)
			sr.sprite = data.sprites[index];
		else
			g_o.GetComponent<Image>().sprite = data.sprites[index];
	}

	public static void SetSpriteAnimation(this GameObject g_o, List<int> indexes, float fps = 6f,
		bool loop = true, bool append = false)
	{
		SpriteAnimation animation = g_o.GetComponent<SpriteAnimation>();
		if (animation == null)
			animation = g_o.AddComponent<SpriteAnimation>();
		animation.SetAnimation(indexes, fps, loop, append);
	}

	// Backgrounds are drawn for a screen scale_height (1792) high: scale them up to the 2592 screen.
	public static void SetBGScale(Component component, bool mirror_x = false, bool mirror_y = false,
		bool proportional = true)
	{
		SetBGScale(component.gameObject, mirror_x, mirror_y, proportional);
	}

	public static void SetBGScale(GameObject g_o, bool mirror_x = false, bool mirror_y = false,
		bool proportional = true)
	{
		float scale = 2592f / 1792f;
		g_o.transform.localScale = new Vector3(
			(proportional ? ScaleProportion(scale) : scale) * (mirror_x ? -1f : 1f),
			scale * (mirror_y ? -1f : 1f),
			1f);
	}

	static float Proportion()
	{
		return ((float)Screen.width / Screen.height) / (1472f / 2592f);
	}

	public static float ScaleProportion(float x)
	{
		return x * Proportion();
	}

	public static Vector3 ScaleProportion(Vector3 v)
	{
		return new Vector3(v.x * Proportion(), v.y, v.z);
	}

	public static Vector3 ScaleOppositeProportion(Vector3 v)
	{
		return new Vector3(v.x / Proportion(), v.y, v.z);
	}

	public static Vector3 Scale(Vector3 a, Vector3 b)
	{
		return Vector3.Scale(a, b);
	}

	public static Color GetColor(string hex)
	{
		float r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
		float g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
		float b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
		float a = 1f;
		if (hex.Length >= 8)
			a = int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f;
		return new Color(r, g, b, a);
	}

	public static Color SetBrightness(Color color, float amount)
	{
		if (amount > 0)
			return new Color(
				color.r + (1f - color.r) * amount,
				color.g + (1f - color.g) * amount,
				color.b + (1f - color.b) * amount,
				color.a);
		return new Color(
			color.r * (1f + amount),
			color.g * (1f + amount),
			color.b * (1f + amount),
			color.a);
	}

	public static Color Adjust(Color color, float? r, float? g, float? b, float? a)
	{
		return new Color(r ?? color.r, g ?? color.g, b ?? color.b, a ?? color.a);
	}

	public static void SetColor(this GameObject g_o, Color color)
	{
		if (g_o.GetComponent<SpriteRenderer>() != null)
			g_o.GetComponent<SpriteRenderer>().color = color;
		else if (g_o.GetComponent<Image>() != null)
			g_o.GetComponent<Image>().color = color;
		else if (g_o.GetComponent<Text>() != null)
			g_o.GetComponent<Text>().color = color;
	}

	public static bool Near(float a, float b, float range)
	{
		return Mathf.Abs(a - b) <= range;
	}

	public static bool Near(Vector3 a, Vector3 b, float range)
	{
		return Vector3.Distance(a, b) <= range;
	}

	public static int Mod(int a, int n)
	{
		return ((a % n) + n) % n;
	}

	public static int Next(int current, int n)
	{
		return Mod(current + 1, n);
	}

	public static bool Counter(ref int count)
	{
		if (count < 0)
			return true;
		if (count > 0)
		{
			count--;
			return true;
		}
		return false;
	}

	public static bool Timer(ref int time, int period)
	{
		time++;
		if (time >= period)
		{
			time = 0;
			return true;
		}
		return false;
	}

	public static float Bounds(float value, float min, float max)
	{
		return Mathf.Clamp(value, min, max);
	}

	public static T Reduce<T>(Func<T, T, T> f, T[] values, T seed, int start, int end)
	{
		T result = seed;
		for (int i = start; i < end; i++)
			result = f(result, values[i]);
		return result;
	}

	public static T Get<T>(List<T> list, int index)
	{
		if (index < 0)
			return list[list.Count + index];
		return list[index];
	}

	public static void DestroyList<T>(List<T> list) where T : Component
	{
		foreach (T item in list)
			UnityEngine.Object.Destroy(item.gameObject);
		list.Clear();
	}

	public static void DestroyArray<T>(T[] array) where T : Component
	{
		foreach (T item in array)
			UnityEngine.Object.Destroy(item.gameObject);
	}
}
