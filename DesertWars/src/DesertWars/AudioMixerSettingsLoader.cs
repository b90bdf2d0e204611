/*
 * At start, copies the sound and music volumes saved in PlayerPrefs into the mixer, using each
 * settings key also as the name of the mixer's exposed parameter.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace DesertWars
{
    /// <summary>Applies the volumes saved by SettingsScreen to the mixer at start.</summary>
    public class AudioMixerSettingsLoader : MonoBehaviour
    {
        [SerializeField] private AudioMixer _audioMixer;

        private void Start()
        {
            Apply(SettingsScreen.SoundsKey);
            Apply(SettingsScreen.MusicKey);
        }

        private void Apply(string key)
        {
            // A key never saved leaves the mixer's own value in place.
            if (PlayerPrefs.HasKey(key))
            {
                _audioMixer.SetFloat(key, PlayerPrefs.GetFloat(key));
            }
        }
    }
}
