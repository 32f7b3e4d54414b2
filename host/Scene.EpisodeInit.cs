using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		// The episode entry: a loading screen whose state starts a cinematic, My City or the world map.
		static partial void EpisodeInit()
		{
			MakeCamera("AutoAdjustingCamera", true);
			new GameObject("EpisodeInitState").AddComponent<EpisodeInitState>();
		}
	}
}
