using UnityEngine;

namespace DraviBex.QualitySwitcher
{
	/// <summary>The graphics quality levels, lowest first.</summary>
	public static class QualityLevel
	{
		public const int VeryLow = 0;
		public const int High = 3;
	}

	/// <summary>The graphics quality: the player's choice, kept in PlayerPrefs, else High.</summary>
	public class QualitySettingsManager
	{
		private const string QualityKey = "Quality";

		public int CurrentQuality
		{
			get { return Mathf.Clamp(PlayerPrefs.GetInt(QualityKey, QualityLevel.High), QualityLevel.VeryLow, QualityLevel.High); }
		}

		public void SetQualityByUserChoice(int quality)
		{
			PlayerPrefs.SetInt(QualityKey, Mathf.Clamp(quality, QualityLevel.VeryLow, QualityLevel.High));
		}
	}
}
