// Stand-in for the Unity engine (rendering, audio, animation, physics): data holders and no-ops; nothing is drawn, heard or simulated.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	/// <summary>
	/// Gives the game's rendering, animation and physics calls values it can read back. Textures
	/// and cameras keep sizes and matrices, and Material and Mesh keep what is set in dictionaries
	/// and lists. Camera derives view, projection and screen points from its Transform, rect and
	/// Screen or target size. Rigidbody turns forces into velocity at the call. Shader.PropertyToID
	/// numbers names 1, 2, 3 in order of first use, shared by all callers.
	/// </summary>
	public enum FilterMode { Point = 0, Bilinear = 1 }
	public enum RenderTextureFormat { Default = 7, RG16 = 25 }
	public enum MeshTopology { Triangles = 0 }
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	public enum QueryTriggerInteraction { Ignore = 1 }

	public sealed class Sprite : Object
	{
	}

	public class Texture : Object
	{
		public int width { get; set; } = 2;
		public int height { get; set; } = 2;
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public sealed class Texture2D : Texture
	{
		private static Texture2D _white;

		public Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public static Texture2D whiteTexture => _white ?? (_white = new Texture2D(4, 4) { name = "UnityWhite" });
	}

	public struct RenderBuffer
	{
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public RenderBuffer colorBuffer => default;
		public RenderBuffer depthBuffer => default;

		/// <summary>
		/// Always a new texture, and ReleaseTemporary does nothing, where Unity reuses pooled
		/// textures between these calls.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer, format);
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

		/// <summary>
		/// Unknown names still give a shader here; Unity returns null when no shader of that name
		/// exists.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };

		public static int PropertyToID(string name)
		{
			if (!_ids.TryGetValue(name, out int id))
			{
				id = _ids.Count + 1;
				_ids[name] = id;
			}
			return id;
		}

		public static void EnableKeyword(string keyword) { }
		public static void DisableKeyword(string keyword) { }
		public static void SetGlobalFloat(string name, float value) { }
		public static void SetGlobalMatrix(string name, Matrix4x4 value) { }
		public static void SetGlobalTexture(string name, Texture value) { }
	}

	public class Material : Object
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (var pair in source._values)
			{
				_values[pair.Key] = pair.Value;
			}
		}

		private Material()
		{
		}

		public Shader shader { get; set; }

		public Color color
		{
			get => GetColor("_Color");
			set => SetColor("_Color", value);
		}

		public Color GetColor(string name) => _values.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
		public void SetColor(string name, Color value) => _values[name] = value;
		public void SetFloat(string name, float value) => _values[name] = value;
		/// <summary>
		/// Ids go under a separate "#" key, so a value set by id and one set by name are different
		/// entries; in Unity both reach the same property.
		/// </summary>
		public void SetFloat(int nameID, float value) => _values["#" + nameID] = value;
		public void SetTexture(string name, Texture value) => _values[name] = value;
		public void SetTextureOffset(string name, Vector2 value) => _values[name + "_ST"] = value;
		public bool SetPass(int pass) => true;
	}

	public class Mesh : Object
	{
		private readonly List<Vector3> _vertices = new List<Vector3>();
		private readonly List<Vector2> _uvs = new List<Vector2>();
		private readonly List<int> _indices = new List<int>();

		public Vector3[] vertices
		{
			get => _vertices.ToArray();
			set
			{
				_vertices.Clear();
				_vertices.AddRange(value ?? new Vector3[0]);
			}
		}

		public int vertexCount => _vertices.Count;

		public void Clear()
		{
			_vertices.Clear();
			_uvs.Clear();
			_indices.Clear();
		}

		public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
		/// <summary>
		/// Colors are dropped, unlike Unity, which stores them on the mesh.
		/// </summary>
		public void SetColors(List<Color> inColors) { }
		/// <summary>
		/// Channel and submesh are ignored: one UV list and one index list serve all of them, so
		/// SetTriangles and SetIndices overwrite each other, where Unity keeps one per channel and
		/// per submesh.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> uvs) { _uvs.Clear(); _uvs.AddRange(uvs); }
		public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); uvs.AddRange(_uvs); }
		public void SetTriangles(List<int> triangles, int submesh) { _indices.Clear(); _indices.AddRange(triangles); }
		public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(_indices); }
		public void SetIndices(int[] indices, MeshTopology topology, int submesh) { _indices.Clear(); _indices.AddRange(indices); }
		public void GetIndices(List<int> indices, int submesh) { indices.Clear(); indices.AddRange(_indices); }
		public void MarkDynamic() { }
		public void UploadMeshData(bool markNoLongerReadable) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
		public static void SetRenderTarget(RenderTexture rt) { }
		public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
	}

	public static class GL
	{
		/// <summary>
		/// Returned unchanged; Unity adjusts the matrix to the graphics API's conventions, which
		/// can flip Y or reverse depth.
		/// </summary>
		public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class GUI
	{
		public static void Label(Rect position, string text) { }
	}

	public class Renderer : Component
	{
		private bool _enabled = true;
		private Material _sharedMaterial;
		private Material[] _sharedMaterials;
		[NonSerialized] private bool _ownMaterial;

		public bool enabled { get => _enabled; set => _enabled = value; }
		public Material sharedMaterial { get => _sharedMaterial; set { _sharedMaterial = value; _ownMaterial = false; } }
		public Material[] sharedMaterials { get => _sharedMaterials ?? new[] { _sharedMaterial }; set => _sharedMaterials = value; }

		// As in Unity, reading material gives this renderer its own copy.
		public Material material
		{
			get
			{
				if (!_ownMaterial && _sharedMaterial != null)
				{
					_sharedMaterial = new Material(_sharedMaterial) { name = _sharedMaterial.name + " (Instance)" };
				}
				_ownMaterial = true;
				return _sharedMaterial;
			}
			set => sharedMaterial = value;
		}

		/// <summary>
		/// Gives the shared materials without copying them, unlike Unity, where reading materials
		/// gives the renderer its own instances.
		/// </summary>
		public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }
		/// <summary>
		/// A zero-size box at the Transform's position; Unity gives the world-space box around what
		/// is rendered.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Camera : Behaviour
	{
		public delegate void CameraCallback(Camera cam);

		public static CameraCallback onPreRender;

		private float _aspect = -1f;
		private Matrix4x4? _projection;
		private Matrix4x4? _worldToCamera;
		[NonSerialized] private readonly List<CommandBuffer> _buffers = new List<CommandBuffer>();

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }

		public static Camera main
		{
			get
			{
				foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					var cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled)
					{
						return cam;
					}
				}
				return null;
			}
		}

		public int pixelWidth => Mathf.RoundToInt((targetTexture != null ? targetTexture.width : Screen.width) * rect.width);
		public int pixelHeight => Mathf.RoundToInt((targetTexture != null ? targetTexture.height : Screen.height) * rect.height);

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, pixelWidth, pixelHeight);
			}
		}

		public float aspect
		{
			get => _aspect > 0f ? _aspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
			set => _aspect = value;
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (_projection.HasValue)
				{
					return _projection.Value;
				}
				if (orthographic)
				{
					return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set => _projection = value;
		}

		// Camera space looks down -z, as in Unity.
		public Matrix4x4 worldToCameraMatrix
		{
			get => _worldToCamera ?? Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			set => _worldToCamera = value;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var view = worldToCameraMatrix.MultiplyPoint3x4(position);
			var clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = Mathf.Abs(clip.w) < 1E-08f ? 1E-08f : clip.w;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var v = WorldToViewportPoint(position);
			var r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) => _buffers.Add(buffer);
		public void RemoveAllCommandBuffers() => _buffers.Clear();
		public void Render() { }
	}

	public class Projector : Behaviour
	{
		public Material material { get; set; }
		public float orthographicSize { get; set; } = 10f;
	}

	[Serializable]
	public class Gradient
	{
	}

	[Serializable]
	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}

		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	// Keys sorted by time; between two keys a cubic Hermite of their values and tangents, clamped outside them.
	public class AnimationCurve
	{
		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
		}

		public Keyframe[] keys { get; set; }

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
			{
				return 0f;
			}
			var sorted = (Keyframe[])keys.Clone();
			Array.Sort(sorted, (x, y) => x.time.CompareTo(y.time));
			if (time <= sorted[0].time)
			{
				return sorted[0].value;
			}
			for (int i = 1; i < sorted.Length; i++)
			{
				var a = sorted[i - 1];
				var b = sorted[i];
				if (time <= b.time)
				{
					float dt = b.time - a.time;
					if (dt <= 0f)
					{
						return b.value;
					}
					float t = (time - a.time) / dt;
					float t2 = t * t, t3 = t2 * t;
					return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
						+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
				}
			}
			return sorted[sorted.Length - 1].value;
		}
	}

	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant)
			{
				this.constant = constant;
			}

			public float constant { get; set; }

			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct MinMaxGradient
		{
			public MinMaxGradient(Color color)
			{
				this.color = color;
				gradient = null;
			}

			public MinMaxGradient(Gradient gradient)
			{
				color = Color.white;
				this.gradient = gradient;
			}

			public Color color { get; set; }
			public Gradient gradient { get; set; }

			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
			public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
		}

		public struct MainModule
		{
			internal ParticleSystem _ps;

			public MinMaxCurve startSize { get => _ps._startSize; set => _ps._startSize = value; }
			public MinMaxCurve startSpeed { get => _ps._startSpeed; set => _ps._startSpeed = value; }
			public MinMaxGradient startColor { get => _ps._startColor; set => _ps._startColor = value; }
		}

		public struct EmissionModule
		{
			internal ParticleSystem _ps;

			public MinMaxCurve rateOverTime { get => _ps._rateOverTime; set => _ps._rateOverTime = value; }
		}

		public struct ColorOverLifetimeModule
		{
			internal ParticleSystem _ps;

			public bool enabled { get => _ps._colorOverLifetimeEnabled; set => _ps._colorOverLifetimeEnabled = value; }
			public MinMaxGradient color { get => _ps._colorOverLifetime; set => _ps._colorOverLifetime = value; }
		}

		public struct ShapeModule
		{
			internal ParticleSystem _ps;

			public Vector3 scale { get => _ps._shapeScale; set => _ps._shapeScale = value; }
		}

		internal MinMaxCurve _startSize = 1f;
		internal MinMaxCurve _startSpeed = 5f;
		internal MinMaxGradient _startColor = Color.white;
		internal MinMaxCurve _rateOverTime = 10f;
		internal bool _colorOverLifetimeEnabled;
		internal MinMaxGradient _colorOverLifetime = Color.white;
		internal Vector3 _shapeScale = Vector3.one;
		private bool _playing;

		public MainModule main => new MainModule { _ps = this };
		public EmissionModule emission => new EmissionModule { _ps = this };
		public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { _ps = this };
		public ShapeModule shape => new ShapeModule { _ps = this };

		public Color startColor { get => _startColor.color; set => _startColor = value; }
		public bool isPlaying => _playing;
		public void Play() => _playing = true;
		public void Play(bool withChildren) => _playing = true;
		public void Stop() => _playing = false;
		public void Stop(bool withChildren) => _playing = false;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
	}

	public class AnimationClip : Object
	{
		public bool legacy { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal float _normalizedTime;

		public float normalizedTime => _normalizedTime;
	}

	// Each state is taken to last one second of game time after Play.
	public class Animator : Behaviour
	{
		[NonSerialized] private double _playTime;

		public void Play(string stateName) => Play(stateName, -1, 0f);
		public void Play(string stateName, int layer, float normalizedTime) => _playTime = Time.TimeD - normalizedTime;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { _normalizedTime = (float)(Time.TimeD - _playTime) };
	}

	public sealed class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();

		public AnimationClip clip { get; set; }
		public bool isPlaying { get; private set; }

		public bool Play() => isPlaying = clip != null;
		public bool Play(string animation) => isPlaying = _clips.ContainsKey(animation);
		public void AddClip(AnimationClip clip, string newName) => _clips[newName] = clip;
		public void Rewind() { }
		public void Stop() => isPlaying = false;
	}

	public class PhysicMaterial : Object
	{
	}

	public class Collider : Component
	{
		private bool _enabled = true;

		public bool enabled { get => _enabled; set => _enabled = value; }
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class WheelCollider : Collider
	{
		// Nothing falls, so a wheel in play stands on the ground.
		public bool isGrounded => enabled && gameObject.activeInHierarchy;

		public void GetWorldPose(out Vector3 pos, out Quaternion quat)
		{
			pos = transform.position;
			quat = transform.rotation;
		}
	}

	// Keeps its values; forces change velocity plainly; nothing moves on its own.
	public class Rigidbody : Component
	{
		private float _mass = 1f;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get => _mass; set => _mass = Mathf.Max(1E-07f, value); }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;

		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		public void MovePosition(Vector3 position) => transform.position = position;
		public void MoveRotation(Quaternion rot) => transform.rotation = rot;

		/// <summary>
		/// Velocity changes at the call: with fixedDeltaTime 0.02 and mass 2, Force (10, 0, 0) adds
		/// (0.1, 0, 0), where Unity applies Force and Acceleration during the next physics step.
		/// </summary>
		private Vector3 Change(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return force * (Time.fixedDeltaTime / _mass);
				case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
				case ForceMode.Impulse: return force / _mass;
				default: return force;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (!isKinematic)
			{
				velocity += Change(force, mode);
			}
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode) => AddForce(transform.TransformDirection(force), mode);
		/// <summary>
		/// The position is ignored, so no spin results, unlike Unity, which adds torque when the
		/// force is off the centre of mass.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => AddForce(force, mode);

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (!isKinematic)
			{
				angularVelocity += Change(torque, mode);
			}
		}

		/// <summary>
		/// upwardsModifier is added as an upward part of the direction before normalizing, where
		/// Unity lowers the explosion point by it; linear falloff means radius 10 at distance 5
		/// gives half the force.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			var dir = position - explosionPosition;
			float distance = dir.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius)
			{
				return;
			}
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			var push = (distance > 1E-05f ? dir / distance : Vector3.up) + Vector3.up * upwardsModifier;
			AddForce(push.normalized * (explosionForce * falloff), mode);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
	}

	// No physics world: casts meet the colliders' world bounds, as the triggers do (nearest first).
	public static class Physics
	{
		public const int AllLayers = -1;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			var hits = Triggers.Cast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
			hitInfo = hits.Count > 0 ? hits[0] : default;
			return hits.Count > 0;
		}

		public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			var hits = Triggers.Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
			int count = Mathf.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++)
			{
				results[i] = hits[i];
			}
			return count;
		}
		public static void IgnoreCollision(Collider collider1, Collider collider2) { }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum CameraEvent
	{
		BeforeForwardOpaque = 4
	}

	public class CommandBuffer : IDisposable
	{
		public void DrawRenderer(Renderer renderer, Material material) { }
		public void Dispose() { }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}

	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			_values[name] = value;
			return true;
		}

		/// <summary>
		/// Always true, giving 0 for a name never set; Unity returns false for a name that is not
		/// an exposed parameter.
		/// </summary>
		public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value) || (value = 0f) == 0f;
	}
}

namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object
	{
		private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

		// Blank sprites, one per name, so the same name gives the same sprite.
		public Sprite GetSprite(string name)
		{
			if (!_sprites.TryGetValue(name, out var sprite))
			{
				sprite = new Sprite { name = name };
				_sprites[name] = sprite;
			}
			return sprite;
		}
	}
}
