/*
 * Uses the same cursor scheme over a growable List. Items can be added or removed directly through
 * list, so the cursor may point past the end until Next resets it, and Current throws while it
 * does.
 */
using UnityEngine;
using System.Collections.Generic;

public class RollingList<T> {
    
	public List<T> list;
	int current;

	public RollingList()
	{
		list = new List<T>();
	}

	public void Next() {
		current ++;
		// On an empty list the cursor goes to 1 and back to 0, so Next never throws but Current
		// does.
		if (current >= list.Count || current < 0)
			current = 0;
	}

    public int Count
    {
        get { return list.Count; }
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
        return Do.Mod((current + offset), list.Count);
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
