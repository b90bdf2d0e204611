namespace TestPlugins.DesertWars.Protobuff
{
	/// <summary>
	/// The two sides of a match. BotBrain names them A/B and the tutorial Blue/Red: the same two
	/// teams, so those names are aliases of Alpha and Beta.
	/// </summary>
	public enum Team : byte
	{
		None = 0,
		Alpha = 1,
		Beta = 2,
		A = Alpha,
		B = Beta,
		Blue = Alpha,
		Red = Beta
	}
}
