/// <summary>
/// The states of a GrabPoints match on this client, as GrabPointsGameMode follows them from the
/// server's messages. Entry is the state before the first server message.
/// </summary>
public class FSMGrabPoints
{
	public enum FsmState
	{
		Entry,
		Skirmish,
		PrepareToStart,
		Match,
		Countdown,
		MatchEnd
	}
}
