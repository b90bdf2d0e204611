/*
 * Places the garage camera at the pose it had on Awake, at the point set for a car type, or beside
 * a weapon facing it; Awake also publishes the static instance.
 */
using System;
using UnityEngine;

namespace DesertWars
{
    /// <summary>Moves the garage camera: its start pose, a pose per car, or facing a weapon.</summary>
    public class GarageCameraController : MonoBehaviour
    {
        [Serializable]
        public class CarPreset
        {
            public CarType CarType;
            public Transform Point;
        }

        public static GarageCameraController instance;

        [SerializeField] private CarPreset[] _carPresets = new CarPreset[0];
        [SerializeField] private Vector3 _weaponCamOffset = new Vector3(1.5f, 1f, 2f);

        private Vector3 _startPosition;
        private Quaternion _startRotation;

        private void Awake()
        {
            instance = this;
            _startPosition = transform.position;
            _startRotation = transform.rotation;
        }

        public void ResetPosition()
        {
            transform.position = _startPosition;
            transform.rotation = _startRotation;
        }

        public void SetCarSelectionPreset(CarType carType)
        {
            // Only the first preset for a car type is used; a type with none, or an empty array,
            // gets the start pose.
            var preset = Array.Find(_carPresets, p => p.CarType == carType);
            if (preset == null)
            {
                ResetPosition();
                return;
            }
            transform.position = preset.Point.position;
            transform.rotation = preset.Point.rotation;
        }

        public void SetWeaponSelectionCam(Transform weapon)
        {
            // The offset is in the weapon's frame: with an unrotated weapon, the default (1.5, 1,
            // 2) puts the camera 1.5 right, 1 up and 2 ahead of it.
            transform.position = weapon.position + weapon.rotation * _weaponCamOffset;
            transform.LookAt(weapon);
        }
    }
}
