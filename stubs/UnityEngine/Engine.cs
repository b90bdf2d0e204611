// Stand-in for the Unity engine (the player loop): object life, messages by name, coroutines, cloning, destroying, field filling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Engine
	{
		internal const double TimeEpsilon = 1e-5;
		private const int MaxFillDepth = 2;
		private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		private static readonly List<(Object obj, double time)> _pendingDestroy = new List<(Object, double)>();
		private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		private static readonly Assembly _engineAssembly = typeof(Engine).Assembly;
		internal static int PrefabDepth;
		internal static int Filling;
		internal static int Suspend;
		internal static string PendingScene;

		// ---- messages by name ----

		internal static MethodInfo FindMethod(Type type, string name)
		{
			lock (_methods)
			{
				if (_methods.TryGetValue((type, name), out var cached))
				{
					return cached;
				}
				MethodInfo found = null;
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && found == null; t = t.BaseType)
				{
					foreach (var m in t.GetMethods(InstanceFields))
					{
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						{
							found = m;
							break;
						}
					}
				}
				_methods[(type, name)] = found;
				return found;
			}
		}

		// Calls a message method if the object has one; exceptions are logged. Returns whether a method was found.
		internal static bool CallMessage(object target, string name, object arg = null) => CallMessage(target, name, arg, out _);

		internal static bool CallMessage(object target, string name, object arg, out object result)
		{
			result = null;
			var method = FindMethod(target.GetType(), name);
			if (method == null)
			{
				return false;
			}
			var ps = method.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				args = new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			}
			try
			{
				result = method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		internal static int SendMessage(GameObject go, string name, object value)
		{
			int count = 0;
			foreach (var c in go._components.ToArray())
			{
				if (c is MonoBehaviour && !c._destroyed && CallMessage(c, name, value))
				{
					count++;
				}
			}
			return count;
		}

		// ---- life of behaviours ----

		internal static void Wake(Component c)
		{
			if (c is Animator animator)
			{
				// Its state time starts when it becomes active.
				animator.Play(null);
			}
			if (!(c is MonoBehaviour mb) || mb._destroyed)
			{
				return;
			}
			if (!mb._awoken)
			{
				mb._awoken = true;
				CallMessage(mb, "Awake");
			}
			if (mb._enabled && !mb._enabledState && !mb._destroyed && mb._gameObject.activeInHierarchy)
			{
				mb._enabledState = true;
				CallMessage(mb, "OnEnable");
			}
		}

		private static void Disable(MonoBehaviour mb)
		{
			if (mb._enabledState)
			{
				mb._enabledState = false;
				CallMessage(mb, "OnDisable");
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || b._gameObject == null || b._gameObject._isAsset || !mb._awoken || !b._gameObject.activeInHierarchy)
			{
				return;
			}
			if (mb._enabled)
			{
				Wake(mb);
			}
			else
			{
				Disable(mb);
			}
		}

		internal static void ActivationChanged(GameObject go, bool was)
		{
			if (go._isAsset || Suspend > 0)
			{
				return;
			}
			bool now = go.activeInHierarchy;
			if (was == now)
			{
				return;
			}
			if (now)
			{
				// As in a scene, every object that wakes holds its data before the first Awake.
				Filling++;
				try
				{
					FillPending(go);
				}
				finally
				{
					Filling--;
				}
				Activate(go);
			}
			else
			{
				Deactivate(go);
			}
		}

		private static void FillPending(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (var c in go._components.ToArray())
			{
				if (c._fillPending)
				{
					c._fillPending = false;
					FillFields(c, go._fillDepth);
				}
			}
			foreach (var child in go._transform._children.ToArray())
			{
				FillPending(child._gameObject);
			}
		}

		private static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (var c in go._components.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					return;
				}
				Wake(c);
			}
			foreach (var child in go._transform._children.ToArray())
			{
				Activate(child._gameObject);
			}
		}

		private static void Deactivate(GameObject go)
		{
			foreach (var c in go._components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					StopCoroutines(co => co.Owner == mb);
				}
			}
			foreach (var child in go._transform._children.ToArray())
			{
				Deactivate(child._gameObject);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (owner._gameObject == null || !owner._gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { Owner = owner, Routine = routine };
			co.Stack.Push(routine);
			Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (var co in Coroutines)
			{
				if (!co.Done && match(co))
				{
					co.Done = true;
				}
			}
		}

		private static void Step(Coroutine co)
		{
			co.WaitCoroutine = null;
			co.WaitEndOfFrame = false;
			co.WaitUntilTime = 0;
			while (!co.Done)
			{
				var top = co.Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.Done = true;
					return;
				}
				if (co.Done)
				{
					return;
				}
				if (!moved)
				{
					co.Stack.Pop();
					if (co.Stack.Count == 0)
					{
						co.Done = true;
						return;
					}
					continue;
				}
				var current = top.Current;
				co.WaitFrame = Time.FrameCount + 1;
				switch (current)
				{
					case Coroutine inner:
						if (inner.Done)
						{
							continue;
						}
						co.WaitCoroutine = inner;
						co.WaitFrame = 0;
						return;
					case IEnumerator nested:
						co.Stack.Push(nested);
						continue;
					case WaitForSeconds wait:
						co.WaitUntilTime = Time.TimeD + wait.Seconds;
						return;
					case WaitForEndOfFrame _:
						co.WaitEndOfFrame = true;
						co.WaitFrame = 0;
						return;
					default:
						return;
				}
			}
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in Coroutines.ToArray())
			{
				if (co.Done || co.WaitEndOfFrame != endOfFrame || co.WaitFrame > Time.FrameCount)
				{
					continue;
				}
				if (co.WaitCoroutine != null && !co.WaitCoroutine.Done)
				{
					continue;
				}
				if (co.WaitUntilTime > 0 && Time.TimeD < co.WaitUntilTime - TimeEpsilon)
				{
					continue;
				}
				if (co.Owner._destroyed)
				{
					co.Done = true;
					continue;
				}
				Step(co);
			}
			Coroutines.RemoveAll(c => c.Done);
		}

		// ---- the frame ----

		internal static void RunFrame()
		{
			// Every frame advances game, unscaled and real time by the fixed EngineHost.FrameStep,
			// whatever wall-clock time has passed, unlike Unity, which measures the real length of
			// each frame.
			Time.FrameCount++;
			Time.UnscaledDeltaTime = EngineHost.FrameStep;
			Time.DeltaTime = EngineHost.FrameStep * Time.timeScale;
			Time.TimeD += Time.DeltaTime;
			Time.UnscaledTimeD += Time.UnscaledDeltaTime;
			Time.RealtimeD += Time.UnscaledDeltaTime;
			Input.BeginFrame();

			for (int pass = 0; pass < 10 && RunStarts(); pass++)
			{
			}
			int steps = 0;
			// No more than 10 FixedUpdate steps run in one frame, and past that the backlog is
			// dropped by setting the fixed time to the frame time, whereas Unity bounds the
			// catch-up with Time.maximumDeltaTime.
			while (Time.FixedTimeD + Time.fixedDeltaTime <= Time.TimeD + TimeEpsilon && steps++ < 10)
			{
				Time.FixedTimeD += Time.fixedDeltaTime;
				Time.InFixedUpdate = true;
				try
				{
					RunMessage("FixedUpdate");
					Triggers.Step();
				}
				finally
				{
					Time.InFixedUpdate = false;
				}
			}
			if (steps >= 10)
			{
				Time.FixedTimeD = Time.TimeD;
			}
			RunMessage("Update");
			RunCoroutines(false);
			RunMessage("LateUpdate");
			RunCoroutines(true);
			RenderCameras();
			RunDestroys();
			if (PendingScene != null)
			{
				string scene = PendingScene;
				PendingScene = null;
				SceneManagement.SceneManager.LoadNow(scene);
			}
			Input.EndFrame();
		}

		// Nothing is drawn, but each enabled camera, by depth, raises Camera.onPreRender, then OnRenderImage(source, destination)
		// on its object's behaviours, as Unity's render would.
		private static void RenderCameras()
		{
			var cameras = new List<Camera>();
			foreach (var go in Objects.ToArray())
			{
				if (!go._destroyed && go.activeInHierarchy)
				{
					cameras.AddRange(go._components.OfType<Camera>().Where(c => c.enabled));
				}
			}
			foreach (var cam in cameras.OrderBy(c => c.depth).ToList())
			{
				if (cam._destroyed || !cam.enabled || !cam.gameObject.activeInHierarchy)
				{
					continue;
				}
				try
				{
					Camera.onPreRender?.Invoke(cam);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				var source = RenderTexture.GetTemporary(cam.pixelWidth, cam.pixelHeight, 24, RenderTextureFormat.Default);
				foreach (var mb in cam.gameObject._components.OfType<MonoBehaviour>().ToList())
				{
					MethodInfo method = null;
					for (var t = mb.GetType(); t != typeof(MonoBehaviour) && method == null && mb._started && mb._enabledState && !mb._destroyed; t = t.BaseType)
					{
						method = t.GetMethod("OnRenderImage", InstanceFields | BindingFlags.DeclaredOnly, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
					}
					if (method == null)
					{
						continue;
					}
					try
					{
						method.Invoke(mb, new object[] { source, cam.targetTexture });
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException ?? e);
					}
				}
			}
		}

		private static List<MonoBehaviour> LiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in Objects.ToArray())
			{
				if (!go._destroyed && go.activeInHierarchy)
				{
					foreach (var c in go._components)
					{
						if (c is MonoBehaviour mb && mb._enabledState)
						{
							list.Add(mb);
						}
					}
				}
			}
			return list;
		}

		private static bool RunStarts()
		{
			bool any = false;
			foreach (var mb in LiveBehaviours())
			{
				if (!mb._started && mb._enabledState && !mb._destroyed)
				{
					mb._started = true;
					any = true;
					if (CallMessage(mb, "Start", null, out var result) && result is IEnumerator routine && mb._gameObject.activeInHierarchy)
					{
						StartCoroutine(mb, routine);
					}
				}
			}
			return any;
		}

		private static void RunMessage(string message)
		{
			foreach (var mb in LiveBehaviours())
			{
				if (mb._started && mb._enabledState && !mb._destroyed)
				{
					CallMessage(mb, message);
				}
			}
		}

		// ---- destroying ----

		internal static void Destroy(Object obj, float delay)
		{
			if ((object)obj != null && !obj._destroyed)
			{
				_pendingDestroy.Add((obj, Time.TimeD + delay));
			}
		}

		private static void RunDestroys()
		{
			foreach (var entry in _pendingDestroy.ToArray())
			{
				if (entry.time <= Time.TimeD + TimeEpsilon)
				{
					_pendingDestroy.Remove(entry);
					DestroyNow(entry.obj);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj._destroyed)
			{
				return;
			}
			if (obj is GameObject go)
			{
				var all = new List<Transform>();
				go.Collect(all, true, false);
				if (go.activeInHierarchy && !go._isAsset)
				{
					Deactivate(go);
				}
				foreach (var t in all)
				{
					foreach (var c in t._gameObject._components.ToArray())
					{
						KillComponent(c);
					}
				}
				go._transform._parent?._children.Remove(go._transform);
				go._transform._parent = null;
				foreach (var t in all)
				{
					t._gameObject._destroyed = true;
					Objects.Remove(t._gameObject);
				}
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb && c._gameObject.activeInHierarchy)
				{
					Disable(mb);
				}
				KillComponent(c);
				c._gameObject._components.Remove(c);
			}
			else
			{
				obj._destroyed = true;
			}
		}

		private static void KillComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(co => co.Owner == mb);
				if (mb._awoken && !mb._destroyed)
				{
					CallMessage(mb, "OnDestroy");
				}
			}
			c._destroyed = true;
		}

		internal static List<Object> FindAll(Type type, bool firstOnly)
		{
			var list = new List<Object>();
			foreach (var go in Objects.ToArray())
			{
				if (go._destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					list.Add(go);
				}
				foreach (var c in go._components)
				{
					if (type.IsInstanceOfType(c))
					{
						list.Add(c);
						if (firstOnly)
						{
							return list;
						}
					}
				}
				if (firstOnly && list.Count > 0)
				{
					return list;
				}
			}
			return list;
		}

		// ---- Instantiate: a copy of the object tree; references into the tree point at the copies ----

		internal static Object Clone(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null || original._destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original as Component)?._gameObject;
			if (source == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy._name = original._name + "(Clone)";
				return copy;
			}
			var pairs = new List<(Component src, Component dst)>();
			GameObject root;
			Suspend++;
			try
			{
				root = CloneTree(source, map, pairs, true);
				foreach (var (src, dst) in pairs)
				{
					CopyFields(src, dst, map, 0);
				}
				root._name = source._name + "(Clone)";
				root._transform.SetParent(parent, false);
				var t = root._transform;
				if (hasPose)
				{
					t.position = position;
					t.rotation = rotation;
				}
				else if (parent == null || worldStays)
				{
					t.position = source._transform.position;
					t.rotation = source._transform.rotation;
				}
			}
			finally
			{
				Suspend--;
			}
			if (!root._isAsset)
			{
				foreach (var (_, dst) in pairs)
				{
					FillFields(dst, dst._gameObject._fillDepth);
				}
			}
			root.SetActive(source._activeSelf);
			return (Object)map[original];
		}

		private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs, bool isRoot)
		{
			var go = new GameObject(src._name);
			go._activeSelf = !isRoot && src._activeSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go._fillDepth = src._fillDepth;
			if (src._transform is RectTransform)
			{
				go.MakeRectTransform();
			}
			map[src] = go;
			foreach (var c in src._components)
			{
				Component copy;
				if (c is Transform)
				{
					copy = go._transform;
				}
				else
				{
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy._gameObject = go;
					go._components.Add(copy);
				}
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (var child in src._transform._children)
			{
				var childCopy = CloneTree(child._gameObject, map, pairs, false);
				childCopy._transform._parent = go._transform;
				go._transform._children.Add(childCopy._transform);
			}
			return go;
		}

		private static readonly object Skip = new object();

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
			{
				return false;
			}
			return f.DeclaringType.Assembly == _engineAssembly || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(InstanceFields))
				{
					if (IsSerialized(f))
					{
						var value = CopyValue(f.GetValue(src), map, depth);
						if (value != Skip)
						{
							f.SetValue(dst, value);
						}
					}
				}
			}
		}

		private static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out var mapped) ? mapped : o;
				case string _:
					return value;
				// A UnityEvent field comes out as a new, empty event, so the listeners set on the
				// original are not copied, unlike Unity's Instantiate, which copies its persistent
				// listeners.
				case Events.UnityEventBase e:
					return Activator.CreateInstance(e.GetType(), true);
				case Array array:
					var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++)
					{
						var v = CopyValue(array.GetValue(i), map, depth + 1);
						newArray.SetValue(v == Skip ? null : v, i);
					}
					return newArray;
			}
			var type = value.GetType();
			if (type.IsValueType)
			{
				return value;
			}
			if (depth > 8)
			{
				return Skip;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value)
				{
					var v = CopyValue(item, map, depth + 1);
					list.Add(v == Skip ? null : v);
				}
				return list;
			}
			if (IsPlainSerializable(type))
			{
				var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return Skip;
		}

		// A [Serializable] class of the game or the engine (not a .NET collection), which Unity keeps by value.
		private static bool IsPlainSerializable(Type type) => type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !type.FullName.StartsWith("System.");

		// ---- filling serialized fields that the scene would have set ----

		internal static void FillFields(Component c, int depth)
		{
			if (!EngineHost.FillSerializedFields)
			{
				return;
			}
			// Of the engine's own components, only the references a widget's template holds ([SerializeField]).
			for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (var f in t.GetFields(InstanceFields))
				{
					if (!IsSerialized(f) || f.GetValue(c) != null || (t.Assembly == _engineAssembly && !f.IsDefined(typeof(SerializeField), false)))
					{
						continue;
					}
					var value = EngineHost.FieldResolver?.Invoke(c, f) ?? BlankValue(c, f, depth);
					if (value != null)
					{
						f.SetValue(c, value);
					}
				}
			}
		}

		private static object BlankValue(Component owner, FieldInfo f, int depth)
		{
			var type = f.FieldType;
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
			{
				return null;
			}
			// An empty object reference gets a blank object named after the field (a new child
			// GameObject, a component on one, or a new ScriptableObject) for two levels of such
			// filling, depth 0 then 1, while Unity leaves an unassigned reference null.
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (depth >= MaxFillDepth)
				{
					return null;
				}
				if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				{
					var go = new GameObject(f.Name);
					go._fillDepth = depth + 1;
					go._transform.SetParent(owner._gameObject._transform, false);
					if (type == typeof(GameObject))
					{
						return go;
					}
					return go.AddComponent(type);
				}
				if (typeof(ScriptableObject).IsAssignableFrom(type))
				{
					var so = ScriptableObject.CreateInstance(type);
					so._name = f.Name;
					return so;
				}
				if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				{
					return null;
				}
				var blank = (Object)Activator.CreateInstance(type, true);
				blank._name = f.Name;
				return blank;
			}
			if (IsPlainSerializable(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				return Activator.CreateInstance(type);
			}
			return null;
		}
	}
}
