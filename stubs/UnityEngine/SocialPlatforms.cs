// Part of the stand-in for the Unity engine: the UnityEngine.SocialPlatforms namespace, which the game imports but does not use.
namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform { }
}
