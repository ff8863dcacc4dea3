/*
 * Fixed-size array with a cursor. Next advances the cursor and wraps it to 0, and Offset,
 * SetOffset and OffsetIndex address slots relative to the cursor through Do.Mod with the length.
 * For example, cursor 3 of 4 with offset 2 gives Do.Mod(5, 4).
 */
using UnityEngine;

public class RollingArray<T> {
    
	public T[] list;
	int current;

	public RollingArray(int size)
	{
		list = new T[size];
	}

	public void Next() {
		current ++;
		// Also resets a cursor that has gone negative; with size 0 Next leaves it at 0, but
		// Current throws.
		if (current >= list.Length || current < 0)
			current = 0;
	}

    public int Count
    {
        get { return list.Length; }
    }

	public T Current {
		get { return list [current]; }
	}

    public int CurrentIndex
    {
        get { return current; }
    }

    public T Offset(int offset)
    {
        return list[OffsetIdx(offset)];
    }

    private int OffsetIdx(int offset)
    {
        return Do.Mod((current + offset), list.Length);
    }

    public void SetOffset(int offset, T value)
    {
        list[OffsetIdx(offset)] = value;
    }

    public int OffsetIndex(int offset)
    {
        return Do.Mod(current + offset, Count);
    }

}
