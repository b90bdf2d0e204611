/*
 * Finds the ground settings for a physics material with a linear scan; the first matching entry
 * wins, and null is returned when nothing matches.
 */
using UnityEngine;

namespace EVP
{
	public class GroundMaterialManager : MonoBehaviour
	{

		public GroundMaterial[] groundMaterials = new GroundMaterial[0];


		public GroundMaterial GetGroundMaterial(PhysicMaterial physicMaterial)
		{
			for (int i = 0, length = groundMaterials.Length; i < length; i++)
			{
				if (groundMaterials[i].physicMaterial == physicMaterial)
				{
					return groundMaterials[i];
				}
			}

			return null;
		}
	}
}
