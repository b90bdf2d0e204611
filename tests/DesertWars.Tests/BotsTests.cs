/*
 * Tests of the bots in two kinds: match tests that run a PlayerSession through Play and watch the
 * arena, and unit tests of the FSMBot state machine on its own. Watch expands to one one-second
 * wait and one look callback per second, so a test can sample bot positions and targets over time,
 * fold them into flags or a minimum distance, and assert on those after Run returns. InState
 * drives a fresh FSMBot out of Entry with respawn and then with the events that lead to the wanted
 * state, and the theories use it to check each listed transition and each event that must be
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TestPlugins.DesertWars.Protobuff;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = DesertWars.FSMBot.FsmState;
using Event = DesertWars.FSMBot.FsmEvent;

namespace DesertWars.Tests
{
	public class BotsTests
	{
		/// <summary>
		/// Recomputed at each use, so it sees the bots present at that moment rather than those
		/// present when the test started.
		/// </summary>
		private static List<CarScript> Bots => CarScript.PlayersList.Where(c => c != null && c.IsBot).ToList();

		/// <summary>
		/// Resolved from the DI container at each use.
		/// </summary>
		private static ScoreboardStateHolder Scoreboard => ContainerHolder.Container.Resolve<ScoreboardStateHolder>();

		/// <summary>
		/// Counts literal occurrences: Regex.Escape makes the parentheses in names like
		/// PlayerRow(Clone) match as plain text.
		/// </summary>
		private static int Count(string output, string text) => Regex.Matches(output, Regex.Escape(text)).Count;

		// The steps: `seconds` of play, one second at a time, with the test's look at the arena after each.
		private static object[] Watch(int seconds, Action look)
		{
			var steps = new List<object>();
			for (int i = 0; i < seconds; i++)
			{
				steps.Add("wait 1");
				steps.Add(look);
			}
			return steps.ToArray();
		}

		[Fact]
		public void TheRoomFillsWithBotsOnBothTeams()
		{
			using (var player = new PlayerSession())
			{
				var output = player.Run("press MainMenuScreen.Play", "wait 8", "press HUD.ShowStats", "screen");

				// The five bot seats, numbered down from 999 as the room's scene objects: three on the other team, two beside the player.
				Assert.Equal(new[] { 995, 996, 997, 998, 999 }, Bots.Select(b => b.ViewId).OrderBy(id => id));
				// Two Alpha bots plus the player on Alpha make three per team, matching the three
				// rows per side checked below.
				Assert.Equal(2, Bots.Count(b => b.Team == Team.Alpha));
				Assert.Equal(3, Bots.Count(b => b.Team == Team.Beta));
				foreach (var bot in Bots)
				{
					// Each bot must also have a scoreboard entry under its view id, on its own
					// team.
					Assert.Contains(Scoreboard.State.Players, p => p.UnitId == bot.ViewId && p.Team == bot.Team);
				}
				// Every seat a row of the statistics and a car icon on the HUD.
				Assert.Equal(3, Count(output, "GreenTeam/Rows/PlayerRow(Clone)/_carName"));
				Assert.Equal(3, Count(output, "RedTeam/Rows/PlayerRow(Clone)/_carName"));
				// The bots' names alternate sides by seat number: odd numbers on red, even numbers
				// on green.
				foreach (var name in new[] { "RedTeam/Rows/PlayerRow(Clone)/_nicknameText: Bot 1", "GreenTeam/Rows/PlayerRow(Clone)/_nicknameText: Bot 2",
					"RedTeam/Rows/PlayerRow(Clone)/_nicknameText: Bot 3", "GreenTeam/Rows/PlayerRow(Clone)/_nicknameText: Bot 4", "RedTeam/Rows/PlayerRow(Clone)/_nicknameText: Bot 5" })
				{
					Assert.Contains(name, output);
				}
				foreach (var side in new[] { "PlayerTeam", "EnemyTeam" })
				{
					for (int slot = 0; slot < 3; slot++)
					{
						var icon = GameObject.Find("Gui/HUD/GrabPointsPanel/" + side + "/Slot" + slot + "/Icon").GetComponent<Image>();
						Assert.StartsWith("hud_", icon.sprite.name);
					}
				}
			}
		}

		[Fact]
		public void BotsCollectBarrelsAndPatrolWhenNoneIsLeft()
		{
			using (var player = new PlayerSession())
			{
				var patrolPoints = new List<Vector3>();
				bool leftTheField = false, patrolled = false;
				var steps = new List<object> { "press MainMenuScreen.Play", "wait 6" };
				// Patrol point positions are captured once, after the match has started, and every
				// later look compares against them.
				steps.Add((Action)(() => patrolPoints.AddRange(BotRandomPoint.BotRandomPoints.Select(p => p.transform.position))));
				steps.AddRange(Watch(60, () =>
				{
					// The |= keeps a flag true once any sample has set it; a bot within 40 units
					// of z = 0 counts as having left its field.
					leftTheField |= Bots.Any(b => Mathf.Abs(b.transform.position.z) < 40f);
					// With no barrel in the arena, a bot out of its field heads for the patrol points.
					if (PickupItem.AllPickupItems.All(p => !p.gameObject.activeSelf))
					{
						// Within 10 units of any patrol point, while flagged as out of its force
						// field, counts as patrolling.
						patrolled |= Bots.Any(b => b.LeavedFromForceField && patrolPoints.Any(p => Vector3.Distance(p, b.transform.position) < 10f));
					}
				}));
				steps.Add("screen");
				var output = player.Run(steps.ToArray());

				Assert.True(leftTheField);
				Assert.True(patrolled);
				// The barrels the bots picked up are theirs on the scoreboard and count for their team on the HUD.
				var carried = Scoreboard.State.Players.Where(p => p.UnitId < PhotonNetwork.MAX_VIEW_IDS).Sum(p => p.Items.Count);
				Assert.True(carried > 0);
				// The only screen step comes last, so these are the final HUD points of both
				// teams, and their sum must equal the scoreboard's two scores.
				var points = Regex.Matches(output, @"HUD/Scores/(PlayerTeam|EnemyTeam)/Points: (\d+)").Cast<Match>().Sum(m => int.Parse(m.Groups[2].Value));
				Assert.Equal(Scoreboard.State.AlphaScore + Scoreboard.State.BetaScore, points);
				Assert.True(points > 0);
				// They chose their targets among each other too, and fought.
				Assert.Contains(Scoreboard.State.Players, p => p.UnitId < PhotonNetwork.MAX_VIEW_IDS && p.Kills > 0);
			}
		}

		[Fact]
		public void AnEnemyBotHitByThePlayerTurnsOnHim()
		{
			using (var player = new PlayerSession())
			{
				CarScript bot = null;
				float distanceAtHit = 0f, closest = float.MaxValue;
				bool steeredAtHimBefore = false, steeredAtHim = false;
				// A bot counts as steering at the player when its path target lies within 1 unit
				// of the player's car.
				Func<CarScript, bool> steersAtPlayer = b => Vector3.Distance(b.GetComponent<VehiclePath>().target.position, CarScript.Player.transform.position) < 1f;
				var steps = new List<object> { "press MainMenuScreen.Play" };
				// The player stays in his force field, where no bot picks him as a target.
				steps.AddRange(Watch(8, () => steeredAtHimBefore |= Bots.Any(b => b.Team == Team.Beta && steersAtPlayer(b))));
				// As the player's gun would.
				steps.Add((Action)(() =>
				{
					// The nearest living Beta bot to the player; First throws if no Beta bot is
					// alive.
					bot = Bots.Where(b => b.Team == Team.Beta && b.damageable.isAlive).OrderBy(b => Vector3.Distance(b.transform.position, CarScript.Player.transform.position)).First();
					distanceAtHit = Vector3.Distance(bot.transform.position, CarScript.Player.transform.position);
					// The player's side holds its fire, so that the bot lives through the watch.
					foreach (var car in CarScript.PlayersList.Where(c => c.Team != Team.Beta))
						car.weaponController.enabled = false;
					// The player's view id is passed as the source of the damage, so the bot is
					// told who hit it.
					bot.damageable.ApplyDamage(CarScript.Player.ViewId, 10f);
				}));
				steps.AddRange(Watch(5, () =>
				{
					// Samples only while the bot lives, so a bot killed during the watch adds
					// nothing more to closest or steeredAtHim.
					if (bot.damageable.isAlive)
					{
						steeredAtHim |= steersAtPlayer(bot);
						closest = Mathf.Min(closest, Vector3.Distance(bot.transform.position, CarScript.Player.transform.position));
					}
				}));
				player.Run(steps.ToArray());

				Assert.False(steeredAtHimBefore);
				Assert.True(steeredAtHim);
				// The bot must close in by more than 20 units from where it was when hit; the
				// message shows both distances on failure.
				Assert.True(closest < distanceAtHit - 20f, "from " + distanceAtHit + " to " + closest);
			}
		}

		private static FSMBot InState(State state)
		{
			var fsm = new FSMBot();
			// Every path starts with respawn; the CheckPickables case adds no further event, so
			// respawn alone must lead from Entry to CheckPickables.
			fsm.ProcessEvent(Event.respawn);
			switch (state)
			{
				case State.ChooseTarget:
					fsm.ProcessEvent(Event.pickable_found);
					break;
				case State.Patrool:
					fsm.ProcessEvent(Event.pickable_not_found);
					break;
				case State.AttackTarget:
					fsm.ProcessEvent(Event.pickable_found);
					fsm.ProcessEvent(Event.attack);
					break;
				case State.CollectBarrel:
					fsm.ProcessEvent(Event.pickable_found);
					fsm.ProcessEvent(Event.collect);
					break;
			}
			// Checks the setup path itself, so a broken path fails here rather than being reported
			// as a wrong transition.
			Assert.Equal(state, fsm.state);
			return fsm;
		}

		[Theory]
		[InlineData(State.CheckPickables, Event.pickable_found, State.ChooseTarget)]
		[InlineData(State.CheckPickables, Event.pickable_not_found, State.Patrool)]
		[InlineData(State.ChooseTarget, Event.attack, State.AttackTarget)]
		[InlineData(State.ChooseTarget, Event.collect, State.CollectBarrel)]
		[InlineData(State.AttackTarget, Event.target_dead, State.CheckPickables)]
		[InlineData(State.CollectBarrel, Event.collected, State.CheckPickables)]
		[InlineData(State.Patrool, Event.target_reached, State.CheckPickables)]
		[InlineData(State.AttackTarget, Event.timeout, State.CheckPickables)]
		[InlineData(State.CollectBarrel, Event.on_damage, State.AttackTarget)]
		public void BotStateMachineTakesItsTransitions(State from, Event evt, State to)
		{
			var fsm = InState(from);
			var entered = new List<State>();
			// Subscribed after setup, so only the entry caused by the event under test is
			// recorded.
			fsm.OnEnterState += entered.Add;

			fsm.ProcessEvent(evt);

			Assert.Equal(to, fsm.state);
			// Exactly one entry, into the target state: the transition raises OnEnterState once.
			Assert.Equal(new[] { to }, entered);
		}

		[Theory]
		[InlineData(State.CheckPickables, Event.attack)]
		[InlineData(State.ChooseTarget, Event.target_reached)]
		[InlineData(State.AttackTarget, Event.collected)]
		[InlineData(State.CollectBarrel, Event.target_dead)]
		[InlineData(State.Patrool, Event.pickable_found)]
		public void BotStateMachineIgnoresEventsWithoutATransition(State from, Event evt)
		{
			var fsm = InState(from);
			var entered = new List<State>();
			fsm.OnEnterState += entered.Add;

			fsm.ProcessEvent(evt);

			Assert.Equal(from, fsm.state);
			// An event without a transition neither changes the state nor raises OnEnterState.
			Assert.Empty(entered);
		}

		[Fact]
		public void BotStateMachineWaitsForARespawnBeforeItsFirstState()
		{
			var fsm = new FSMBot();

			// Neither event moves the machine before a respawn, so it stays in Entry.
			fsm.ProcessEvent(Event.pickable_found);
			fsm.ProcessEvent(Event.target_reached);

			Assert.Equal(State.Entry, fsm.state);
		}

		[Fact]
		public void AHandlerThatAnswersOnEntryMovesTheBotOn()
		{
			// As BotBrain answers CheckPickables at once with what it finds.
			var fsm = new FSMBot();
			fsm.OnEnterState += s =>
			{
				if (s == State.CheckPickables)
					fsm.ProcessEvent(Event.pickable_not_found);
			};

			fsm.ProcessEvent(Event.respawn);

			Assert.Equal(State.Patrool, fsm.state);
		}
	}
}
