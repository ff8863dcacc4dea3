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
				using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					if (androidJavaClass != null)
					{
						using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
						{
							if (androidJavaObject != null)
							{
								using (AndroidJavaObject androidJavaObject2 = new AndroidJavaObject("android.content.IntentFilter", new object[] { "android.intent.action.BATTERY_CHANGED" }))
								{
									using (AndroidJavaObject androidJavaObject3 = androidJavaObject.Call<AndroidJavaObject>("registerReceiver", new object[]
									{
										null,
										androidJavaObject2
									}))
									{
										int num = androidJavaObject3.Call<int>("getIntExtra", new object[]
										{
											"level",
											-1
										});
										int num2 = androidJavaObject3.Call<int>("getIntExtra", new object[]
										{
											"scale",
											-1
										});
										if (num == -1 || num2 == -1)
										{
											return 50;
										}
										return (int)Math.Round((double)((float)num / (float)num2 * 100f));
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
