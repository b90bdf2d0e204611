// Stand-in for Unity Ads (legacy UnityEngine.Advertisements): no ad is ever ready unless a test's own call
// (TestAds) makes one ready; a show ends at once, Failed without a ready ad and Skipped unless a test asked
// for the next one to finish.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DesertWars.Tests")]

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		internal static readonly HashSet<string> Ready = new HashSet<string>();
		internal static bool FinishNext;

		public static bool isShowing => false;

		public static bool IsReady(string placementId) => Ready.Contains(placementId ?? "");

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result;
			if (!Ready.Remove(placementId ?? ""))
			{
				Debug.Log("Ads: no ad ready for placement " + (placementId ?? "(default)"));
				result = ShowResult.Failed;
			}
			else
			{
				result = FinishNext ? ShowResult.Finished : ShowResult.Skipped;
				FinishNext = false;
			}
			showOptions?.resultCallback?.Invoke(result);
		}
	}

	// Test-only: not visible to the game or the Player (internal, seen by DesertWars.Tests alone).
	internal static class TestAds
	{
		// One ad becomes ready for that placement (null is the default placement); a show uses it up.
		internal static void MakeReady(string placementId) => Advertisement.Ready.Add(placementId ?? "");

		// The next show of a ready ad reports Finished instead of Skipped.
		internal static void FinishNextShow() => Advertisement.FinishNext = true;

		internal static void Reset()
		{
			Advertisement.Ready.Clear();
			Advertisement.FinishNext = false;
		}
	}
}
