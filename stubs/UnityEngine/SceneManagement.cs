// Part of the stand-in for the Unity engine: UnityEngine.SceneManagement.SceneManager (loads through Player at the end of the frame).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Player.LoadScene(sceneName);
		}
	}
}
