/*
 * Polls the battery level every 30th frame and raises a one-shot flag when the level drops from
 * above 15 percent to 15 or below. GetLowBattery reports that flag once and clears it.
 * GetBatteryLevel returns -1 off Android or on any exception, and a -1 reading never counts as a
 * crossing.
 */
using System;
using UnityEngine;

public class BatteryData : MonoBehaviour
{
	public bool GetLowBattery()
	{
		if (BatteryData.lowBattery)
		{
			BatteryData.lowBattery = false;
			return true;
		}
		return false;
	}

	private static void CheckLowBattery()
	{
		int batteryLevel = BatteryData.GetBatteryLevel();
		// Only a crossing counts: 16 then 15 sets the flag, but staying at 10 does not. Because
		// lastBattery starts at 0, a first reading that is already low is never flagged.
		if (batteryLevel <= BatteryData.lowBatteryThreshold && BatteryData.lastBattery > BatteryData.lowBatteryThreshold)
		{
			BatteryData.lowBattery = true;
		}
		BatteryData.lastBattery = batteryLevel;
	}

	public static int GetBatteryLevel()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			try
			{
				using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					if (unityPlayer != null)
					{
						using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
						{
							if (activity != null)
							{
								using (AndroidJavaObject intentFilter = new AndroidJavaObject("android.content.IntentFilter", new object[] { "android.intent.action.BATTERY_CHANGED" }))
								{
									using (AndroidJavaObject batteryStatus = activity.Call<AndroidJavaObject>("registerReceiver", new object[]
									{
										null,
										intentFilter
									}))
									{
										int level = batteryStatus.Call<int>("getIntExtra", new object[]
										{
											"level",
											-1
										});
										int scale = batteryStatus.Call<int>("getIntExtra", new object[]
										{
											"scale",
											-1
										});
										// Missing extras give a neutral 50 rather than a low
										// reading.
										if (level == -1 || scale == -1)
										{
											return 50;
										}
										// For example, level 37 with scale 50 gives 74.
										return (int)Math.Round((float)level / scale * 100f);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
		return -1;
	}

	private void Awake()
	{
		BatteryData.Instance = this;
	}

	private void Update()
	{
		if (Time.frameCount % 30 == 0)
		{
			BatteryData.CheckLowBattery();
		}
	}

	public static BatteryData Instance;

	private static int lastBattery;

	private static bool lowBattery;

	private static int lowBatteryThreshold = 15;
}
