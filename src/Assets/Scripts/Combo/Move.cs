using System.Collections.Generic;

public class Move
{
	// Same order as TouchInput.TouchType; BOMB names a move that must not be touched.
	public const int TAP = 0;
	public const int RIGHT = 1;
	public const int LEFT = 2;
	public const int DOWN = 3;
	public const int UP = 4;
	public const int BOMB = 5;

	public enum Mod { Bomb, Double, Triple, Flip, Missing }

	public enum Type { Tap, Right, Left, Down, Up }

	public int type;
	public List<Mod> mods = new List<Mod>();

	public Move(int type)
	{
		this.type = type;
	}

	public Move(Type type) : this((int)type)
	{
	}
}
