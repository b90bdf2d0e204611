/*
 * Activates the gameModes entry indexed by the static GameMode's integer value, and switches to
 * another entry whenever that value changes.
 */
using UnityEngine;

public class GameModePicker : MonoBehaviour 
{
	public static GameMode GameMode = global::GameMode.GrabPoints;
	private GameMode currentGameMode;
	public GameObject[] gameModes;

	void Awake()
	{
		gameModes[(int)GameMode].SetActive(true);
		currentGameMode = GameMode;
	}

	void Update()
	{
		if (currentGameMode != GameMode)
		{
			for (int i = 0; i < gameModes.Length; i++)
			{
				gameModes[i].SetActive(false);
			}
			gameModes[(int)GameMode].SetActive(true);
			currentGameMode = GameMode;
		}
	}
}
