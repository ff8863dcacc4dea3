// Part of the stand-in for the Unity engine: UnityEngine.UI components (fields stored and read back; nothing is drawn).
using System;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public RectTransform rectTransform => GetComponent<RectTransform>();
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		float m_FillAmount = 1f;

		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
		public int fillOrigin { get; set; }
		public bool preserveAspect { get; set; }

		public float fillAmount
		{
			get => m_FillAmount;
			set => m_FillAmount = Mathf.Clamp01(value);
		}

		// the sprite's size in pixels, as the layout system sees it
		public float preferredWidth => sprite == null ? 0f : sprite.width_pixels;
		public float preferredHeight => sprite == null ? 0f : sprite.height_pixels;
	}

	public class Text : MaskableGraphic
	{
		// plain size estimate: each character is 0.55 em wide, each line 1.15 em high
		const float CharWidth = 0.55f;
		const float LineHeight = 1.15f;
		static readonly Regex RichTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

		string m_Text = "";

		public string text
		{
			get => m_Text;
			set => m_Text = value ?? "";
		}

		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; } = FontStyle.Normal;
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public float lineSpacing { get; set; } = 1f;

		string[] Lines()
		{
			string shown = RichTag.Replace(m_Text, "");   // rich text is on by default
			return shown.Replace("\r\n", "\n").Split('\n');
		}

		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in Lines())
					longest = Math.Max(longest, line.Length);
				return longest * fontSize * CharWidth;
			}
		}

		public float preferredHeight
		{
			get
			{
				float width = 0f;
				RectTransform rt = rectTransform;
				if (rt != null) width = rt.sizeDelta.x;
				int columns = width > 0f && fontSize > 0
					? Math.Max(1, (int)Math.Floor(width / (fontSize * CharWidth) + 1e-4))
					: int.MaxValue;
				int lines = 0;
				foreach (string line in Lines())
					lines += WrappedLines(line, columns);
				return lines * fontSize * LineHeight * lineSpacing;
			}
		}

		// greedy word wrap: words go on the line while they fit; a word longer than a line is split
		static int WrappedLines(string line, int columns)
		{
			if (line.Length <= columns) return 1;
			int count = 1;
			int used = 0;
			foreach (string word in line.Split(' '))
			{
				int len = word.Length;
				int need = used == 0 ? len : used + 1 + len;
				if (need <= columns)
				{
					used = need;
					continue;
				}
				if (used > 0)
				{
					count++;
					used = 0;
				}
				while (len > columns)
				{
					count++;
					len -= columns;
				}
				used = len;
			}
			return count;
		}
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }

		internal static ColorBlock defaultColorBlock => new ColorBlock
		{
			normalColor = new Color(1f, 1f, 1f, 1f),
			highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
			pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f),
			colorMultiplier = 1f,
			fadeDuration = 0.1f,
		};
	}

	public class Selectable : UIBehaviour
	{
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Scrollbar : Selectable
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Scrollbar horizontalScrollbar { get; set; }
		public Scrollbar verticalScrollbar { get; set; }

		// Unity stretches the viewport over the scroll view; the stand-in has no anchors, so it fits it here
		void LateUpdate()
		{
			if (viewport == null) return;
			Vector2 size = ((RectTransform)transform).sizeDelta, pivot = ((RectTransform)transform).pivot;
			viewport.sizeDelta = size;
			viewport.localPosition = new Vector3((viewport.pivot.x - pivot.x) * size.x, (viewport.pivot.y - pivot.y) * size.y);
		}

		// a drag by a screen delta moves the content vertically, kept within the viewport (no inertia)
		internal void Drag(Vector2 delta)
		{
			RectTransform view = viewport != null ? viewport : (RectTransform)transform;
			Vector3 p = content.localPosition;
			if (vertical) p.y = Mathf.Clamp(p.y + delta.y / content.parent.LossyScale().y, 0f, Mathf.Max(0f, content.sizeDelta.y - view.sizeDelta.y));
			content.localPosition = p;
		}
	}

	[RequireComponent(typeof(UnityEngine.Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic { get; set; } = true;
	}

	[RequireComponent(typeof(RectTransform))]
	public class RectMask2D : UIBehaviour
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }

		public FitMode horizontalFit { get; set; } = FitMode.Unconstrained;
		public FitMode verticalFit { get; set; } = FitMode.Unconstrained;

		public void SetLayoutHorizontal() => Fit(0, horizontalFit);
		public void SetLayoutVertical() => Fit(1, verticalFit);

		void LateUpdate()
		{
			SetLayoutHorizontal();
			SetLayoutVertical();
		}

		void Fit(int axis, FitMode mode)
		{
			if (mode == FitMode.Unconstrained) return;
			RectTransform rt = GetComponent<RectTransform>();
			if (rt == null) return;
			float size = 0f;   // MinSize: Text and Image have a minimum size of 0
			if (mode == FitMode.PreferredSize)
			{
				foreach (Graphic g in GetComponents<Graphic>())
				{
					if (!g.enabled) continue;
					if (g is Text t) size = Math.Max(size, axis == 0 ? t.preferredWidth : t.preferredHeight);
					else if (g is Image i) size = Math.Max(size, axis == 0 ? i.preferredWidth : i.preferredHeight);
				}
			}
			Vector2 sd = rt.sizeDelta;
			if (axis == 0) sd.x = size; else sd.y = size;
			rt.sizeDelta = sd;
		}
	}
}

namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
	}
}
