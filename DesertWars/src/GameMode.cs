/// <summary>
/// The battle scene's game modes, in the order of GameModePicker.gameModes: the team match, and
/// Skirmish, the tutorial mission against one bot (a room without the game server, so without a
/// scoreboard). Unknown names no mode root.
/// </summary>
public enum GameMode
{
	GrabPoints = 0,
	Skirmish = 1,
	Unknown = 2
}
