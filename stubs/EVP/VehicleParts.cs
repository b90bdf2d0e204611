// Stand-in for the other parts of Edy's Vehicle Physics (EVP) that the game names: the camera controller (with the
// game's secondary target on its smooth follow), damage, audio, tire marks and tire particles. Nothing is drawn or
// heard; the camera sits behind its target.
using System;
using UnityEngine;

namespace EVP
{
	[Serializable]
	public class CameraSmoothFollow
	{
		public enum SecondaryTargetMode
		{
			FastAndWide,
			SlowAndNarrow
		}

		// Kept in view beside the target, when set.
		public Transform secondaryTarget;
		public SecondaryTargetMode secondaryTargetMode;
		public float returnDamping = 0.5f;
	}

	public class VehicleCameraController : MonoBehaviour
	{
		public enum Mode
		{
			SmoothFollow,
			MouseOrbit,
			LookAt
		}

		private const float Distance = 10f;
		private const float Height = 5f;

		public Transform target;
		public Mode mode = Mode.SmoothFollow;
		public CameraSmoothFollow smoothFollow = new CameraSmoothFollow();

		private void LateUpdate()
		{
			if (target == null)
			{
				return;
			}
			if (mode == Mode.SmoothFollow)
			{
				// Behind the target, on the side away from the secondary target, so that both are in view.
				Vector3 ahead = smoothFollow.secondaryTarget != null ? smoothFollow.secondaryTarget.position - target.position : target.forward;
				ahead.y = 0f;
				ahead = ahead.sqrMagnitude > 1E-06f ? ahead.normalized : Vector3.forward;
				transform.position = target.position - ahead * Distance + Vector3.up * Height;
			}
			if (mode != Mode.MouseOrbit)
			{
				transform.LookAt(target);
			}
		}
	}

	public class VehicleDamage : MonoBehaviour
	{
		// No mesh is deformed, so there is nothing to mend.
		public void Repair()
		{
		}
	}

	public class VehicleAudio : MonoBehaviour
	{
	}

	public class TireMarksRenderer : MonoBehaviour
	{
	}

	public class TireParticleEmitter : MonoBehaviour
	{
	}
}
