using UnityEngine;

public class SpriteChar : MonoBehaviour
{
	public enum Type
	{
		Hero,
		Opponent
	}

	public static float bounce_mult = 0.05f;
	static float scale = 1.5f;

	static float[] move_scales = new float[] { 0.85f, 0.92f, 0.92f, 0.8f, 1.15f };
	static float combo_scale = 1.25f;

	public Type type;
	public int field_index;
	public Character character;

	public MotionPosTarget pos_target;
	public MotionPosJumpTo jump_to;
	MotionScaleTarget scale_target;
	public MotionScaleCycle bounce;

	public static SpriteChar NewChar(Character character, int field_index, Type type)
	{
		SpriteRenderer sr = Do.CreateSpriteRenderer();
		sr.name = character.id;
		sr.sortingOrder = World.CharOrder(field_index);

		SpriteChar c = sr.gameObject.AddComponent<SpriteChar>();
		c.character = character;
		c.field_index = field_index;
		c.type = type;

		SpriteData.AddTo(sr.gameObject, Do.GetSprites("Characters/" + character.id));
		sr.gameObject.AddComponent<SpriteAnimation>();
		Do.SetSpriteIndex(sr, 0);

		c.ResetScale();
		Vector3 slot = new Vector3(c.mult() * Game.char_spacing_x[field_index], Game.char_y + Game.char_spacing_y[field_index]);
		Do.SetPosition(c, slot);

		c.pos_target = MotionPosTarget.AddTo(sr.gameObject, slot, 0.2f, true);
		c.jump_to = MotionPosJumpTo.AddTo(sr.gameObject);
		c.scale_target = MotionScaleTarget.AddTo(sr.gameObject, sr.transform.localScale, 0.2f, 1f, true);
		c.scale_target.y_only = true;	// worlds mirror x themselves
		c.bounce = MotionScaleCycle.AddTo(sr.gameObject, 0f, bounce_mult, 2f / 3f);

		return c;
	}

	public static Type Not(Type type)
	{
		return type == Type.Hero ? Type.Opponent : Type.Hero;
	}

	public float mult()
	{
		return type == Type.Hero ? -1f : 1f;
	}

	public void MoveScale(int move_type)
	{
		float y = move_type < 0 ? combo_scale : move_scales[move_type];
		transform.localScale = new Vector3(transform.localScale.x, scale_target.target.y * y, transform.localScale.z);
	}

	public void ResetScale()
	{
		transform.localScale = new Vector3(mult() * scale, scale, 1f);
	}

	public void DisableMotionPos()
	{
		pos_target.enabled = false;
	}
}
