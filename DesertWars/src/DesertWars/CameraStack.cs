using System.Collections.Generic;
using UnityEngine;

namespace DesertWars
{
    /// <summary>The menu cameras in show order: the last pushed draws on top.</summary>
    public class CameraStack
    {
        private readonly List<Camera> _cameras = new List<Camera>();

        /// <summary>
        /// The camera that draws on top: the last pushed that still exists; with none pushed, the
        /// enabled main camera.
        /// </summary>
        public Camera TopCamera
        {
            get
            {
                _cameras.RemoveAll(c => c == null);
                if (_cameras.Count > 0)
                {
                    return _cameras[_cameras.Count - 1];
                }
                Camera main = null;
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled && go.activeInHierarchy)
                    {
                        main = camera;
                    }
                }
                return main;
            }
        }

        public void Push(Camera camera)
        {
            _cameras.Remove(camera);
            _cameras.Add(camera);
            UpdateDepths();
        }

        public void RemoveCamera(Camera camera)
        {
            _cameras.Remove(camera);
            UpdateDepths();
        }

        private void UpdateDepths()
        {
            for (int i = 0; i < _cameras.Count; i++)
            {
                _cameras[i].depth = i + 1;
            }
        }
    }
}
