using System;
using System.Collections.Generic;

// A change runs the old state's exit, then the new state's init, each every frame until it returns true.
public class State<T> {

	public class StateFunctions {
		public Func<State<T>, bool> init;
		public Action<State<T>> update;
		public Func<State<T>, bool> exit;
		public Action<State<T>, TouchInput.TouchType, float, float> touch_input;
	}

	public T value;
	public T next;
	public int time;
	public bool changing;

	Dictionary<T, StateFunctions> functions;
	bool exiting;

	public State(T initial, Dictionary<T, StateFunctions> functions)
	{
		this.functions = functions;
		value = initial;
		next = initial;
		changing = true;
	}

	// Ignored while the old state is exiting; a state's init may hand on to another state.
	public void ChangeState(T next)
	{
		if (exiting)
			return;
		this.next = next;
		changing = true;
		exiting = true;
		time = 0;
	}

	public void Update()
	{
		if (exiting)
		{
			if (functions[value].exit(this))
			{
				exiting = false;
				value = next;
				time = 0;
			}
			else
				time++;
		}
		else if (changing)
		{
			bool done = functions[value].init(this);
			if (exiting)
				return;
			if (done)
			{
				changing = false;
				time = 0;
			}
			else
				time++;
		}
		else
		{
			functions[value].update(this);
			time++;
		}
	}

	// Served only to a state that is running its update, not during its init or exit.
	public void TouchInput(TouchInput.TouchType type, float x, float y)
	{
		if (changing)
			return;
		if (functions[value].touch_input != null)
			functions[value].touch_input(this, type, x, y);
	}
}
