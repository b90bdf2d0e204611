/*
 * Renders a planar shadow map from this object's camera for the main camera and publishes it to
 * shaders as globals. Casters register renderers, which are baked into a command buffer drawn with
 * a shadowcaster material before opaques; the buffer is rebuilt only after that list changes. On
 * each pre-render of the main camera it places the light camera and fits an orthographic box
 * around the main frustum within the shadow clip range. It then sets the matrices and texture that
 * receiving shaders read. Disabling resets those globals to neutral values.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class PlanarShadowRenderer : MonoBehaviour
{
  /// <summary>
  /// Fits the light camera's orthographic box around the main camera's perspective frustum, cut to
  /// the shadow near and far planes.
  /// </summary>
  private class ShadowOrthoMatrix
  {
    /// <summary>
    /// The corners of the clip-space cube, unprojected to world space by the inverse
    /// view-projection.
    /// </summary>
    public static readonly Vector3[] FrustumPoints = new Vector3[8]
    {
      new Vector3(1f, 1f, 1f),
      new Vector3(1f, -1f, 1f),
      new Vector3(1f, 1f, -1f),
      new Vector3(1f, -1f, -1f),
      new Vector3(-1f, 1f, 1f),
      new Vector3(-1f, -1f, 1f),
      new Vector3(-1f, 1f, -1f),
      new Vector3(-1f, -1f, -1f)
    };

    public Matrix4x4 InverseViewProject;
    public float FarClipPlane;
    public Vector3 Offset;
    public Camera MainCamera;
    public Camera LightCamera;
    public float ShadowNearClipPlane;
    public float ShadowFarClipPlane;

    public Matrix4x4 CalculateOrthoShadowMatrix()
    {
      var frustumMatrix = CalculateFrustumMatrix();
      // The corners end up in light view space, because the frustum matrix is the light view times
      // the inverse main view-projection.
      var points = FrustumPoints.Select(p => frustumMatrix.MultiplyPoint(p));
      var bounds = CalculateFrustumBounds(points);
      float right = bounds.center.x + bounds.extents.x;
      float left = bounds.center.x - bounds.extents.x;
      float top = bounds.center.y + bounds.extents.y;
      float bottom = bounds.center.y - bounds.extents.y;
      FarClipPlane = bounds.size.z;
      // The caller adds Offset to the light camera's position, moving it along its forward by
      // minus the box's largest view-space z.
      Offset = LightCamera.transform.forward * -(bounds.center.z + bounds.extents.z);
      return Matrix4x4.Ortho(left, right, bottom, top, -FarClipPlane, FarClipPlane);
    }

    public Matrix4x4 CalculateViewProjectInverse()
    {
      Matrix4x4 projection = Matrix4x4.Perspective(MainCamera.fieldOfView, MainCamera.aspect,
        ShadowNearClipPlane,
        ShadowFarClipPlane);
      // The shadow clip range replaces the camera's own planes, so only that depth band, 1 to 40
      // by default, gets shadows.
      return (projection * MainCamera.worldToCameraMatrix).inverse;
    }

    private Matrix4x4 CalculateFrustumMatrix()
    {
      Matrix4x4 lightViewMatrix = LightCamera.worldToCameraMatrix;
      return lightViewMatrix * CalculateViewProjectInverse();
    }

    private Bounds CalculateFrustumBounds(IEnumerable<Vector3> frustumPoints)
    {
      // A default Bounds starts at the origin with zero size, so the light camera's own position
      // is always inside the box.
      var result = new Bounds();
      foreach (var point in frustumPoints)
      {
        result.Encapsulate(point);
      }

      return result;
    }
  }

  [SerializeField]
  private RenderTexture _shadowTexture;

  [SerializeField]
  private int _shadowResolutionX = 1024;

  [SerializeField]
  private int _shadowResolutionY = 384;

  [SerializeField]
  private float _shadowNearClipPlane = 1;

  [SerializeField]
  private float _shadowFarClipPlane = 40;

  private Camera _camera;
  private CommandBuffer _commandBuffer;
  private bool _shouldUpdateCommandBuffer;
  private Material _shadowcasterMaterial;
  private Color _farClipPlaneDepth;
  /// <summary>
  /// Duplicates are allowed: a renderer added twice is drawn twice, and Remove takes out one entry.
  /// </summary>
  private List<Renderer> _renderers = new List<Renderer>();
  private Matrix4x4 _rotationDelta;
  private ShadowOrthoMatrix _shadowOrthoMatrix = new ShadowOrthoMatrix();
  private Camera _targetCamera;
  /// <summary>
  /// Set by the last instance enabled and cleared on destroy; casters enabled while it is null are
  /// never registered.
  /// </summary>
  public static PlanarShadowRenderer Instance { get; private set; }

  private void Start()
  {
    // Background depth is 0.999 split into two channels: 0.999 * 255 = 254.745 gives y 0.745, and
    // x = 0.999 - 0.745 / 255 ≈ 0.99608.
    Vector2 encodedDepth = EncodeFloatRG(0.999f);
    _farClipPlaneDepth = new Color(encodedDepth.x, encodedDepth.y, 0, 0);
    _shadowcasterMaterial = new Material(Shader.Find("Unlit/Shadowcaster"));
  }

  private void OnEnable()
  {
    Instance = this;
    // Neutral globals apply until a shadow map exists: white textures and a zero-scale matrix.
    Shader.SetGlobalTexture("_PlanarShadowTexture", Texture2D.whiteTexture);
    Shader.SetGlobalTexture("_PlanarShadowNoise", Texture2D.whiteTexture);
    Shader.SetGlobalMatrix("_PlanarShadowMatrix_VP", Matrix4x4.Scale(Vector3.zero));
    Shader.EnableKeyword("ENABLE_PLANAR_SHADOWS");
    // Rendering is driven from every camera's pre-render, filtered to the cached main camera.
    Camera.onPreRender += OnCameraPreRender;
  }

  private void OnDisable()
  {
    if (_camera != null)
    {
      _camera.targetTexture = null;
    }

    _camera = null;
    // Clearing _camera makes the next pre-render create the map again.
    DestroyImmediate(_shadowTexture);
    Shader.SetGlobalTexture("_PlanarShadowTexture", Texture2D.whiteTexture);
    Shader.SetGlobalTexture("_PlanarShadowNoise", Texture2D.whiteTexture);
    Shader.SetGlobalMatrix("_PlanarShadowMatrix_VP", Matrix4x4.Scale(Vector3.zero));
    Shader.DisableKeyword("ENABLE_PLANAR_SHADOWS");
    Camera.onPreRender -= OnCameraPreRender;
  }

  private void OnDestroy()
  {
    DestroyImmediate(_shadowcasterMaterial);
    _renderers.Clear();
    Instance = null;
  }

  private void Update()
  {
    _targetCamera = Camera.main;
  }

  public void AddRenderer(Renderer renderer)
  {
    _renderers.Add(renderer);
    _shouldUpdateCommandBuffer = true;
  }

  public void RemoveRenderer(Renderer renderer)
  {
    _renderers.Remove(renderer);
    _shouldUpdateCommandBuffer = true;
  }

  private void OnCameraPreRender(Camera cam)
  {
    if (cam != _targetCamera)
    {
      return;
    }

    // On the first matching pre-render, builds a point-filtered RG16 target with a 16-bit depth
    // buffer, cleared to the encoded far depth.
    if (_camera == null)
    {
      _camera = GetComponent<Camera>();
      _shadowTexture = new RenderTexture(_shadowResolutionX, _shadowResolutionY, 16, RenderTextureFormat.RG16);
      _shadowTexture.hideFlags = HideFlags.DontSave;
      _shadowTexture.filterMode = FilterMode.Point;
      _camera.backgroundColor = _farClipPlaneDepth;
      _camera.targetTexture = _shadowTexture;
      Shader.SetGlobalTexture("_PlanarShadowTexture", _shadowTexture);
    }

    if (_shouldUpdateCommandBuffer)
    {
      _shouldUpdateCommandBuffer = false;
      if (_commandBuffer != null)
      {
        // This also strips any other command buffers attached to this camera.
        _camera.RemoveAllCommandBuffers();
        _commandBuffer.Dispose();
      }

      _commandBuffer = GenerateCommandBuffer();
      _camera.AddCommandBuffer(CameraEvent.BeforeForwardOpaque, _commandBuffer);
    }

    // The light camera starts at the main camera's position; the fitted Offset is added after the
    // projection is computed.
    _camera.transform.position = _targetCamera.transform.position;
    SetupShadowOrthoMatrix();
    Matrix4x4 projectionMatrix = _shadowOrthoMatrix.CalculateOrthoShadowMatrix();
    _camera.transform.position += _shadowOrthoMatrix.Offset;
    _camera.farClipPlane = _shadowOrthoMatrix.FarClipPlane;
    _camera.projectionMatrix = projectionMatrix;
    Matrix4x4 gpuProjectionMatrix = GL.GetGPUProjectionMatrix(projectionMatrix, true);
    Matrix4x4 mainMatrix = gpuProjectionMatrix * _camera.transform.worldToLocalMatrix;
    // Rotates and shifts clip space so the main camera's projected position lands at x -0.95, e.g.
    // rotated x -0.3 gets a shift of -1 + 0.3 + 0.05 = -0.65.
    Vector3 pivotCameraPosition = mainMatrix.MultiplyPoint(_targetCamera.transform.position);
    pivotCameraPosition.z = 0;
    var rotationToPivotPosition =
      Matrix4x4.Rotate(Quaternion.FromToRotation(pivotCameraPosition.normalized, Vector3.left));
    var translationToPivotPosition = Matrix4x4.Translate(new Vector3(-1 -
      rotationToPivotPosition.MultiplyPoint(pivotCameraPosition).x + 0.05f, 0, 0));
    mainMatrix = translationToPivotPosition * rotationToPivotPosition * mainMatrix;
    Shader.SetGlobalMatrix("_PlanarShadowMatrix_VP", mainMatrix);
    Shader.SetGlobalMatrix("_PlanarShadowMatrix_PI",
      (translationToPivotPosition * rotationToPivotPosition * gpuProjectionMatrix).inverse);
    Shader.SetGlobalMatrix("_PlanarShadowMatrix_V", _camera.transform.worldToLocalMatrix);
    Shader.SetGlobalFloat("_PlanarShadowFarClipPlane", _shadowOrthoMatrix.FarClipPlane);
    // Renders into the shadow texture by hand, only after all globals are set.
    _camera.Render();
  }

  private CommandBuffer GenerateCommandBuffer()
  {
    var cb = new CommandBuffer();
    foreach (var r in _renderers)
    {
      cb.DrawRenderer(r, _shadowcasterMaterial);
    }

    return cb;
  }

  /// <summary>
  /// Splits a value from 0 up to but not including 1 into a coarse and a fine channel; 1 or more
  /// wraps through Frac.
  /// </summary>
  private static Vector2 EncodeFloatRG(float v)
  {
    Vector2 kEncodeMul = new Vector2(1.0f, 255.0f);
    float kEncodeBit = 1.0f / 255.0f;
    Vector2 enc = kEncodeMul * v;
    enc.x = Frac(enc.x);
    enc.y = Frac(enc.y);
    enc.x -= enc.y * kEncodeBit;
    return enc;
  }

  private static float Frac(float value)
  {
    // Truncation goes toward zero, so negative inputs give negative fractions.
    return value - (float) System.Math.Truncate(value);
  }

  private void SetupShadowOrthoMatrix()
  {
    _shadowOrthoMatrix.MainCamera = _targetCamera;
    _shadowOrthoMatrix.LightCamera = _camera;
    _shadowOrthoMatrix.ShadowNearClipPlane = _shadowNearClipPlane;
    _shadowOrthoMatrix.ShadowFarClipPlane = _shadowFarClipPlane;
  }
}
