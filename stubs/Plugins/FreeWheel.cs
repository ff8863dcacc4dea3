// Stands in for the FreeWheel video ad SDK (its AdManager, reached natively on the device) that the game's
// FreeWheelController wraps. No ad server is contacted: a preroll request plays a blank video ad on a later
// frame, prints one line, then reports that it played fine and that it ended.
using System;
using UnityEngine;

namespace FreeWheel
{
	public class AdManager
	{
		public event Action OnAdPlayedFine;
		public event Action OnAdEnded;

		public void RequestPreroll()
		{
			PluginFrames.Later(() =>
			{
				Player.Print("[ads] preroll played");
				if (OnAdPlayedFine != null) OnAdPlayedFine();
				if (OnAdEnded != null) OnAdEnded();
			});
		}
	}
}
