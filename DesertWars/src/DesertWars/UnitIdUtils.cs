using UnityEngine;

namespace DesertWars
{
	public static class UnitIdUtils
	{
		/// <summary>
		/// Ids above PhotonNetwork.MAX_VIEW_IDS are integer-divided by it, and smaller or equal ids
		/// are returned unchanged.
		/// </summary>
		public static int GetUnitId(this int photonViewId)
		{
			if (photonViewId > PhotonNetwork.MAX_VIEW_IDS)
			{
				return photonViewId / PhotonNetwork.MAX_VIEW_IDS;
			}
			return photonViewId;
		}
	}
}
