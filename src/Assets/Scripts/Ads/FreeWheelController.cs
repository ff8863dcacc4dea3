using UnityEngine;
using UnityEngine.Events;
using FreeWheel;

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
