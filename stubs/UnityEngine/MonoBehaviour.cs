// Stand-in for the Unity engine (scripts): MonoBehaviour, coroutines and their yield instructions, Invoke, Time.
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

		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var method = Engine.FindMethod(GetType(), methodName);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(c => c == routine && c.Owner == this);
		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(c => c.Owner == this && c.Routine == routine);
		public void StopCoroutine(string methodName) => Engine.StopCoroutines(c => c.Owner == this && c.MethodName == methodName);
		public void StopAllCoroutines() => Engine.StopCoroutines(c => c.Owner == this);

		public void Invoke(string methodName, float time) => Engine.Invokes.Add(new Engine.InvokeEntry(this, methodName, Time.TimeD + time, -1f));
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Invokes.Add(new Engine.InvokeEntry(this, methodName, Time.TimeD + time, repeatRate));
		public void CancelInvoke() => Engine.Invokes.RemoveAll(i => i.Owner == this);
		public void CancelInvoke(string methodName) => Engine.Invokes.RemoveAll(i => i.Owner == this && i.Method == methodName);
		public bool IsInvoking() => Engine.Invokes.Exists(i => i.Owner == this);
		public bool IsInvoking(string methodName) => Engine.Invokes.Exists(i => i.Owner == this && i.Method == methodName);

		public static void print(object message) => Debug.Log(message);
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal string MethodName;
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

	public sealed class WaitForFixedUpdate : YieldInstruction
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

		public override bool keepWaiting => Time.RealtimeD < _until - Engine.TimeEpsilon;
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> _predicate;

		public WaitUntil(Func<bool> predicate)
		{
			_predicate = predicate;
		}

		public override bool keepWaiting => !_predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> _predicate;

		public WaitWhile(Func<bool> predicate)
		{
			_predicate = predicate;
		}

		public override bool keepWaiting => _predicate();
	}

	// Time moves by a fixed step per frame (EngineHost.FrameStep), never by the wall clock.
	public static class Time
	{
		internal static double TimeD;
		internal static double UnscaledTimeD;
		internal static double RealtimeD;
		internal static double FixedTimeD;
		internal static double LevelLoadTimeD;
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
		public static float fixedUnscaledDeltaTime => _fixedDeltaTime;
		public static float realtimeSinceStartup => (float)RealtimeD;
		public static float timeSinceLevelLoad => (float)(TimeD - LevelLoadTimeD);
		public static float smoothDeltaTime => DeltaTime;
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
