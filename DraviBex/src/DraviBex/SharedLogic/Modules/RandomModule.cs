using System;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
	/// <summary>
	/// Draws from the seed kept in the profile; each draw moves the seed on, so the client and the
	/// server draw the same values for the same commands.
	/// </summary>
	public class RandomModule : SharedLogicModule<RandomModuleState>
	{
		/// <summary>Other modules draw while making their default states.</summary>
		public override int MakeDefaultStatePriority => -1;

		public override void MakeDefaultState()
		{
			base.MakeDefaultState();
			State.RandomSeed = (int)(CommandTimestamp.Ticks & int.MaxValue);
		}

		/// <summary>A value in [0, 1).</summary>
		public float Random()
		{
			State.RandomSeed = (int)((State.RandomSeed * 1103515245L + 12345) & int.MaxValue);
			return (State.RandomSeed >> 7) / (float)(1 << 24);
		}

		/// <summary>A value from 0 to max, max excluded.</summary>
		public int RandomInt(int max) => RandomInt(0, max);

		/// <summary>A value from min to max, max excluded.</summary>
		public int RandomInt(int min, int max) => min + Math.Min((int)(Random() * (max - min)), Math.Max(max - min - 1, 0));
	}
}
