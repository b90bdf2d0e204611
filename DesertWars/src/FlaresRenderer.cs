/*
 * Image effect that adds glow for every FlareProxy. Each frame it merges one copy of the flare
 * mesh per proxy into a single dynamic mesh and draws it into a black buffer that shares the
 * frame's depth. It then downsamples and blurs that buffer twice and adds the result onto the
 * frame. Indices and UVs are rebuilt only when FlareProxy's instance-list timestamp changes;
 * vertices and colours are rewritten every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlaresRenderer : MonoBehaviour
{
  [SerializeField]
  private Material _material;

  [SerializeField]
  private Mesh _flareMesh;

  [SerializeField]
  private bool _drawOcclusionBuffer;

  [SerializeField]
  private Texture _flareTexture;

  private Material _flareIntensityMaterial;
  private Material _blitAddMaterial;
  private Mesh _mesh;
  /// <summary>
  /// These lists are reused between frames; after a rebuild _indices and _triangles hold the
  /// combined topology for all instances.
  /// </summary>
  private List<Vector3> _vertices = new List<Vector3>();
  private List<int> _indices = new List<int>();
  private List<int> _triangles = new List<int>();
  private List<Color> _colors = new List<Color>();
  private int _instanceListTimestamp;

  private void Start()
  {
    _mesh = new Mesh();
    _mesh.MarkDynamic();
    _flareIntensityMaterial = new Material(Shader.Find("Unlit/FlareBuffer"));
    _blitAddMaterial = new Material(Shader.Find("Hidden/AdditiveBlit"));
  }

  private void OnDestroy()
  {
    Destroy(_flareIntensityMaterial);
    Destroy(_blitAddMaterial);
  }

  private void OnRenderImage(RenderTexture src, RenderTexture dest)
  {
    RebuildMesh();
    RenderTexture flareSource = RenderTexture.GetTemporary(src.width, src.height, src.depth, src.format);
    // Using the frame's depth buffer lets scene geometry in front of a flare hide it.
    Graphics.SetRenderTarget(flareSource.colorBuffer, src.depthBuffer);
    GL.Clear(false, true, new Color(0, 0, 0, 1));
    _flareIntensityMaterial.SetTexture("_MainTex", _flareTexture);
    // If the pass can't be set, the frame passes through unchanged and the buffer is released.
    if (!_flareIntensityMaterial.SetPass(0))
    {
      Graphics.Blit(src, dest);
      RenderTexture.ReleaseTemporary(flareSource);
      return;
    }

    Graphics.DrawMeshNow(_mesh, Matrix4x4.identity);

    // Blur buffers are a quarter and then an eighth of the frame, e.g. 1920x1080 gives 480x270 and
    // 240x135.
    RenderTexture blurSrc = RenderTexture.GetTemporary(flareSource.width / 4, flareSource.height / 4, src.depth, src.format);
    RenderTexture blurDst = RenderTexture.GetTemporary(blurSrc.width / 2, blurSrc.height / 2, src.depth, src.format);
    Graphics.Blit(flareSource, blurSrc);
    DoBlur(blurSrc, blurDst);
    // Blurring there and back leaves the final result in blurSrc.
    DoBlur(blurDst, blurSrc);

    // The glow is added into src, then src is copied to dest.
    Graphics.Blit(blurSrc, src, _blitAddMaterial);
    Graphics.Blit(src, dest);
    if (_drawOcclusionBuffer)
    {
      // Debug view: replaces the output with the blurred buffer.
      Graphics.Blit(blurSrc, dest);
    }

    RenderTexture.ReleaseTemporary(flareSource);
    RenderTexture.ReleaseTemporary(blurSrc);
    RenderTexture.ReleaseTemporary(blurDst);
  }

  private void DoBlur(RenderTexture from, RenderTexture to)
  {
    // Draws the flare mesh again into the target, with _material reading the previous buffer.
    Graphics.SetRenderTarget(to);
    GL.Clear(true, true, new Color(0, 0, 0, 1));
    _material.SetTexture("_FlareBuffer", from);
    _material.SetPass(0);
    Graphics.DrawMeshNow(_mesh, Matrix4x4.identity);
  }

  private void RebuildMesh()
  {
    List<FlareProxy> instances = FlareProxy.Instances;
    Quaternion rotation = transform.rotation;
    Vector3 backward = -transform.forward;
    if (FlareProxy.InstanceListTimestamp != _instanceListTimestamp)
    {
      // With no instances the cleared mesh stays empty and draws nothing.
      _mesh.Clear();
      if (instances.Count == 0)
      {
        return;
      }
    }

    _vertices.Clear();
    _colors.Clear();
    Vector3[] vertices = _flareMesh.vertices;
    for (int instanceIndex = 0; instanceIndex < instances.Count; ++instanceIndex)
    {
      // Facing is the square root of the clamped dot product between this object's backward and
      // the flare's forward, e.g. dot 0.25 gives 0.5; flares turned away get 0.
      float facing = Mathf.Clamp01(Vector3.Dot(backward, instances[instanceIndex].transform.forward));
      facing = Mathf.Sqrt(facing);
      for (int vertexIndex = 0; vertexIndex < vertices.Length; ++vertexIndex)
      {
        _colors.Add(instances[instanceIndex].GetColor() * facing);
      }

      // Flares facing away collapse to the origin, so every instance keeps the same vertex count
      // and the shared indices stay valid.
      if (facing == 0f)
      {
        for (int vertexIndex = 0; vertexIndex < vertices.Length; ++vertexIndex)
        {
          _vertices.Add(Vector3.zero);
        }
      }
      else
      {
        Transform proxyTransform = instances[instanceIndex].transform;
        // Every copy takes this renderer's rotation, so it faces the view, with the proxy's
        // position and scale.
        Matrix4x4 flareMatrix = Matrix4x4.TRS(proxyTransform.position, rotation, proxyTransform.localScale);
        for (int vertexIndex = 0; vertexIndex < vertices.Length; ++vertexIndex)
        {
          _vertices.Add(flareMatrix.MultiplyPoint3x4(vertices[vertexIndex]));
        }
      }
    }

    _mesh.SetVertices(_vertices);
    _mesh.SetColors(_colors);
    if (FlareProxy.InstanceListTimestamp != _instanceListTimestamp)
    {
      _indices.Clear();
      _triangles.Clear();
      _instanceListTimestamp = FlareProxy.InstanceListTimestamp;
      _flareMesh.GetIndices(_indices, 0);
      int indexCount = _indices.Count;
      _flareMesh.GetTriangles(_triangles, 0);
      int triangleIndexCount = _triangles.Count;
      List<Vector2> uvs = new List<Vector2>();
      _flareMesh.GetUVs(0, uvs);
      // Instance 0 reuses the source lists; each further instance appends a copy offset by
      // instanceIndex * vertexCount, e.g. a 4-vertex quad puts instance 2 at vertices 8..11.
      for (int instanceIndex = 1; instanceIndex < instances.Count; ++instanceIndex)
      {
        int vertexOffset = instanceIndex * _flareMesh.vertexCount;
        for (int i = 0; i < indexCount; ++i)
        {
          _indices.Add(_indices[i] + vertexOffset);
        }

        for (int i = 0; i < triangleIndexCount; ++i)
        {
          _triangles.Add(_triangles[i] + vertexOffset);
        }

        for (int i = 0; i < _flareMesh.vertexCount; ++i)
        {
          uvs.Add(uvs[i]);
        }
      }

      _mesh.SetIndices(_indices.ToArray(), MeshTopology.Triangles, 0);
      _mesh.SetTriangles(_triangles, 0);
      _mesh.SetUVs(0, uvs);
    }

    // Passing false keeps the mesh readable, which the rewrite on later frames needs.
    _mesh.UploadMeshData(false);
  }
}
