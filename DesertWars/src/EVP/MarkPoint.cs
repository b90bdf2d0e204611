/*
 * Plain mutable data for one tire mark point: several positions, a normal, a tangent, an intensity
 * and an index.
 */
using UnityEngine;

namespace EVP
{
	public class MarkPoint
	{
		public Vector3 pos = Vector3.zero;
		public Vector3 normal = Vector3.zero;
		public Vector4 tangent = Vector4.zero;
		public Vector3 posl = Vector3.zero;
		public Vector3 posr = Vector3.zero;
		public float intensity;
		public int lastIndex;
	}
}
