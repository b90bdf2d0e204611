using UnityEngine;

namespace DraviBex.Utils
{
	/// <summary>
	/// A behaviour that lives across scenes, so that coroutines started on it outlive the screens
	/// that start them.
	/// </summary>
	public class UpdateProvider : MonoBehaviour
	{
	}
}
