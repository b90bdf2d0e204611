using UnityEngine;

namespace DraviBex.ClientConfig
{
	/// <summary>The client's settings asset.</summary>
	public class Config : ScriptableObject
	{
		/// <summary>The profile is kept on this device, with no game server behind it.</summary>
		public bool UseLocalState = true;

		/// <summary>The request server, which takes account requests such as DeleteUser.</summary>
		public string RequestServerIp = "requests.game.example";
		public int RequestServerPort = 8002;
	}
}
