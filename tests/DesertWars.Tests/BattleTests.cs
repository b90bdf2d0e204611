/*
 * Tests of one match from the menu to its end, each driven through a PlayerSession: Run takes an
 * ordered list of steps (strings such as "press", "wait", "key" and "screen", mixed with inline
 * actions) and returns text that the assertions search, and the tests also check the game's
 * modules and PhotonNetwork after it returns. PickUp and Drop build actions that send the server
 * the pickup or drop message of the player's car for given barrel ids, so a test can hand its team
 * barrels without driving to them. Steps run in order, so an action placed after a wait sees the
 * game as that wait left it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.SharedLogic.Modules;
using S;
using TestPlugins.DesertWars.Protobuff;
using UnityDI;
using UnityEngine;
using Xunit;
using static DesertWars.Tests.PlayerSession;

namespace DesertWars.Tests
{
	public class BattleTests
	{
		// The local player is actor 1: its car's view id is 1001.
		private const int PlayerCarViewId = 1001;

		/// <summary>
		/// Gives null until some car in PlayersList has view id 1001, so any step that reads it
		/// must come after Play has had time to spawn the car.
		/// </summary>
		private static CarScript PlayerCar => CarScript.PlayersList.FirstOrDefault(c => c != null && c.PhotonView.viewID == PlayerCarViewId);

		// What the car's pickup trigger reports to the server, for barrels that a test's call hands the player's car.
		private static Action PickUp(params int[] itemIds)
		{
			return () =>
			{
				foreach (var itemId in itemIds)
				{
					// One message per id, in the order given, each naming the player's car as the
					// one that picked the barrel up.
					PhotonServerInterface.SendMessageToServer(new DesertWarsClientMessage { OnPickupItem = new PickupItemEvent { ItemId = itemId, PlayerPhotonViewId = PlayerCarViewId } });
				}
			};
		}

		/// <summary>
		/// The same event body as PickUp, but sent in the OnDropItem field, for the same car.
		/// </summary>
		private static Action Drop(params int[] itemIds)
		{
			return () =>
			{
				foreach (var itemId in itemIds)
				{
					PhotonServerInterface.SendMessageToServer(new DesertWarsClientMessage { OnDropItem = new PickupItemEvent { ItemId = itemId, PlayerPhotonViewId = PlayerCarViewId } });
				}
			};
		}

		/// <summary>
		/// Enumerable.Range(100, 10) gives the ten consecutive ids 100 to 109.
		/// </summary>
		private static readonly int[] TenBarrels = Enumerable.Range(100, 10).ToArray();

		[Fact]
		public void PlayTakesThePlayerIntoAMatchOnItsTeamsSpawnPoint()
		{
			using (var player = new PlayerSession())
			{
				Vector3 carPosition = Vector3.zero, spawnPosition = Vector3.one;
				Team team = Team.None;
				// While the match is prepared, cars stand still.
				var output = player.Run("press MainMenuScreen.Play", "wait 2", (Action)(() =>
				{
					// Read two seconds after Play, while the match is still being prepared, and
					// compared with Alpha's spawn point at index 0.
					team = PlayerCar.Team;
					carPosition = PlayerCar.transform.position;
					spawnPosition = Module<SpawnPoints>().GetSpawnPoint(Team.Alpha, 0).position;
				}), "screen", "wait 6", "screen");

				// The room still exists once the run ends, so joining the match has not
				// disconnected the session.
				Assert.NotNull(PhotonNetwork.room);
				Assert.Equal(Team.Alpha, team);
				// On the point, give or take the little it may have rolled since.
				Assert.InRange(Vector3.Distance(new Vector3(carPosition.x, 0f, carPosition.z), new Vector3(spawnPosition.x, 0f, spawnPosition.z)), 0f, 3f);
				// Before the start: the countdown over the HUD; then the match.
				Assert.Contains("RespawnScreen/Message: Starting match", output);
				Assert.Contains("HUD/StatusLine: Collect the cubes and keep them!", output);
				Assert.Contains("HUD/Scores/PlayerTeam/Points: 0", output);
				Assert.Contains("HUD/Scores/EnemyTeam/Points: 0", output);
				Assert.Equal(FSMGrabPoints.FsmState.Match, Module<GrabPointsGameMode>().CurrentState);
				Assert.True(Module<GrabPointsGameMode>().IsMovingAllowed);
			}
		}

		[Fact]
		public void LeavingAMatchReportsItAbandonedAndReturnsToTheMenu()
		{
			using (var player = new PlayerSession())
			{
				// The second press answers the quit dialog, and the one-second wait lets the
				// return to the menu finish before the last screen step.
				var output = player.Run("press MainMenuScreen.Play", "wait 6", "press HUD.GotoMainMenu", "wait 0.1", "screen",
					"press GenericMessageBoxScreen.OnButtonA", "wait 1", "screen");

				Assert.Contains("GenericMessageBoxScreen/_description: Quit the game?", output);
				Assert.Contains("Analytics: BattleAbandoned", output);
				Assert.Contains("top MainMenuScreen", output);
				Assert.False(PhotonNetwork.connected);
				Assert.Null(Module<BattleResultsModule>().Results);
			}
		}

		[Fact]
		public void ADroppedConnectionShowsItsDialogAndReturnsToTheMenu()
		{
			using (var player = new PlayerSession())
			{
				var output = player.Run("press MainMenuScreen.Play", "wait 6", "key F2", "wait 0.1", "screen",
					"press GenericMessageBoxScreen.OnButtonA", "wait 1", "screen");

				Assert.Contains("GenericMessageBoxScreen/_caption: Connection lost", output);
				Assert.Contains("Analytics: Disconnect cause=DisconnectByServerLogic", output);
				// A lost connection must be reported as a disconnect only, not also counted as
				// abandoning the battle.
				Assert.DoesNotContain("Analytics: BattleAbandoned", output);
				Assert.Contains("top MainMenuScreen", output);
				Assert.False(PhotonNetwork.connected);
			}
		}

		[Fact]
		public void ATeamHoldingTenBarrelsWinsAfterTheCountdownAndTheMenuShowsTheResult()
		{
			using (var player = new PlayerSession())
			{
				int ingameBefore = 0, playedBefore = 0;
				BattleResult results = null;
				var output = player.Run((Action)(() =>
				{
					// Taken before Play, so the reward and the games-played count can be compared
					// with their values after the match.
					ingameBefore = Module<MoneyModule>().Ingame;
					playedBefore = Module<GameStatisticsModule>().PlayedGames;
				}), "press MainMenuScreen.Play", "wait 6", PickUp(TenBarrels), "wait 1", "screen", "wait 15", "screen",
					(Action)(() => results = Module<BattleResultsModule>().Results), "press ResultsScreen.Close", "wait 0.5");

				// The server's countdown: its ticks show one less than the seconds left.
				Assert.Matches(@"HUD/Countdown: [0-8]\b", output);
				Assert.True(results.Victory);
				Assert.Equal(10, results.Collected);
				Assert.True(Module<MoneyModule>().Ingame > ingameBefore);
				// Exactly one game is added by a match that runs to its result.
				Assert.Equal(playedBefore + 1, Module<GameStatisticsModule>().PlayedGames);
				Assert.Contains("top ResultsScreen", output);
				Assert.Contains("ResultsScreen/_barrels: 10", output);
				Assert.Contains("Analytics: MatchFinished session=1 victory=True", output);
				Assert.False(PhotonNetwork.connected);
				// Closing the results cleans them.
				Assert.Null(Module<BattleResultsModule>().Results);
			}
		}

		[Fact]
		public void TheCountdownStopsWhenTheTeamDropsBelowTenBarrels()
		{
			using (var player = new PlayerSession())
			{
				var states = new List<FSMGrabPoints.FsmState>();
				Action state = () => states.Add(Module<GrabPointsGameMode>().CurrentState);
				// Each state action records the mode's state: once one second after the ten
				// pickups, once one second after five of them are dropped.
				player.Run("press MainMenuScreen.Play", "wait 6", PickUp(TenBarrels), "wait 1", state, Drop(TenBarrels.Take(5).ToArray()), "wait 1", state);

				// Ten held barrels start the countdown, and dropping to five puts the mode back
				// into the match state.
				Assert.Equal(new[] { FSMGrabPoints.FsmState.Countdown, FSMGrabPoints.FsmState.Match }, states);
			}
		}
	}
}
