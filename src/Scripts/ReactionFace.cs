/*
 * Draws a circular badge with a reaction face and tints its front disc by rating. Set picks the
 * face frame and moves the face and disc down from their motion targets.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReactionFace : MonoBehaviour {

	Image back, front, face;
	float size = 200;

	void Awake() {
		name = "reaction face";
		back = gameObject.AddComponent<Image>();
		back.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
		back.sprite = LoadSprites.Load(LoadSprites.UIALL, "circle");
		back.color = Do.GetColor("000829");
		front = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "circle"), size - 15f, size - 15f);
		MotionPosTarget.AddTo(front.gameObject, new Vector3(0, 10), 0.1f);
		face = Do.CreateImage(front.transform, size, size * 0.8f);
		SpriteData.AddTo(face.gameObject, LoadSprites.Load(LoadSprites.UIMODE, "reaction_", ScoreData.score_mults.Length, 0));
		MotionPosTarget.AddTo(face.gameObject, new Vector3(0,20), 0.1f);
	}

	public void Set(int rating) {
		// Frames run in reverse order of rating: with four speed ratings, rating 1 shows frame 3.
		Do.SetSpriteIndex(face, Game.speed_ratings.Length - rating);
		face.transform.localPosition = new Vector3(0, -10);
		front.transform.localPosition = new Vector3(0, -15);
		front.color = Game.rating_colors[rating];
	}
}
