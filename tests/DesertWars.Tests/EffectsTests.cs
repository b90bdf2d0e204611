/*
 * Checks the presentation side of the game in a player session: the chat test client, battle
 * camera shake, field of view and follow target, the garage camera, the damage vignette,
 * brake-light flares and distance culling. Most tests start a battle, wait, read values inside an
 * action step into locals, and assert after the run. Two tests build bare network objects with Car
 * or Body and pipe an owner's serialized state straight into a remote copy through Stream, to
 * check how that copy eases, snaps or spins toward what it reads.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DesertWars;
using UnityEngine;
using Xunit;

namespace DesertWars.Tests
{
	public class EffectsTests
	{
		[Fact]
		public void ChatTestClientJoinsTheChannelAndHearsItsMessageEverySixSeconds()
		{
			using (var player = new PlayerSession())
			{
				var output = player.Run("press PlayerStatsOverlay.OpenChat", "wait 13");

				Assert.Contains("ChatClient: Connected", output);
				Assert.Contains("ChatClient: Joined channel main", output);
				// Exactly two: a missing message and a doubled send both fail.
				Assert.Equal(2, Regex.Matches(output, @"Atata Player11 mes [0-9.]+P1").Count);
				Assert.Equal(2, Regex.Matches(output, @"result fro sending [0-9.]+P1 is True").Count);
			}
		}

		[Fact]
		public void HitShakesTheCameraWithinTheStrongestShake()
		{
			using (var player = new PlayerSession())
			{
				float shaken = 0f;
				// The player is damaged with its own view id; only the camera's offset matters
				// here.
				player.Run("press MainMenuScreen.Play", "wait 5",
					(Action)(() => CarScript.Player.damageable.ApplyDamage(CarScript.Player.PhotonView.viewID, 30f)),
					"wait 0.2",
					(Action)(() => shaken = CameraShake.instance.transform.localPosition.magnitude));

				// Six shakes at most, of 0.05 m a shake.
				Assert.InRange(shaken, 0.01f, 0.35f);
			}
		}

		[Fact]
		public void FieldOfViewWidensWithSpeed()
		{
			using (var player = new PlayerSession())
			{
				// The two speeds are read inside action steps, so the locals must live outside
				// Run.
				float still = 0f, fast = 0f, expected = 0f;
				player.Run("press MainMenuScreen.Play", "wait 5",
					(Action)(() => still = BattleCamera().fieldOfView),
					"axis Vertical 1", "wait 4",
					(Action)(() =>
					{
						fast = BattleCamera().fieldOfView;
						var vehicle = CarScript.Player.GetComponent<EVP.VehicleController>();
						// From 60 at a standstill to 75 at top speed (Resources/Effects.json).
						expected = 60f + 15f * Mathf.Clamp01(vehicle.speed / vehicle.maxSpeedForward);
					}));

				Assert.True(fast > still, "field of view " + still + " then " + fast);
				Assert.InRange(fast, expected - 1f, expected + 1f);
			}
		}

		[Fact]
		public void GarageCameraSlidesInOverTheMenuCameraAndSwitchesItOff()
		{
			using (var player = new PlayerSession())
			{
				// Values that a skipped action would leave are chosen to fail the asserts: -1 for
				// the rects, mainOn true, the others false.
				float hiddenX = -1f, shownX = -1f;
				bool garageOn = false, mainOn = true, garageOnTop = false;
				player.Run("wait 1",
					(Action)(() => hiddenX = GarageCamera().rect.x),
					"press DesertWars.MainMenuScreen.OpenGarage", "wait 1",
					(Action)(() =>
					{
						var garage = GarageCamera();
						shownX = garage.rect.x;
						garageOn = garage.enabled;
						mainOn = GameObject.FindWithTag("MainCamera").GetComponent<Camera>().enabled;
						garageOnTop = UnityDI.ContainerHolder.Container.Resolve<CameraStack>().TopCamera == garage;
					}));

				// The garage camera's viewport moves from x 0.99, just off screen, to 0 within the
				// one-second wait.
				Assert.Equal(0.99f, hiddenX, 3);
				Assert.Equal(0f, shownX, 3);
				Assert.True(garageOn && garageOnTop);
				Assert.False(mainOn);
			}
		}

		[Fact]
		public void FollowCameraKeepsTheLockedTargetInView()
		{
			using (var player = new PlayerSession())
			{
				Transform locked = null;
				Vector3 onScreen = Vector3.zero;
				player.Run("press MainMenuScreen.Play", "wait 5", "axis Vertical 1", "wait 6",
					(Action)(() =>
					{
						var rig = GameObject.FindGameObjectWithTag("CameraController").GetComponent<EVP.VehicleCameraController>();
						locked = rig.smoothFollow.secondaryTarget;
						// Viewport coordinates: z above zero means in front of the camera, x and y
						// between 0 and 1 mean on screen.
						onScreen = BattleCamera().WorldToViewportPoint(locked.position);
					}));

				Assert.NotNull(locked);
				Assert.True(onScreen.z > 0f && onScreen.x > 0f && onScreen.x < 1f && onScreen.y > 0f && onScreen.y < 1f, "target at " + onScreen);
			}
		}

		[Fact]
		public void DamageVignettePointsAtTheDamager()
		{
			using (var player = new PlayerSession())
			{
				Vignette vignette = null;
				Vector2 expected = Vector2.zero;
				player.Run("press MainMenuScreen.Play", "wait 5",
					(Action)(() =>
					{
						var me = CarScript.Player;
						var enemy = CarScript.PlayersList.First(c => c != me && c.Team != me.Team);
						// The enemy's offset in the player's own frame, flattened to x (right) and
						// z (forward); an enemy straight ahead gives (0, 1).
						var local = me.transform.InverseTransformDirection(enemy.transform.position - me.transform.position);
						expected = new Vector2(local.x, local.z).normalized;
						me.damageable.ApplyDamage(enemy.PhotonView.viewID, 20f);
						vignette = BattleCamera().GetComponent<Vignette>();
					}),
					"wait 0.1");

				Assert.True(vignette.pows[0] > 0f, "damage power " + vignette.pows[0]);
				Assert.True(Vector2.Distance(expected, vignette.dirs[0]) < 0.05f, "direction " + vignette.dirs[0] + ", expected " + expected);
			}
		}

		[Fact]
		public void BrakeLightsShowTheirFlares()
		{
			using (var player = new PlayerSession())
			{
				// -1 tells an unrun step apart from a real count of zero.
				int driving = -1, braking = -1;
				player.Run("press MainMenuScreen.Play", "wait 5", "axis Vertical 1", "wait 2",
					(Action)(() => driving = FlareProxy.Instances.Count(f => f.transform.IsChildOf(CarScript.Player.transform))),
					"axis Vertical -1", "wait 0.2",
					(Action)(() => braking = FlareProxy.Instances.Count(f => f.transform.IsChildOf(CarScript.Player.transform) && f.name == "BrakeLights")));

				// While accelerating no flare is under the player's car; with reverse input
				// exactly the one named BrakeLights shows.
				Assert.Equal(0, driving);
				Assert.Equal(1, braking);
			}
		}

		[Fact]
		public void RemoteBodyEasesTowardItsStreamedPositionAndSnapsWhenFarOff()
		{
			using (var player = new PlayerSession())
			{
				Vector3 eased = Vector3.zero, snapped = Vector3.zero;
				RigidbodyView owner = null, remote = null;
				player.Run("press MainMenuScreen.Play", "wait 2",
					(Action)(() =>
					{
						// The owner takes the local player's id and the remote copy another id, so
						// only the owner writes state; the two start 3 m apart.
						owner = Body("Owner", PhotonNetwork.player.ID, new Vector3(3f, 0f, 0f));
						remote = Body("Remote", PhotonNetwork.player.ID + 1, Vector3.zero);
						Stream(owner.OnPhotonSerializeView, remote.OnPhotonSerializeView);
					}),
					"wait 1",
					(Action)(() =>
					{
						eased = remote.transform.position;
						// A 27 m jump is read in the same step with no wait, so the exact equality
						// checks an instant snap rather than easing.
						owner.transform.position = new Vector3(30f, 0f, 0f);
						Stream(owner.OnPhotonSerializeView, remote.OnPhotonSerializeView);
						snapped = remote.transform.position;
					}));

				// One metre a second toward the streamed position.
				Assert.InRange(eased.x, 0.9f, 1.1f);
				Assert.Equal(new Vector3(30f, 0f, 0f), snapped);
			}
		}

		[Fact]
		public void RemoteCarTurnsOnWithItsLastStreamedSpin()
		{
			using (var player = new PlayerSession())
			{
				NetworkRigidbody turning = null;
				player.Run("press MainMenuScreen.Play", "wait 2",
					(Action)(() =>
					{
						var owner = Car("Owner", PhotonNetwork.player.ID);
						turning = Car("Turning", PhotonNetwork.player.ID + 1);
						// One radian a second around the vertical axis is the only state the
						// turning copy receives.
						owner.rigidbody.angularVelocity = new Vector3(0f, 1f, 0f);
						Stream(owner.OnPhotonSerializeView, turning.OnPhotonSerializeView);
					}),
					"wait 1");

				// One radian a second is some 57 degrees in the second since the state came; the car follows it closely.
				Assert.InRange(turning.transform.eulerAngles.y, 30f, 57.3f);
			}
		}

		[Fact]
		public void PropsWithinTheCullDistanceAreDrawn()
		{
			using (var player = new PlayerSession())
			{
				DistanceCull[] culls = null;
				player.Run("press MainMenuScreen.Play", "wait 5", (Action)(() => culls = UnityEngine.Object.FindObjectsOfType<DistanceCull>()));

				Assert.NotEmpty(culls);
				// Each culled prop found must be between 60 and 3000 m from the main camera and
				// have its renderer on.
				Assert.All(culls, c => Assert.InRange(Vector3.Distance(Camera.main.transform.position, c.transform.position), 60f, 3000f));
				Assert.All(culls, c => Assert.True(c.GetComponent<MeshRenderer>().enabled));
			}
		}

		/// <summary>
		/// A bare object with only a PhotonView of the given owner and a NetworkRigidbody wired to
		/// it and a new Rigidbody.
		/// </summary>
		private static NetworkRigidbody Car(string name, int ownerId)
		{
			var go = new GameObject(name);
			var view = go.AddComponent<PhotonView>();
			view.ownerId = ownerId;
			var car = go.AddComponent<NetworkRigidbody>();
			car._photonView = view;
			car.rigidbody = go.AddComponent<Rigidbody>();
			return car;
		}

		private static Camera GarageCamera()
		{
			return UnityDI.ContainerHolder.Container.Resolve<SwitchCamerasWithAnim>().GetComponent<Camera>();
		}

		// The camera under the follow camera's rig.
		private static Camera BattleCamera()
		{
			return GameObject.FindGameObjectWithTag("CameraController").GetComponentInChildren<Camera>();
		}

		/// <summary>
		/// Places the object before adding its view, so the remote copy starts from that position.
		/// </summary>
		private static RigidbodyView Body(string name, int ownerId, Vector3 position)
		{
			var go = new GameObject(name);
			go.transform.position = position;
			go.AddComponent<Rigidbody>();
			go.AddComponent<PhotonView>().ownerId = ownerId;
			return go.AddComponent<RigidbodyView>();
		}

		// What the owner writes, read by the remote copy at once.
		private static void Stream(Action<PhotonStream, PhotonMessageInfo> write, Action<PhotonStream, PhotonMessageInfo> read)
		{
			// Both calls share this info, so the reader sees the same sender and time the writer
			// used.
			var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time);
			var written = new PhotonStream(true, null);
			write(written, info);
			read(new PhotonStream(false, written.ToArray()), info);
		}
	}
}
