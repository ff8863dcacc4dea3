using UnityEngine;

public class CheckURLExists
{
    // Asks the device's package manager; getPackageInfo throws when the package is not installed.
    public static bool AndroidAppInstalled(string packageName)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        using (AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager"))
        {
            try
            {
                packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
                return true;
            }
            catch (AndroidJavaException)
            {
                return false;
            }
        }
    }
}
