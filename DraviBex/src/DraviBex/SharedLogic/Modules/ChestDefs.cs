/*
 * Definition rows for chests, their orders, reward pools and rewards, plus the state of one chest
 * slot. Only ChestsRewardDef and ChestSlotInfo carry MessagePack keys; the other classes are
 * marked only [Serializable].
 */
using System;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
	[Serializable]
	[MessagePackObject(false)]
	public class ChestsRewardDef
	{
		[global::MessagePack.Key(0)]
		public string Id;
		[global::MessagePack.Key(1)]
		public string ItemType;
		[global::MessagePack.Key(2)]
		public string ItemId;
		[global::MessagePack.Key(3)]
		public string Description;
		[global::MessagePack.Key(4)]
		public int Amount;
		[global::MessagePack.Key(5)]
		public int Rarity;
		[global::MessagePack.Key(6)]
		public int Tier;

		/// <summary>
		/// Shallow copy through MemberwiseClone; since every field is a string or an int, setting a
		/// field on the copy leaves the def it came from unchanged.
		/// </summary>
		public ChestsRewardDef Copy()
		{
			return (ChestsRewardDef)MemberwiseClone();
		}
	}

	[Serializable]
	public class ChestDef
	{
		public string Id;
		public string Tag;
		public string Name;
		public string PoolListId;
		public int Level;
		public int ChestRarity;
		public int OpenTimeSeconds;
		public int ImmediatelyOpenCost;
	}

	[Serializable]
	public class ChestOrderDef
	{
		public string Id;
		public string ChestOrder;
		public bool IsOneTime;
	}

	[Serializable]
	public class ChestsRewardPoolDef
	{
		public string Tag;
		public string RewardId;
		public int RewardWeight;
	}

	[Serializable]
	public class ChestsRewardPoolListDef
	{
		public string Tag;
		public string RewardPoolId;
	}

	/// <summary>
	/// A struct, so assigning it copies it: a changed copy must be stored back before the slot
	/// itself changes.
	/// </summary>
	[MessagePackObject(false)]
	public struct ChestSlotInfo
	{
		[global::MessagePack.Key(0)]
		public bool HasChest;
		[global::MessagePack.Key(1)]
		public bool IsOpening;
		[global::MessagePack.Key(2)]
		public string ChestTag;
		[global::MessagePack.Key(3)]
		public long OpenEndTimeStamp;
	}
}
