using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DraviBex.SharedLogic.Modules;
using Forge3D;
using S;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DesertWars.Tests
{
	/// <summary>
	/// The battle's cars: driving, barrels, aiming and firing, kills and respawns, and abilities,
	/// played from the Player's start with the tutorial off; the rules of damage,
	/// barrier and noob protection beneath them.
	/// </summary>
	public class CombatTests
	{
		private static T Resolve<T>() => ContainerHolder.Container.Resolve<T>();

		private static CarScript Me => CarScript.Player;

		private static CarScript[] Enemies => CarScript.PlayersList.Where(c => c.Team != Me.Team && c.damageable.isAlive).ToArray();

		private static CarsAbilitiesSettings Abilities => Resolve<CarsAbilitiesSettings>();

		/// <summary>
		/// Plays a battle of grab points up to its match (the test's call turns the tutorial off), then the steps;
		/// fails if the run ends before its last step, whose asserts would then never run.
		/// </summary>
		private static string Play(bool veteran, params object[] steps)
		{
			var reached = false;
			var all = new List<object>
			{
				(Action)(() =>
				{
					Resolve<DesertWarsConfig>().DisableTutorial = true;
					if (veteran)
					{
						// Two matches won: no longer a noob.
						var module = Resolve<ExperienceModule>();
						var state = (ExperienceModuleState)typeof(ExperienceModule).GetProperty("State", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);
						state.MatchesWon = 2;
					}
				}),
				"press MainMenuScreen.Play",
				"wait 3",
				// The bots keep out of it (the test's call), so that no car is lost before the match.
				HoldBots(),
				"wait 9",
				(Action)(() => Assert.Equal(FSMGrabPoints.FsmState.Match, Resolve<GrabPointsGameMode>().CurrentState))
			};
			all.AddRange(steps);
			all.Add((Action)(() => reached = true));
			all.Add("quit");
			using (var session = new PlayerSession())
			{
				var output = session.Run(all.ToArray());
				Assert.True(reached, "the run ended before its last step");
				return output;
			}
		}

		/// <summary>The test's call: every bot stands still far away, its brain and weapon off; the one given stands where asked.</summary>
		private static Action HoldBots(Func<CarScript> target = null, float ahead = 25f) => () =>
		{
			var chosen = target?.Invoke();
			var i = 0;
			foreach (var bot in CarScript.PlayersList.Where(c => c.IsBot).ToArray())
			{
				var position = bot == chosen ? Me.transform.position + Me.transform.forward * ahead : new Vector3(300f + 40f * i++, 0.5f, 300f);
				Hold(bot, position, Me.transform.rotation);
			}
		};

		private static void Hold(CarScript bot, Vector3 position, Quaternion rotation)
		{
			bot.GetComponent<BotBrain>().enabled = false;
			bot.GetComponent<VehicleBotInput>().enabled = false;
			bot.weaponController.enabled = false;
			bot._vehicleController.throttleInput = 0f;
			bot._vehicleController.steerInput = 0f;
			bot._vehicleController.brakeInput = 1f;
			bot.damageable._rigidbody.velocity = Vector3.zero;
			bot.transform.position = position;
			bot.transform.rotation = rotation;
		}

		private static CarState StateOf(string carId, string upgradeId) => new CarState
		{
			CarId = carId,
			UpgradeId = upgradeId,
			MainWeaponId = "Vulcan",
			MainWeaponUpgradeId = "Vulcan_1"
		};

		private static bool OnHud(EffectType type) =>
			UnityEngine.Object.FindObjectsOfType<EffectIcon>().Any(i => i.effect != null && i.effect.type == type && i.gameObject.activeInHierarchy);

		[Fact]
		public void DrivingMovesTheCarWithItsUpgradeAndTheResetButtonRightsIt()
		{
			Vector3 start = default, heading = default;
			Play(false,
				HoldBots(),
				(Action)(() =>
				{
					start = Me.transform.position;
					heading = Me.transform.forward;
					Assert.Same(Me._upgradeDef, Me._vehicleController.UpgradeDef);
				}),
				"axis Vertical 1",
				"wait 3",
				(Action)(() =>
				{
					Assert.True(Vector3.Dot(Me.transform.position - start, heading) > 10f);
					// Rolled over (the test's call).
					Me.transform.rotation = Quaternion.AngleAxis(180f, Me.transform.forward) * Me.transform.rotation;
				}),
				"axis Vertical 0",
				"press HUD.ResetCar",
				"wait 0.1",
				(Action)(() => Assert.True(Vector3.Dot(Me.transform.up, Vector3.up) > 0.99f)));
		}

		[Fact]
		public void DrivingIntoABarrelPicksItUpAndDyingDropsIt()
		{
			PickupItem barrel = null;
			Play(true,
				HoldBots(),
				// The server drops a barrel every ten seconds.
				"wait 10",
				(Action)(() =>
				{
					barrel = PickupItem.AllPickupItems.First(p => !p.isPickedUp);
					barrel.transform.position = Me.transform.position + Me.transform.forward * 10f;
				}),
				"axis Vertical 1",
				"wait 2",
				"axis Vertical 0",
				"wait 2",
				(Action)(() =>
				{
					Assert.Equal(1, Me.CurrScore);
					Assert.Equal(1, Resolve<ScoreboardStateHolder>().GetScore(Me.ViewId.GetUnitId()));
					Assert.False(barrel.gameObject.activeSelf);
					// An enemy's lethal hit (the test's call).
					Me.damageable.ApplyDamage(Enemies[0].ViewId, 1000f);
				}),
				"wait 1",
				(Action)(() =>
				{
					Assert.False(Me.damageable.isAlive);
					Assert.True(barrel.gameObject.activeSelf);
					Assert.Equal(0, Resolve<ScoreboardStateHolder>().GetScore(Me.ViewId.GetUnitId()));
				}));
		}

		[Fact]
		public void AnEnemyAheadIsTargetedAndShotAtItsRateUntilTheWeaponReloads()
		{
			CarScript target = null;
			float firstHp = 0f;
			Play(false,
				HoldBots(() => target = Enemies[0]),
				(Action)(() =>
				{
					// Tough enough to outlast the magazine (the test's call).
					target.damageable.maxHitpoints = target.damageable.hitpoints = 100000f;
				}),
				"wait 1",
				(Action)(() =>
				{
					Assert.Same(target, Me.targetSelector.targetCar);
					Assert.Same(target, Me.weaponController.targetCar);
					Assert.True(Me.weaponController.IsShooting);
					// About ten shots a second for the Vulcan.
					Assert.InRange(Me.weaponController.ammo, 28, 33);
					firstHp = target.damageable.hitpoints;
					Assert.True(firstHp < 100000f);
					var bar = UnityEngine.Object.FindObjectsOfType<HealthBar>().Single(h => h.owner == target);
					var health = (Image)typeof(HealthBar).GetField("_health", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bar);
					Assert.True(health.fillAmount < 1f);
				}),
				"wait 3.5",
				(Action)(() =>
				{
					Assert.Equal(0, Me.weaponController.ammo);
					Assert.True(Me.weaponController.reloadTimer > 0f);
					Assert.False(Me.weaponController.IsShooting);
				}),
				"wait 2.5",
				(Action)(() =>
				{
					Assert.True(Me.weaponController.IsShooting);
					Assert.InRange(Me.weaponController.ammo, 20, 39);
					Assert.True(target.damageable.hitpoints < firstHp);
				}));
		}

		[Fact]
		public void AnEnemyBotLocksOnThePlayerInItsWeaponsLockTime()
		{
			CarScript bot = null;
			float started = -1f, locked = -1f;
			var steps = new List<object>
			{
				HoldBots(() => bot = Enemies[0], 15f),
				(Action)(() =>
				{
					// The bot faces the player, whose gun holds its fire.
					bot.transform.rotation = Me.transform.rotation * Quaternion.Euler(0f, 180f, 0f);
					Me.weaponController.enabled = false;
				})
			};
			for (int i = 0; i < 60; i++)
			{
				steps.Add("wait 0.05");
				steps.Add((Action)(() =>
				{
					var selector = bot.GetComponentInChildren<TargetSelector>();
					if (started < 0f && selector.targetCar == Me)
						started = Time.time;
					if (locked < 0f && selector.TargetLocked)
						locked = Time.time;
				}));
			}
			Play(true, steps.ToArray());

			Assert.True(started >= 0f && locked >= 0f, "target from " + started + ", locked at " + locked);
			Assert.InRange(locked - started, 0.4f, 0.65f);
		}

		[Fact]
		public void AKillIsCountedAndBothDeadCarsRespawnAfterTheirCountdown()
		{
			CarScript target = null;
			int kills = 0, deaths = 0;
			var output = Play(true,
				HoldBots(() => target = Enemies[0], 15f),
				(Action)(() =>
				{
					target.damageable.hitpoints = target.damageable.maxHitpoints;
					kills = Resolve<GameStatisticsModule>().TotalKills;
					deaths = Resolve<GameStatisticsModule>().TotalDeaths;
				}),
				"wait 3",
				(Action)(() =>
				{
					Assert.False(target.damageable.isAlive);
					Assert.Equal(kills + 1, Resolve<GameStatisticsModule>().TotalKills);
					var feed = UnityEngine.Object.FindObjectOfType<KillFeed>();
					var container = (Transform)typeof(KillFeed).GetField("_container", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(feed);
					Assert.Contains(container.Cast<Transform>(), t => t.gameObject.activeSelf);
				}),
				// The kill on the match's statistics, as the server counted it from the car's report.
				"press HUD.ShowStats",
				"screen",
				"press HUD.ShowStats",
				// The player's turn: an enemy's lethal hit (the test's call).
				(Action)(() => Me.damageable.ApplyDamage(target.ViewId, 1000f)),
				"wait 1",
				"screen",
				(Action)(() =>
				{
					Assert.False(Me.damageable.isAlive);
					Assert.Equal(deaths + 1, Resolve<GameStatisticsModule>().TotalDeaths);
					// The wreck burns until its reset.
					Assert.True(((GameObject)typeof(CarScript).GetField("fire", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Me)).activeInHierarchy);
				}),
				"wait 5",
				// Six seconds after its death the player's car is still waiting.
				(Action)(() => Assert.False(Me.damageable.isAlive)),
				"wait 2",
				(Action)(() =>
				{
					Assert.True(target.damageable.isAlive);
					Assert.True(Me.damageable.isAlive);
					Assert.Equal(Me.damageable.maxHitpoints, Me.damageable.hitpoints);
					var spawn = Resolve<SpawnPoints>().GetSpawnPoint(Me.Team, 0);
					Assert.True(Vector3.Distance(spawn.position, Me.transform.position) < 20f);
				}),
				// The respawn screen keeps its last message a second longer.
				"wait 1.5",
				"screen");
			Assert.Contains("GreenTeam/Rows/PlayerRow(Clone)/_fragsText: 1", output);
			Assert.Contains("RedTeam/Rows/PlayerRow(Clone)/_deathsText: 1", output);
			var screens = output.Split('\n').Where(l => l.StartsWith("screen ")).ToArray();
			Assert.Contains(screens, l => l.StartsWith("screen RespawnScreen"));
			Assert.True(screens.Last().StartsWith("screen HUD"), string.Join("\n", screens));
		}

		[Fact]
		public void AbilitiesRunPerCarTypeWithTheirHudIcons()
		{
			CarScript golf = null;
			PickupItem barrel = null;
			float barrelDistance = 0f;
			Play(false,
				HoldBots(() => golf = Enemies[0], 6f),
				(Action)(() =>
				{
					// The enemy beside the player is a Golf, the boombox car (the test's call).
					golf.ApplyCarState(StateOf("Golf", "Golf_2"));
				}),
				"wait 0.5",
				(Action)(() =>
				{
					Assert.Contains(Me.currentEffects, e => e.type == EffectType.Slow);
					Assert.True(OnHud(EffectType.Slow));
					Assert.Equal(Abilities.BommBoxMaxSpeed, Me._vehicleController.maxSpeedForward);
					golf.transform.position += Vector3.right * 100f;
				}),
				"wait 0.5",
				(Action)(() =>
				{
					Assert.DoesNotContain(Me.currentEffects, e => e.type == EffectType.Slow);
					Assert.False(OnHud(EffectType.Slow));
					Assert.Equal(Me._upgradeDef.MaxSpeedForward, Me._vehicleController.maxSpeedForward);
					// The player's car becomes a Police car, the magnet (the test's call).
					Me.ApplyCarState(StateOf("Police", "Police_1"));
					barrel = PickupItem.AllPickupItems.First(p => !p.isPickedUp);
					barrel.transform.position = Me.transform.position + Vector3.right * (Abilities.MagnetRadius - 1f);
					barrelDistance = Vector3.Distance(barrel.transform.position, Me.transform.position);
				}),
				"wait 0.5",
				(Action)(() =>
				{
					Assert.True(OnHud(EffectType.ActiveMagnet));
					Assert.True(Vector3.Distance(barrel.transform.position, Me.transform.position) < barrelDistance - 1f);
				}));
		}

		[Fact]
		public void DamageGathersUntilItIsWorthSendingAndTheBarrierTakesItFirst()
		{
			CarScript target = null;
			float hp = 0f;
			Play(true,
				HoldBots(() => target = Enemies[0], 200f),
				(Action)(() =>
				{
					hp = target.damageable.hitpoints = target.damageable.maxHitpoints;
					target.damageable.ApplyDamage(Me.ViewId, 5f);
				}),
				"wait 0.1",
				(Action)(() =>
				{
					// Five is not worth sending yet.
					Assert.Equal(hp, target.damageable.hitpoints);
					target.damageable.RemoteAddBarrier(target.ViewId, 20f);
					target.damageable.ApplyDamage(Me.ViewId, 10f);
				}),
				"wait 0.1",
				(Action)(() =>
				{
					// Fifteen in all: the barrier of twenty keeps five.
					Assert.Equal(5f, target.damageable.barierPoints);
					Assert.Equal(hp, target.damageable.hitpoints);
					target.damageable.ApplyDamage(Me.ViewId, 25f);
				}),
				"wait 0.1",
				(Action)(() =>
				{
					Assert.Equal(0f, target.damageable.barierPoints);
					Assert.Equal(hp - 20f, target.damageable.hitpoints);
					// A barrier never grows beyond its share of the car's health.
					target.damageable.RemoteAddBarrier(target.ViewId, 1000f);
					Assert.Equal(Mathf.RoundToInt(target.damageable.maxHitpoints * Abilities.PctHealthMaxBarrier), target.damageable.barierPoints);
				}));
		}

		[Fact]
		public void ANoobsTeamIsSparedLethalHitsAndTakesLessDamageWhenHurt()
		{
			CarScript enemy = null;
			Play(false,
				HoldBots(() => enemy = Enemies[0], 200f),
				(Action)(() =>
				{
					Assert.True(Resolve<ExperienceModule>().IsNoob);
					Me.damageable.hitpoints = Me.damageable.maxHitpoints;
					Me.damageable.ApplyDamage(enemy.ViewId, 1000f);
				}),
				"wait 0.1",
				(Action)(() =>
				{
					Assert.True(Me.damageable.isAlive);
					Assert.Equal(Me.damageable.maxHitpoints, Me.damageable.hitpoints);
					Me.damageable.ApplyDamage(enemy.ViewId, Me.damageable.maxHitpoints / 2f);
				}),
				"wait 0.1",
				(Action)(() =>
				{
					// At full health the hit counts in full: half is left.
					Assert.Equal(Me.damageable.maxHitpoints / 2f, Me.damageable.hitpoints, 3);
					Me.damageable.ApplyDamage(enemy.ViewId, 20f);
				}),
				"wait 0.1",
				(Action)(() =>
				{
					// At half health a hit counts for half.
					Assert.Equal(Me.damageable.maxHitpoints / 2f - 10f, Me.damageable.hitpoints, 3);
					// The other team has no such care.
					enemy.damageable.ApplyDamage(Me.ViewId, 1000f);
				}),
				"wait 0.1",
				(Action)(() => Assert.False(enemy.damageable.isAlive)));
		}
	}
}
