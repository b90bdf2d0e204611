/*
 * Each LateUpdate it finds the target's position in the space of the yaw joint's parent. It turns
 * that position into a heading for the yaw joint and an elevation for the pitch joint, then
 * rotates both toward those angles by at most _turnSpeed degrees a second. With no target, both
 * joints return to identity at the same rate.
 */
using DraviBex.SharedLogic.Modules;
using UnityEngine;

namespace Forge3D
{
    /// <summary>Turns the weapon's yaw and pitch joints toward the selector's target, and back ahead without one.</summary>
    public class F3DPlayerTurretController2 : MonoBehaviour
    {
        [SerializeField] private float _turnSpeed = 360f;

        private F3DWeaponView _view;

        public DesertWars.TargetSelector TargetSelector { get; set; }

        public WeaponUpgradeDef weapon { get; set; }

        private void LateUpdate()
        {
            if (_view == null)
            {
                _view = GetComponentInChildren<F3DWeaponView>(true);
            }
            if (_view == null || _view.Yaw == null || _view.Pitch == null)
            {
                return;
            }

            var yaw = Quaternion.identity;
            var pitch = Quaternion.identity;
            var target = TargetSelector != null ? TargetSelector.targetCar : null;
            if (target != null && _view.Yaw.parent != null)
            {
                // This is the offset from the yaw joint to the target. A target at (3, 0, 3) from
                // the joint gives a yaw of 45°.
                var local = _view.Yaw.parent.InverseTransformPoint(target.transform.position) - _view.Yaw.localPosition;
                yaw = Quaternion.Euler(0f, Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg, 0f);
                var flat = new Vector2(local.x, local.z).magnitude;
                // The elevation is taken against the horizontal distance and negated, because a
                // positive x rotation tips the barrel down. For an offset of (0, 1, 1), atan2
                // gives 45°, so the pitch is -45° and the barrel aims up.
                pitch = Quaternion.Euler(-Mathf.Atan2(local.y, flat) * Mathf.Rad2Deg, 0f, 0f);
            }
            var step = _turnSpeed * Time.deltaTime;
            _view.Yaw.localRotation = Quaternion.RotateTowards(_view.Yaw.localRotation, yaw, step);
            _view.Pitch.localRotation = Quaternion.RotateTowards(_view.Pitch.localRotation, pitch, step);
        }
    }
}
