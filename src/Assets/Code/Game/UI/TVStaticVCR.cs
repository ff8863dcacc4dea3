/*
 * Draws a static overlay of four horizontal bands that drift up and down, each carrying a swoosh
 * image. Awake gives the bands colour and direction motions and parents one swoosh to each band.
 * Update keeps the bands roughly between y 0 and 500 and, in move_mode, now and then relaunches a
 * swoosh from the right.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TVStaticVCR : MonoBehaviour
{
	public static Color blue = new Color(0.1f, 0f, 0.8f);
	public static Color purple = new Color(0.25f, 0f, 0.8f);

	const int NUM_LINES = 4;

	List<Image> scan_lines;

	List<Image> move_lines;

	public bool move_mode = false;

	void Awake()
	{
		transform.localScale = Do.ScaleProportion(transform.localScale);
		scan_lines = new List<Image>();
		for (int i = 0; i < NUM_LINES; i++)
		{
			scan_lines.Add(Do.CreateImage(transform, 1472f, i));
			MotionColorTarget.AddTo(scan_lines[i].gameObject, blue, 0.1f, 1f);
			// Direction PI/2 with a speed from -10 to 10, so each band starts moving up or down at
			// a random rate.
			MotionPosDir.AddTo(scan_lines[i].gameObject, Mathf.PI / 2, Random.Range(-10f, 10f), 1f, -1);
		}

		move_lines = new List<Image>();
		for (int i = 0; i < NUM_LINES; i++)
		{
			move_lines.Add(Do.CreateImage(scan_lines[i].transform, LoadSprites.Load(LoadSprites.UIMODE, "tv static swoosh"), 1000f, 50f));
			MotionPosTarget.AddTo(move_lines[i].gameObject, new Vector3(-1772f, 0f), 0.1f, true, false, false);
		}
	}

	void Update()
	{
		for (int i = 0; i < NUM_LINES; i++)
		{
			// Above 500 the new speed is negative and below 0 it is positive, turning bands back
			// into range; inside the range there is a 10% chance per frame of a fresh random
			// speed.
			if (scan_lines[i].transform.localPosition.y > 500f)
			{
				scan_lines[i].GetComponent<MotionPosDir>().SetSpeed(Random.Range(-10f, 0f));
			}
			else if (scan_lines[i].transform.localPosition.y < 0f)
			{
				scan_lines[i].GetComponent<MotionPosDir>().SetSpeed(Random.Range(0f, 10f));
			}
			else if (Random.Range(0f, 1f) > 0.9f)
			{
				scan_lines[i].GetComponent<MotionPosDir>().SetSpeed(Random.Range(-10f, 10f));
			}
		}

		if (move_mode)
		{
			if (Random.Range(0f, 1f) > 0.9f)
			{
				// Both lists hold NUM_LINES entries, so rand also picks the swoosh's own parent
				// band, whose colour it copies.
				int rand = Random.Range(0, move_lines.Count);
				move_lines[rand].transform.localPosition = new Vector3(1472f, 0f);
				move_lines[rand].color = Do.Adjust(scan_lines[rand].color, null, null, null, Random.Range(0.5f, 1f));
				move_lines[rand].transform.localScale = new Vector3(Random.Range(1f, 1.5f), Random.Range(0.3f, 1f));
			}
		}
	}

	public void SetColor(Color color)
	{
		// Scan lines ease toward the colour through their MotionColorTarget, while swooshes switch
		// at once.
		for (int i = 0; i < scan_lines.Count; i++)
		{
			scan_lines[i].GetComponent<MotionColorTarget>().SetTarget(color);
		}
		for (int i = 0; i < move_lines.Count; i++)
		{
			move_lines[i].color = color;
		}
	}

	public void SetTempColor(Color color)
	{
		for (int i = 0; i < scan_lines.Count; i++)
		{
			// Writes colours directly and leaves each MotionColorTarget target as it was.
			scan_lines[i].color = color;
		}
		for (int i = 0; i < move_lines.Count; i++)
		{
			move_lines[i].color = color;
		}
	}
}
