using DarkTonic.MasterAudio;
using UnityEngine;

namespace DesertWars
{
    /// <summary>The battle scene's music: one of its battle tracks, picked at random.</summary>
    public class MusicController : MonoBehaviour
    {
        [SerializeField] private string[] _battleTracks = { "BattleMusic1", "BattleMusic2" };

        public void PlayRandomBattleMusic()
        {
            MasterAudio.PlaySound(_battleTracks[Random.Range(0, _battleTracks.Length)]);
        }
    }
}
