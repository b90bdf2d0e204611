// Stand-in for Dark Tonic's Master Audio plugin (DarkTonic.MasterAudio): the members the game calls. There is no
// sound here, so playing a sound does nothing.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public static class MasterAudio
	{
		public static float MasterVolumeLevel { get; set; } = 1f;

		public static void PlaySound(string sType)
		{
		}

		public static void PlaySound3DAtVector3(string sType, Vector3 sourcePosition)
		{
		}
	}
}
