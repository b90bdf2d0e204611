// Stand-in for Aron Granberg's A* Pathfinding Project (namespace Pathfinding): a Seeker whose path is the straight line
// from start to goal, handed to the callback on the Seeker's next frame, as a computed path would be. There is no graph,
// so the path modifiers have nothing to change.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public class Path
	{
		public List<Vector3> vectorPath = new List<Vector3>();
		public bool error;
	}

	public abstract class MonoModifier : MonoBehaviour
	{
	}

	public class SimpleSmoothModifier : MonoModifier
	{
		public enum SmoothType
		{
			OffsetSimple
		}

		public SmoothType smoothType;
		public float offset;
	}

	public class FunnelModifier : MonoModifier
	{
		public bool unwrap;
	}

	public class Seeker : MonoBehaviour
	{
		public bool detailedGizmos;

		private Path _pending;
		private OnPathDelegate _callback;

		// A new request replaces one still pending, whose callback is then never called.
		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
		{
			_pending = new Path();
			_pending.vectorPath.Add(start);
			_pending.vectorPath.Add(end);
			_callback = callback;
			return _pending;
		}

		private void Update()
		{
			if (_pending == null)
			{
				return;
			}
			var path = _pending;
			var callback = _callback;
			_pending = null;
			_callback = null;
			callback?.Invoke(path);
		}
	}
}
