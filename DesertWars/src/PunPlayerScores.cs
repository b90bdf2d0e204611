using ExitGames.Client.Photon;

/// <summary>
/// This class adds the property "score", to make it easy to use
/// the Custom Properties of PhotonPlayer in PUN. It's basically a
/// wrapper for the otherwise more complex access to Custom Properties
/// on Photon.
/// </summary>
public static class ScoreExtensions
{
    public static void SetScore(this PhotonPlayer player, int newScore)
    {
        Hashtable score = new Hashtable();  // using PUN's implementation of Hashtable
        score["score"] = newScore;

        player.SetCustomProperties(score);  // this locally sets the score and will sync it in-game asap.
    }

    public static void AddScore(this PhotonPlayer player, int scoreToAddToCurrent)
    {
        int current = player.GetScore();
        // Adds to the locally known score, e.g. 5 plus 3 writes 8.
        current = current + scoreToAddToCurrent;

        Hashtable score = new Hashtable();  // using PUN's implementation of Hashtable
        score["score"] = current;

        player.SetCustomProperties(score);  // this locally sets the score and will sync it in-game asap.
    }

    public static int GetScore(this PhotonPlayer player)
    {
        object score;
        // A player without a score property counts as 0; a stored value that is not an int makes
        // the cast throw.
        if (player.CustomProperties.TryGetValue("score", out score))
        {
            return (int)score;
        }

        return 0;
    }
}


public class PunPlayerScores : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Same key the score extension methods read and write.
	/// </summary>
	public const string PlayerScoreProp = "score";
}
