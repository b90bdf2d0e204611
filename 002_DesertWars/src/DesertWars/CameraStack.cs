using System.Collections.Generic;
using UnityEngine;

namespace DesertWars
{
    /// <summary>The menu cameras in show order: the last pushed draws on top.</summary>
    public class CameraStack
    {
        private readonly List<Camera> _cameras = new List<Camera>();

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
