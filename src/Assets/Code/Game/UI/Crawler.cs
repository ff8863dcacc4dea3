/*
 * Runs a sideways text ticker. Awake builds five text items, parks them far to the left and puts
 * one in view. Update slides every item left each frame and, once the current item has moved far
 * enough, hands off to the next item in the ring. That item gets the string last passed to SetText
 * and is placed just past the right side. SetVisible only retargets the scale and colour motions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class Crawler : MonoBehaviour {
	public List<Text> crawlers = new List<Text>();
	static int total = 5;
	int index = 0;
	string next_text;

	/// <summary>
	/// Successor of index in the ring of total items; index 4 wraps to 0.
	/// </summary>
	int next
	{
		get
		{
			if (index < (total - 1))
			{
				return index + 1;
			}
			else
			{
				return 0;
			}
		}
	}

	void Update()
	{
		for (int i = 0; i < crawlers.Count; i++)
		{
			crawlers[i].transform.localPosition += new Vector3(-4f, 0f);
		}
		// Hands off once the current item's x drops below 1472 minus its scaled width minus 100; a
		// 1000-wide item at scale 1 hands off below x 372.
		if (Do.GetPosition(crawlers[index]).x < (1472f - (crawlers[index].GetComponent<RectTransform>().sizeDelta.x * crawlers[index].transform.localScale.x) - 100f))
		{
			index = next;
			crawlers[index].text = next_text;
			// The new item starts at x 1572, 100 past the 1472 edge used in the check above.
			Do.SetPosition(crawlers[index], 1472f + 100f, 25f);
		}
	}

	public void SetVisible(bool visible)
    {
		if (visible)
        {
			GetComponent<MotionScaleTarget>().target = Vector3.one;
			for (int i = 0; i < crawlers.Count; i++)
			{
				crawlers[i].GetComponent<MotionColorTarget>().SetTarget(
					Color.white
					);
			}
		}
		else
        {
			GetComponent<MotionScaleTarget>().target = new Vector3(1f, 0.5f);
			for (int i = 0; i < crawlers.Count; i++)
			{
				crawlers[i].GetComponent<MotionColorTarget>().SetTarget(
					new Color(1f, 1f, 1f, 0f)
					);
			}
		}
    }

	public void SetText(string text)
    {
		next_text = text;
    }

	void Awake()
	{
		for (int i = 0; i < total; i++)
		{
			crawlers.Add(
				UITextBox.NewText(transform, "", 1000f, 100f, 40, "Av-Heavy", FontStyle.Normal, TextAnchor.MiddleCenter,
				new Color(1f, 1f, 1f, 0.9f),
				ContentSizeFitter.FitMode.PreferredSize)
				);
			crawlers[i].transform.localPosition = new Vector3(-5184f, 25f);
		}
		crawlers[0].transform.localPosition = new Vector3(756f, 25f);
	}

	public static Text NewCrawler(Transform parent)
	{
		Text item = (GameObject.Instantiate(Resources.Load("Prefabs/TickerText")) as GameObject).GetComponent<Text>();
		item.transform.SetParent(parent, false);
		return item;
	}
}
