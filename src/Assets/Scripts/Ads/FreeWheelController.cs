using UnityEngine;
using UnityEngine.Events;
using FreeWheel;

// The game's wrapper around the FreeWheel video ad service: a preroll that played to the end
// invokes showPlayedFine, then showEnded in every case.
public class FreeWheelController : MonoBehaviour
{
	public static FreeWheelController instance;

	public UnityEvent showEnded = new UnityEvent();
	public UnityEvent showPlayedFine = new UnityEvent();

	AdManager ad_manager;

	void Awake()
	{
		instance = this;
		ad_manager = new AdManager();
		ad_manager.OnAdPlayedFine += () => showPlayedFine.Invoke();
		ad_manager.OnAdEnded += () => showEnded.Invoke();
	}

	public void RequestPrerollAd()
	{
		ad_manager.RequestPreroll();
	}
}
