// Stand-in for the Unity engine (scripts): MonoBehaviour, coroutines and their yield instructions, Time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool _awoken;
		[NonSerialized] internal bool _started;
		[NonSerialized] internal bool _enabledState;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			return Engine.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(c => c == routine && c.Owner == this);
		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(c => c.Owner == this && c.Routine == routine);
		public void StopAllCoroutines() => Engine.StopCoroutines(c => c.Owner == this);
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal bool Done;
		internal int WaitFrame;
		internal double WaitUntilTime;
		internal bool WaitEndOfFrame;
		internal Coroutine WaitCoroutine;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;

		public WaitForSeconds(float seconds)
		{
			Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset()
		{
		}
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly double _until;

		public WaitForSecondsRealtime(float time)
		{
			_until = Time.RealtimeD + time;
		}

		/// <summary>
		/// The wait ends once realtime is within Engine.TimeEpsilon of the target, so it can end a
		/// tolerance early; Unity's own check compares against the target with no tolerance.
		/// </summary>
		public override bool keepWaiting => Time.RealtimeD < _until - Engine.TimeEpsilon;
	}

	// Time moves by a fixed step per frame (EngineHost.FrameStep), never by the wall clock.
	public static class Time
	{
		internal static double TimeD;
		internal static double UnscaledTimeD;
		internal static double RealtimeD;
		internal static double FixedTimeD;
		internal static float DeltaTime;
		internal static float UnscaledDeltaTime;
		internal static int FrameCount;
		internal static bool InFixedUpdate;
		private static float _timeScale = 1f;
		private static float _fixedDeltaTime = 0.02f;

		public static float time => InFixedUpdate ? (float)FixedTimeD : (float)TimeD;
		public static float deltaTime => InFixedUpdate ? _fixedDeltaTime : DeltaTime;
		public static float unscaledTime => (float)UnscaledTimeD;
		public static float unscaledDeltaTime => UnscaledDeltaTime;
		public static float fixedTime => (float)FixedTimeD;
		public static float realtimeSinceStartup => (float)RealtimeD;
		public static int frameCount => FrameCount;

		public static float timeScale
		{
			get => _timeScale;
			set => _timeScale = Math.Max(0f, value);
		}

		public static float fixedDeltaTime
		{
			get => _fixedDeltaTime;
			set => _fixedDeltaTime = Math.Max(0.0001f, value);
		}
	}
}
