// Stand-in for the Unity engine (objects): Object with its fake null, GameObject, Component, Transform, RectTransform, attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags
	{
		DontSave = 52
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum Space
	{
		Self = 1
	}

	public class Object
	{
		private static int _nextId;

		[NonSerialized] internal string _name = "";
		[NonSerialized] internal bool _destroyed;
		[NonSerialized] internal readonly int _id = ++_nextId;
		[NonSerialized] private HideFlags _hideFlags;

		public string name
		{
			get => GetName();
			set => SetName(value);
		}

		internal virtual string GetName() => _name;
		internal virtual void SetName(string value) => _name = value ?? "";

		public HideFlags hideFlags
		{
			get => _hideFlags;
			set => _hideFlags = value;
		}

		public override string ToString() => _name + " (" + GetType().FullName + ")";
		public override int GetHashCode() => _id;

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
			{
				return false;
			}
			return this == (Object)other;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null;
			bool yNull = (object)y == null;
			if (xNull && yNull)
			{
				return true;
			}
			if (yNull)
			{
				return x._destroyed;
			}
			if (xNull)
			{
				return y._destroyed;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public static implicit operator bool(Object exists) => exists != null;

		public static Object Instantiate(Object original) => Engine.Clone(original, null, true, false, default, default);
		public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, false, false, default, default);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Engine.Clone(original, parent, instantiateInWorldSpace, false, default, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, true, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

		public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				// Marks the root of whatever hierarchy the target sits in, so a child object keeps
				// its whole root alive; Unity only accepts root objects (or components on them)
				// and logs a warning for a child instead.
				go.transform.root.gameObject._dontDestroyOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);

		public static Object FindObjectOfType(Type type)
		{
			var all = Engine.FindAll(type, true);
			return all.Count > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type) => Engine.FindAll(type, false).ToArray();
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal Transform _transform;
		[NonSerialized] internal readonly List<Component> _components = new List<Component>();
		[NonSerialized] internal bool _activeSelf = true;
		[NonSerialized] internal bool _isAsset;
		[NonSerialized] internal bool _dontDestroyOnLoad;
		[NonSerialized] internal int _fillDepth;
		[NonSerialized] private string _tag = "Untagged";
		[NonSerialized] private int _layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			_name = name ?? "";
			_isAsset = Engine.PrefabDepth > 0;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (!_isAsset)
			{
				Engine.Objects.Add(this);
			}
		}

		public GameObject gameObject => this;
		public Transform transform => _transform;
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _activeSelf && !_destroyed && (_transform._parent == null || _transform._parent._gameObject.activeInHierarchy);

		public string tag
		{
			get => _tag;
			// Any string is kept as the tag here, and null becomes "Untagged"; Unity throws when
			// the tag is not defined in the tag manager.
			set => _tag = value ?? "Untagged";
		}

		public int layer
		{
			get => _layer;
			// Any int is stored as the layer here; Unity only accepts layers 0 to 31 and reports
			// an error for other values.
			set => _layer = value;
		}

		public bool CompareTag(string tag) => _tag == tag;

		public void SetActive(bool value)
		{
			if (_activeSelf == value || _destroyed)
			{
				return;
			}
			bool was = activeInHierarchy;
			_activeSelf = value;
			Engine.ActivationChanged(this, was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (_destroyed)
			{
				throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform))
				{
					MakeRectTransform();
				}
				return _transform;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				var type = req.m_Type0;
				if (type != null && !type.IsAbstract && GetComponent(type) == null)
				{
					AddComponent(type);
				}
			}
			var component = (Component)Activator.CreateInstance(componentType, true);
			component._gameObject = this;
			_components.Add(component);
			if (!_isAsset && Engine.Suspend == 0)
			{
				// One added at run time to a live object has no scene data behind it: it starts with its defaults.
				// A blank made while the fields of waking objects are filled gets its own blanks.
				if (Engine.Filling > 0)
				{
					Engine.FillFields(component, _fillDepth);
				}
				else if (activeInHierarchy)
				{
					Engine.Wake(component);
				}
				else
				{
					component._fillPending = true;
				}
			}
			return component;
		}

		internal void MakeRectTransform()
		{
			if (_transform is RectTransform)
			{
				return;
			}
			var old = _transform;
			var rect = new RectTransform();
			rect._gameObject = this;
			rect._localPosition = old._localPosition;
			rect._localRotation = old._localRotation;
			rect._localScale = old._localScale;
			rect._parent = old._parent;
			rect._children.AddRange(old._children);
			foreach (var child in rect._children)
			{
				child._parent = rect;
			}
			if (old._parent != null)
			{
				old._parent._children[old._parent._children.IndexOf(old)] = rect;
			}
			_components[_components.IndexOf(old)] = rect;
			_transform = rect;
			old._destroyed = true;
		}

		public T GetComponent<T>()
		{
			foreach (var c in _components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in _components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		// An object's own components, whether it is active or not (as GetComponent).
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			Collect(list, true, true);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(list, includeInactive, false, true);
			return list.Count > 0 ? list[0] : default;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(list, includeInactive, false);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (var t = _transform; t != null; t = t._parent)
			{
				if (t._gameObject.activeInHierarchy || _isAsset)
				{
					var found = t._gameObject.GetComponent<T>();
					if (found != null)
					{
						return found;
					}
				}
			}
			return default;
		}

		internal void Collect<T>(List<T> list, bool includeInactive, bool selfOnly, bool firstOnly = false)
		{
			if (!includeInactive && !activeInHierarchy && !_isAsset)
			{
				return;
			}
			foreach (var c in _components)
			{
				if (c is T t)
				{
					list.Add(t);
					if (firstOnly)
					{
						return;
					}
				}
			}
			if (selfOnly)
			{
				return;
			}
			foreach (var child in _transform._children.ToArray())
			{
				child._gameObject.Collect(list, includeInactive, false, firstOnly);
				if (firstOnly && list.Count > 0)
				{
					return;
				}
			}
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			var objects = new List<Transform>();
			Collect(objects, false, false);
			int count = 0;
			foreach (var t in objects)
			{
				count += Engine.SendMessage(t._gameObject, methodName, parameter);
			}
			if (count == 0 && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (var go in Engine.Objects.ToArray())
			{
				if (go._destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				var t = go._transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t._gameObject._name == parts[i])
				{
					t = t._parent;
					i--;
				}
				if (i < 0 && (!rooted || t == null))
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

		public static GameObject FindGameObjectWithTag(string tag)
		{
			var all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag simply matches nothing and gives an empty array here, whereas Unity
			// throws for a tag that is not defined.
			return Engine.Objects.FindAll(go => !go._destroyed && go.activeInHierarchy && go._tag == tag).ToArray();
		}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message)
		{
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;
		// Added to an inactive scene object: its empty serialized fields are filled when the object wakes.
		[NonSerialized] internal bool _fillPending;

		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject?._transform;

		internal override string GetName() => _gameObject != null ? _gameObject._name : _name;

		internal override void SetName(string value)
		{
			if (_gameObject != null)
			{
				_gameObject._name = value ?? "";
			}
		}

		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;

		protected internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get => _localPosition;
			set => _localPosition = value;
		}

		public Quaternion localRotation
		{
			get => _localRotation;
			set => _localRotation = value;
		}

		public Vector3 localScale
		{
			get => _localScale;
			set => _localScale = value;
		}

		public Vector3 localEulerAngles
		{
			get => _localRotation.eulerAngles;
			set => _localRotation = Quaternion.Euler(value);
		}

		public Vector3 position
		{
			get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
			set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
			set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		/// <summary>
		/// Multiplies local scales axis by axis up the parent chain and ignores rotation, so a
		/// parent scaled (2, 1, 1) and turned 90 degrees about y still gives (2, 1, 1) for a unit
		/// child; Unity derives lossy scale from the combined world rotation and scale, which gives
		/// (1, 1, 2) there.
		/// </summary>
		public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

		public Vector3 forward
		{
			get => rotation * Vector3.forward;
			set => rotation = Quaternion.LookRotation(value);
		}

		public Vector3 up
		{
			get => rotation * Vector3.up;
			set => rotation = Quaternion.FromToRotation(Vector3.up, value);
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return _parent == null ? local : _parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
		public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);

		public Transform parent
		{
			get => _parent;
			set => SetParent(value, true);
		}

		public Transform root
		{
			get
			{
				var t = this;
				while (t._parent != null)
				{
					t = t._parent;
				}
				return t;
			}
		}

		public int childCount => _children.Count;

		public Transform GetChild(int index) => _children[index];

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == _parent)
			{
				return;
			}
			for (var t = p; t != null; t = t._parent)
			{
				if (t == this)
				{
					Debug.LogError("Cannot make a transform a child of itself.");
					return;
				}
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool was = _gameObject.activeInHierarchy;
			_parent?._children.Remove(this);
			_parent = p;
			p?._children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = p == null ? Vector3.one : p.lossyScale;
				_localScale = new Vector3(ps.x != 0f ? scale.x / ps.x : 0f, ps.y != 0f ? scale.y / ps.y : 0f, ps.z != 0f ? scale.z / ps.z : 0f);
			}
			Engine.ActivationChanged(_gameObject, was);
		}

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				t = t._children.Find(c => c._gameObject._name == part);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		public bool IsChildOf(Transform p)
		{
			for (var t = this; t != null; t = t._parent)
			{
				if (t == p)
				{
					return true;
				}
			}
			return false;
		}

		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public void SetSiblingIndex(int index)
		{
			// A root transform is left where it is here; Unity reorders root objects within their
			// scene for this call.
			if (_parent == null)
			{
				return;
			}
			var list = _parent._children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				_localRotation = _localRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var dir = worldPosition - position;
			if (dir.sqrMagnitude > 1E-10f)
			{
				rotation = Quaternion.LookRotation(dir, worldUp);
			}
		}

		public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal = 0
		}

		private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 _sizeDelta = new Vector2(100f, 100f);
		private Vector2 _pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
		public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
		public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
		public Vector2 pivot { get => _pivot; set => _pivot = value; }

		public Vector2 anchoredPosition
		{
			get => new Vector2(_localPosition.x, _localPosition.y);
			set => _localPosition = new Vector3(value.x, value.y, _localPosition.z);
		}

		public Vector2 offsetMin
		{
			get => anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
			set
			{
				var offset = value - offsetMin;
				_sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
			}
		}

		private Vector2 ParentSize => _parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);

		public Rect rect
		{
			get
			{
				var size = _sizeDelta + Vector2.Scale(ParentSize, _anchorMax - _anchorMin);
				return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			var d = _sizeDelta;
			d[i] = size - ParentSize[i] * (_anchorMax[i] - _anchorMin[i]);
			_sizeDelta = d;
		}
	}

	public static class RectTransformUtility
	{
		// Screen-space overlay reading: world units are screen pixels.
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			// The cam argument is ignored: the screen point goes straight into the rect's local
			// space as a world position, where Unity, given a camera, casts a ray through the
			// point onto the rect's plane.
			var local = rect.InverseTransformPoint(screenPoint);
			return rect.rect.Contains(new Vector2(local.x, local.y));
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled != value)
				{
					_enabled = value;
					Engine.EnabledChanged(this);
				}
			}
		}

		public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so._name = "";
			Engine.CallMessage(so, "Awake");
			Engine.CallMessage(so, "OnEnable");
			return so;
		}
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public readonly string menuItem;

		public ContextMenu(string itemName)
		{
			menuItem = itemName;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string menuName { get; set; }
		public string fileName { get; set; }
		public int order { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
