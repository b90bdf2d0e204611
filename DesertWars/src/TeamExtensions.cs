/*
 * Extension that looks up a player's team by player ID from the scoreboard state.
 */
using DesertWars;
using TestPlugins.DesertWars.Protobuff;
using UnityDI;

public static class TeamExtensions {
    private static ScoreboardStateHolder _scoreboardStateHolder;

    public static Team GetTeam(this PhotonPlayer player) {
        // The state holder is resolved once from the container and then cached for all later
        // calls.
        if (_scoreboardStateHolder == null) {
            _scoreboardStateHolder = ContainerHolder.Container.Resolve<ScoreboardStateHolder>();
        }
        return _scoreboardStateHolder.GetTeam(player.ID);
    }
    
}
