// Stand-in for Demigiant's DOTween (DG.Tweening): the members the game calls. Tweens really move their
// target value over scaled game time, stepped each frame by a hidden runner behaviour; ease is OutQuad.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Each tween goes into DOTween.Active when it is made, and the first one made creates a
	/// GameObject kept across scene loads whose TweenRunner steps that list every frame with
	/// Time.deltaTime. Each step advances every tween that is neither nested nor done, then drops
	/// those from the list. A Sequence takes appended tweens off the list and advances them one
	/// after another, handing each the time the one before left over.
	/// </summary>
	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);

	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal float Delay;
		internal TweenCallback StartCallback;
		internal TweenCallback CompleteCallback;
		internal bool Nested;
		internal bool Killed;
		private bool _started;
		private bool _completed;

		public void Kill()
		{
			Killed = true;
		}

		// Moves the tween on by dt seconds; returns the time left over once it has completed, or -1 while it runs.
		internal float Advance(float dt)
		{
			if (Killed || _completed)
			{
				return Killed ? -1f : dt;
			}
			if (Delay > 0f)
			{
				if (dt < Delay)
				{
					Delay -= dt;
					return -1f;
				}
				dt -= Delay;
				Delay = 0f;
			}
			if (!_started)
			{
				_started = true;
				StartCallback?.Invoke();
				Begin();
			}
			float left = Run(dt);
			if (left >= 0f && !Killed)
			{
				_completed = true;
				CompleteCallback?.Invoke();
			}
			return left;
		}

		internal bool Done => Killed || _completed;

		internal abstract void Begin();

		internal abstract float Run(float dt);
	}

	public class Tweener : Tween
	{
		private readonly Func<Action<float>> _begin;
		private readonly float _duration;
		private readonly UnityEngine.Object _target;
		private Action<float> _apply;
		private float _elapsed;

		// begin reads the start value when the tween starts and returns what applies a progress of 0..1.
		internal Tweener(Func<Action<float>> begin, float duration, UnityEngine.Object target)
		{
			_begin = begin;
			_duration = duration;
			_target = target;
		}

		internal override void Begin()
		{
			_apply = _begin();
		}

		internal override float Run(float dt)
		{
			if (!ReferenceEquals(_target, null) && _target == null)
			{
				Killed = true;
				return -1f;
			}
			_elapsed += dt;
			float t = _duration <= 0f ? 1f : Mathf.Clamp01(_elapsed / _duration);
			_apply(1f - (1f - t) * (1f - t));
			return _elapsed >= _duration ? _elapsed - _duration : -1f;
		}
	}

	public sealed class Sequence : Tween
	{
		private readonly List<Tween> _tweens = new List<Tween>();
		private int _current;

		public Sequence Append(Tween t)
		{
			t.Nested = true;
			DOTween.Active.Remove(t);
			_tweens.Add(t);
			return this;
		}

		internal override void Begin()
		{
		}

		internal override float Run(float dt)
		{
			while (_current < _tweens.Count)
			{
				if (Killed)
				{
					return -1f;
				}
				float left = _tweens[_current].Killed ? dt : _tweens[_current].Advance(dt);
				if (left < 0f)
				{
					return -1f;
				}
				dt = left;
				_current++;
			}
			return dt;
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> Active = new List<Tween>();
		private static TweenRunner _runner;

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new Tweener(() =>
			{
				float from = getter();
				return p => setter(from + (endValue - from) * p);
			}, duration, null));
		}

		public static Sequence Sequence() => Add(new Sequence());

		internal static T Add<T>(T tween) where T : Tween
		{
			Active.Add(tween);
			if (_runner == null)
			{
				var go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<TweenRunner>();
			}
			return tween;
		}

		internal static void Step(float dt)
		{
			foreach (var tween in Active.ToArray())
			{
				if (tween.Nested || tween.Done)
				{
					continue;
				}
				try
				{
					tween.Advance(dt);
				}
				catch (Exception e)
				{
					tween.Killed = true;
					Debug.LogException(e);
				}
			}
			Active.RemoveAll(t => t.Done || t.Nested);
		}
	}

	internal class TweenRunner : MonoBehaviour
	{
		private void Update()
		{
			DOTween.Step(Time.deltaTime);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.Delay = delay;
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			t.StartCallback = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.CompleteCallback = action;
			return t;
		}
	}

	public static class TweenExtensions
	{
		// Tweens play from creation on, so this only hands the tween back.
		public static T Play<T>(this T t) where T : Tween => t;
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOTween.Add(new Tweener(() =>
			{
				Vector3 from = target.localScale;
				Vector3 to = new Vector3(endValue, endValue, endValue);
				return p => target.localScale = Vector3.LerpUnclamped(from, to, p);
			}, duration, target));
		}
	}
}
