/*
 * Serializable settings that tie one physics material to its tire mark renderer, particle emitter,
 * surface type, grip and drag.
 */
using UnityEngine;

namespace EVP
{
	[System.Serializable]
	public class GroundMaterial
	{
		public PhysicMaterial physicMaterial;
		public TireMarksRenderer marksRenderer;
		public TireParticleEmitter particleEmitter;

		public enum SurfaceType
		{
			Hard,
			Soft
		}

		public SurfaceType surfaceType;
		public float grip = 1.0f;
		public float drag = 0.1f;
	}
}
